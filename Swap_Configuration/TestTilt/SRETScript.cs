/*
 * Runs scripted checks against a single AISG device over the static AISGComm link. Each public
 * script takes a ShareScriptArgs as the first list element, resolves the device through
 * testPrerequisites, rebuilds AISGComm.msg_out, sends it with a timeout, and then judges
 * aisg_no_reply, messageGarbled and AISGComm.msg_in in that order. Because the outgoing and
 * incoming frames are shared static fields, each script overwrites every outgoing field it needs
 * before sending, and reads the reply before the next send replaces it. The short command scripts
 * pass a command code to SendAISGCommand. setTilt is called repeatedly for one movement, and
 * dut.ProcessingStatus carries its progress from ReadyForTesting through Moving to Stop, where the
 * reached tilt is checked and the movement is recorded.
 */
using System;
using System.Collections.Generic;
using SolleNix.AISG;
using Utils = SolleNix.Utils;
using static SolleNix.CSLog;
using LogTest = SolleNix.CSLog.Output.LogTest;
using static Swap_Configuration.Global;

namespace Swap_Configuration.TestTilt
{
    /// <summary>
    /// Holds only static members, so the scripts share AISGComm's message buffers and the static
    /// lastCall field. Two scripts running interleaved would overwrite each other's outgoing frame.
    /// </summary>
    public class SRETScript : SharedScript
    {
        /// <summary>
        /// Requests device_type_substance from the device at its own address and passes only if the
        /// reply, in one of two accepted frame types, carries exactly the two bytes 0x01, 0x00. A
        /// device whose AISGVersion is not AISG 2.0 fails before anything is sent.
        /// </summary>
        public static TestResult deviceTypeSubstance(List<object> args)
        {
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
            Device localDevice = null;
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            // testPrerequisites fills localDevice through ref, and localDevice starts as null. The
            // Pass check on the next line therefore guards every later use of localDevice.
            result.UpdateResult(testPrerequisites(ref localDevice, share_args.DeviceID));
            if (result.status == TestResult.enumTestStatus.Pass)
            {

                if (localDevice.AISGVersion != enumAISGVersion.enumAISG20) //needs AISG 2.0
                {
                    // Returns at once, so no frame goes out to a device that is not in AISG 2.0.
                    result.UpdateResult(LogTest.Error("Device under test is not in AISG 2.0!"));
                    return result;
                }
                LogTest.Step("performing AISG 2.0 device substance XID");
                AISGComm.msg_out.address = localDevice.Address;
                AISGComm.msg_out.frameType = 0xAF;
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                // A fresh Identifier and USER_GROUP are created, so user parameters left in
                // msg_out by an earlier script do not travel in this frame.
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
                // Only the parameter's two-byte length is set here. The expected values are
                // checked on the reply further down.
                AISGComm.msg_out.parameters.user.device_type_substance = new byte[2];
                // Waits up to 500 ms. Afterwards the two reply flags and AISGComm.msg_in describe
                // what came back.
                AISGComm.SendMsgWithTimeOut(500);
                // msg_in is read only after both failure flags are clear, because on no reply or a
                // garbled reply its contents do not come from this exchange.
                if (AISGComm.aisg_no_reply)
                {
                    result.UpdateResult(LogTest.Error("device no response"));
                }
                else if (AISGComm.messageGarbled)
                {
                    result.UpdateResult(LogTest.Error("response message garbled"));
                }
                else if (AISGComm.msg_in.frameType == 0xAF || AISGComm.msg_in.frameType == 0x63)
                {
                    // Length is checked before content. Example: reply bytes {0x01} fail the
                    // length check, {0x02, 0x00} fail the value check, and {0x01, 0x00} leave the
                    // result at Pass.
                    if (AISGComm.msg_in.parameters.user.device_type_substance.Length != 2)
                    {
                        result.UpdateResult(LogTest.Error("incorrect PL in device type substance"));
                    }
                    else if (AISGComm.msg_in.parameters.user.device_type_substance[0] != 0x01 || AISGComm.msg_in.parameters.user.device_type_substance[1] != 0x00)
                    {
                        result.UpdateResult(LogTest.Error("incorrect PV in device type substance"));
                    }
                }
                else if (AISGComm.msg_in.frameType != 0x63 && AISGComm.msg_in.frameType != 0xAF)
                {
                    result.UpdateResult(LogTest.Error("invalid XID response for device type substance!"));
                }
            }
            return result;
        }

        /// <summary>
        /// Requires at most one SRETDevice in DeviceTable. It resets the device at its own address,
        /// waits, and then assigns the device-table address to whichever device answers with
        /// device_type 0x01. It passes if the reply's unique_id string equals DeviceID and
        /// device_type is 0x01, and only then sends SNRM.
        /// </summary>
        public static TestResult addressAssignWithDeviceTypeCalvalinMode(List<object> args)
        {
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
            Device localDevice = null;
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            int SRETDeviceCounter = 0;
            foreach (Device iter in DeviceTable.Devices)
            {
                // The type must match exactly, so instances of classes derived from SRETDevice are
                // not counted.
                if (iter.GetType() == typeof(SRETDevice))
                {
                    SRETDeviceCounter++;
                }
            }
            // With zero or one matching entry the test goes on. Two or more entries fail before
            // any bus traffic and before testPrerequisites runs.
            if (SRETDeviceCounter > 1)
            {
                result.UpdateResult(LogTest.Error("Conditions not satisfied to perform test.  SRETDevices > 1"));
                return result;
            }
            result.UpdateResult(testPrerequisites(ref localDevice, share_args.DeviceID));
            if (result.status == TestResult.enumTestStatus.Pass)
            {
                if (localDevice.AISGVersion != enumAISGVersion.enumAISG20) //needs AISG 2.0
                {
                    result.UpdateResult(LogTest.Error("Device under test is not in AISG 2.0!"));
                    return result;
                }
                LogTest.Step("performing an addressed layer 2 reset");
                AISGComm.msg_out.address = localDevice.Address;
                AISGComm.msg_out.frameType = 0xAF;
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
                // reset_device is the only user parameter in this frame.
                AISGComm.msg_out.parameters.user.reset_device = true;
                // The reset uses a short 150 ms timeout, and its reply flags are not inspected.
                // Only the assignment that follows decides the result.
                AISGComm.SendMsgWithTimeOut(150);
                // A fixed 3000 ms pause separates the reset from the assignment frame.
                Utils.sleep(3000);
                LogTest.Step("performing address assignment with deviceType as argument");
                // Unlike the reset, this frame goes to address 0xFF instead of
                // localDevice.Address, because the address is what this frame assigns.
                AISGComm.msg_out.address = 0xFF;
                AISGComm.msg_out.frameType = 0xAF;
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
                // The address comes from the device table, so after a successful assignment the
                // device answers at the address the table already holds.
                AISGComm.msg_out.parameters.user.hdlc_address = localDevice.Address;
                AISGComm.msg_out.parameters.user.device_type = 0x01;
                AISGComm.SendMsgWithTimeOut(500);
                if (AISGComm.aisg_no_reply)
                {
                    result.UpdateResult(LogTest.Error("device no response"));
                }
                else if (AISGComm.messageGarbled)
                {
                    result.UpdateResult(LogTest.Error("response message garbled"));
                }
                else if (AISGComm.msg_in.frameType == 0xAF || AISGComm.msg_in.frameType == 0x63)
                {
                    // The reply's unique_id bytes are converted to a string and compared with
                    // DeviceID as an exact, case-sensitive string match.
                    string deviceID = Utils.bytesToString(AISGComm.msg_in.parameters.user.unique_id);
                    if (deviceID != share_args.DeviceID || AISGComm.msg_in.parameters.user.device_type != 0x01)
                    {
                        result.UpdateResult(LogTest.Error("incorrect deviceID in UA response"));
                    }
                }
                else if (AISGComm.msg_in.frameType != 0x63 && AISGComm.msg_in.frameType != 0xAF)
                {
                    result.UpdateResult(LogTest.Error("invalid XID response for address assignment!"));
                }
                // SNRM is sent only when every earlier check passed, so a failed assignment leaves
                // the link state untouched.
                if (result.status == TestResult.enumTestStatus.Pass)
                {
                    LogTest.Step("SNRM");
                    localDevice.SNRM();
                }
            }
            return result;
        }

        /// <summary>
        /// Scans by broadcast with a seven-byte bit_mask and unique_id built from the first two and
        /// last five characters of DeviceID. It reconnects the device object to the bus only when
        /// the reply's full unique_id matches DeviceID and device_type is 0x01.
        /// </summary>
        public static TestResult scanWithDeviceIDCalvalinMode(List<object> args)
        {
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
            Device localDevice = null;
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            // Substring(0, 2) throws ArgumentOutOfRangeException if DeviceID is shorter than two
            // characters. Substring(Length - 5, 5) below does the same below five characters.
            // Neither call is inside a try.
            string _hdlcDevId = share_args.DeviceID.Substring(0, 2);
            result.UpdateResult(testPrerequisites(ref localDevice, share_args.DeviceID));
            if (result.status == TestResult.enumTestStatus.Pass)
            {
                LogTest.Step("Make sure device is disconnected");
                // The device object is taken off the bus first. connectToBus is called only on the
                // matching-reply path, so every other outcome leaves it disconnected.
                localDevice.disconnectFromBus();
                AISGComm.msg_out.address = 0xFF;
                AISGComm.msg_out.frameType = 0xAF;
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
                AISGComm.msg_out.parameters.user.bit_mask = new byte[7];
                AISGComm.msg_out.parameters.user.unique_id = new byte[7];
                // Copies five 0xFF bytes into bit_mask[2..6]. The copy two lines down fills
                // bit_mask[0..1], so the mask ends up all 0xFF across seven bytes.
                Array.Copy(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, 0, AISGComm.msg_out.parameters.user.bit_mask, 2, 5);
                // Copies exactly five bytes from the start of Utils.stringToBytes of the last five
                // DeviceID characters into unique_id[2..6]. Array.Copy throws if that conversion
                // yields fewer than five bytes.
                Array.Copy(Utils.stringToBytes(share_args.DeviceID.Substring(share_args.DeviceID.Length - 5, 5)), 0, AISGComm.msg_out.parameters.user.unique_id, 2, 5);
                Array.Copy(new byte[] { 0xFF, 0xFF }, 0, AISGComm.msg_out.parameters.user.bit_mask, 0, 2);
                // Fills unique_id[0..1] from the first two DeviceID characters, so the bytes taken
                // from the middle of a longer DeviceID are not sent.
                Array.Copy(Utils.stringToBytes(_hdlcDevId), 0, AISGComm.msg_out.parameters.user.unique_id, 0, 2);
                
                AISGComm.SendMsgWithTimeOut(200);
                // Logged after the send returns, so the log line follows the exchange it
                // describes.
                LogTest.Step("Scan device with partial device id = " + share_args.DeviceID.Substring(share_args.DeviceID.Length - 5, 5));
                if (AISGComm.aisg_no_reply)
                {
                    result.UpdateResult(LogTest.Error("device no reply"));
                }
                else if (AISGComm.messageGarbled)
                {
                    result.UpdateResult(LogTest.Error("response garbled"));
                }
                else
                {
                    if (AISGComm.msg_in.frameType == 0xAF || AISGComm.msg_in.frameType == 0x63)
                    {
                        string deviceID = Utils.bytesToString(AISGComm.msg_in.parameters.user.unique_id);
                        // The comparison uses the whole reply ID against the whole DeviceID,
                        // although only seven bytes were used to address the scan.
                        if (deviceID != share_args.DeviceID || AISGComm.msg_in.parameters.user.device_type != 0x01)
                        {
                            result.UpdateResult(LogTest.Error("invalid deviceID in UA response"));

                        }
                        else
                        {
                            LogTest.Step("Assign device address");
                            LogTest.Step("SNRM");
                            // results carries the ID read back, for example "reply ID=" followed
                            // by the DeviceID string.
                            result.results = "reply ID=" + deviceID;
                            localDevice.connectToBus();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Broadcasts an address assignment carrying the full DeviceID as unique_id. It passes if
        /// the reply is one of the two accepted frame types with a matching unique_id and
        /// device_type 0x01.
        /// </summary>
        public static TestResult addressAssign(List<object> args)
        {
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
            Device localDevice = null;
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            result.UpdateResult(testPrerequisites(ref localDevice, share_args.DeviceID));
            if (result.status == TestResult.enumTestStatus.Pass)
            {
                LogTest.Step("performing XID address assigment");
                AISGComm.msg_out.address = 0xFF;
                AISGComm.msg_out.frameType = 0xAF;
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
                // Unlike the scan, no bit_mask is set here, and every byte of DeviceID is sent.
                AISGComm.msg_out.parameters.user.unique_id = Utils.stringToBytes(share_args.DeviceID);
                // The address held in the device table is assigned.
                AISGComm.msg_out.parameters.user.hdlc_address = localDevice.Address;
                AISGComm.SendMsgWithTimeOut(500);
                if (AISGComm.aisg_no_reply)
                {
                    result.UpdateResult(LogTest.Error("device no reply"));
                }
                else if (AISGComm.messageGarbled)
                {
                    result.UpdateResult(LogTest.Error("response garbled"));
                }
                else if (AISGComm.msg_in.frameType == 0xAF || AISGComm.msg_in.frameType == 0x63)
                {
                    string deviceID = Utils.bytesToString(AISGComm.msg_in.parameters.user.unique_id);
                    // Both conditions must hold. A correct ID with any device_type other than 0x01
                    // also fails.
                    if (deviceID != share_args.DeviceID || AISGComm.msg_in.parameters.user.device_type != 0x01)
                    {
                        result.UpdateResult(LogTest.Error("incorrect deviceID in UA response"));
                    }
                }
                else if (AISGComm.msg_in.frameType != 0x63 && AISGComm.msg_in.frameType != 0xAF)
                {
                    result.UpdateResult(LogTest.Error("invalid XID response for address assigment!"));
                }
            }
            return result;
        }

        /// <summary>
        /// Sends frame type 0x83 to the device's own address with an empty Identifier, and passes
        /// only when the reply frame type is 0x63.
        /// </summary>
        public static TestResult SNRM(List<object> args)
        {
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
            Device localDevice = null;
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            result.UpdateResult(testPrerequisites(ref localDevice, share_args.DeviceID));
            if (result.status == TestResult.enumTestStatus.Pass)
            {
                LogTest.Step("performing XID negotiation SNRM");
                AISGComm.msg_out.address = localDevice.Address;
                AISGComm.msg_out.frameType = 0x83;
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                localDevice.AckNo = 0;
                localDevice.SeqNo = 7;
                localDevice.Busy = false;
                localDevice.Disconnected = false;
                AISGComm.SendMsgWithTimeOut(500);
                if (AISGComm.aisg_no_reply)
                {
                    result.UpdateResult(LogTest.Error("device no response"));
                }
                else if (AISGComm.messageGarbled)
                {
                    result.UpdateResult(LogTest.Error("response garbled"));
                }
                else
                {
                    // Only 0x63 is accepted here, unlike the address scripts, which also accept
                    // 0xAF.
                    if (AISGComm.msg_in.frameType != 0x63)
                    {
                        result.UpdateResult(LogTest.Error("invalid XID response"));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// This script and those down to calibrate only unwrap ShareScriptArgs and pass one command
        /// code to SendAISGCommand. The code value is their only difference, and the result is
        /// returned unchanged.
        /// </summary>
        public static TestResult resetSoftware(List<object> args)
        {
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(share_args, 0x3);
            return result;
        }

        public static TestResult alarmSubscribe(List<object> args)
        {
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(share_args, 0x12);
            return result;
        }

        public static TestResult selfTest(List<object> args)
        {
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(share_args, 0x0A);
            return result;
        }

        public static TestResult getAlarmStatus(List<object> args)
        {
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(share_args, 0x4);
            return result;
        }

        public static TestResult clearActiveAlarms(List<object> args)
        {
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(share_args, 0x6);
            return result;
        }

        public static TestResult getDeviceData(List<object> args)
        {
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(share_args, 0x0F);
            return result;
        }

        public static TestResult setDeviceData(List<object> args)
        {
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(share_args, 0x0E);
            return result;
        }

        public static TestResult calibrate(List<object> args)
        {
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            // 49 is a decimal literal, equal to 0x31.
            TestResult result = SendAISGCommand(share_args, (byte)49);
            return result;
        }

        /// <summary>
        /// The three values are 0, 1 and 2 in declaration order. PreSerialPortCondition and
        /// PostSerialPortCondition map each value to whether a write happens and whether the
        /// post-read step applies.
        /// </summary>
        public enum ExecutionMode
        {
            SerialWriteTick = 0,
            SerialReadTick,
            SerialWriteAndReadUntilDone,
        }

        /// <summary>
        /// Starts at DateTime.MinValue, which is earlier than any timestamp DateTime.Now can
        /// return.
        /// </summary>
        private static DateTime lastCall = DateTime.MinValue;

        private static bool PreSerialPortCondition(ExecutionMode executionMode)
        {
            // True for the two modes that write: SerialWriteTick and SerialWriteAndReadUntilDone.
            return executionMode == ExecutionMode.SerialWriteAndReadUntilDone
                || executionMode == ExecutionMode.SerialWriteTick;
        }

        private static bool PostSerialPortCondition(ExecutionMode executionMode, bool done)
        {
            // The & binds tighter than ||, so this reads SerialWriteAndReadUntilDone ||
            // (SerialReadTick & done). SerialReadTick with done false gives false, and
            // SerialWriteTick is always false.
            return executionMode == ExecutionMode.SerialWriteAndReadUntilDone
                || executionMode == ExecutionMode.SerialReadTick & done;
        }

        /// <summary>
        /// Classifies the last exchange as no reply, garbled, or a frame type other than
        /// expectingFrameType, in that order. It records the first problem in testResult and always
        /// outputs "Device {address}: {message}"; for example, address 3 with no problem gives
        /// "Device 3: pass".
        /// </summary>
        private static void PostTest(byte address, TestResult testResult, byte expectingFrameType, out string uiResultsMsg)
        {
            string errMsg = null;
            if (AISGComm.aisg_no_reply)
            {
                errMsg = "device no response";
            }
            else if (AISGComm.messageGarbled)
            {
                errMsg = "response garbled";
            }
            else
            {
                if (AISGComm.msg_in.frameType != expectingFrameType)
                {
                    // Both frame types are formatted with Utils.Get0xString, so the message shows
                    // the received value next to the expected one.
                    errMsg = string.Format("invalid XID response; got {0}, not {1}", Utils.Get0xString(AISGComm.msg_in.frameType), Utils.Get0xString(expectingFrameType));
                }
            }
            if (errMsg != null)
            {
                testResult.UpdateResult(LogTest.Error(errMsg));
            }
            else
            {
                // "pass" is used only for the UI text. testResult is not touched on this path.
                errMsg = "pass";
            }
            uiResultsMsg = string.Format("Device {0}: {1}", address, errMsg);
        }

        public static TestResult getTilt(List<object> args)
        {
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            // Uses the same command code that setTilt sends to read back the position once a
            // movement stops.
            Global.TestResult result = SendAISGCommand(share_args, 0x34);
            return result;
        }

        /// <summary>
        /// Advances one tilt movement for one subunit by one step per call. Calls repeat until
        /// dut.ProcessingStatus reaches Stop, and the finally block then writes the test record and
        /// increments TestedMovements. The status persists on the DUT between calls, so the same
        /// arguments must be passed on each call.
        /// </summary>
        public static TestResult setTilt(List<object> args)
        {
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
            PollStopwatchTimer testStopWatch = new PollStopwatchTimer();
            uint maxAngle = 0;
            uint minAngle = 0;
            uint randAngle = 0;
            // The value 2 serves both as the step size in STEP mode and as the ± window for the
            // final precision check.
            int toleranceTilt = 2;
            Device device = null;
            DUT dut = null;
            Subunit subUnitUnderTest = null;
            // The first DUT whose DeviceID matches is used, and any later duplicates are ignored.
            foreach (DUT iterator1 in share_args.system.DUTs)
            {
                if (iterator1.Information.DeviceID == share_args.DeviceID)
                {
                    dut = iterator1;
                    break;
                }
            }
            // The subunit is matched by SubunitNr. Its FailedAISGTrace is cleared on every call,
            // so after a call it holds only what that call appended.
            foreach (Subunit iterator2 in dut.Subunits)
            {
                if (iterator2.Information.SubunitNr == share_args.SubunitNr)
                {
                    subUnitUnderTest = iterator2;
                    subUnitUnderTest.FailedAISGTrace = string.Empty;
                    break;
                }
            }
            try
            {
                // Returns from inside the try, so finally still runs. Both finally blocks require
                // a non-null subunit, however, so nothing is recorded and TestedMovements is not
                // touched.
                if (subUnitUnderTest == null)
                {
                    result.AddResult(LogTest.Error("Subunit " + share_args.SubunitNr + " is null"));
                    return result;
                }
                // Filled by SendAISGCommandScript through ref, and appended to FailedAISGTrace
                // only when the movement stops.
                string ucModeCom = string.Empty;
                if (dut.ProcessingStatus == enumProcessingStatus.ReadyForTesting)
                {
                    // testPrerequisites is used only on the first step. The Moving phase below
                    // uses the NoPolling variant.
                    result.UpdateResult(testPrerequisites(ref device, share_args.DeviceID));
                    Utils.sleep(100);
                    if (result.status == TestResult.enumTestStatus.Pass)
                    {
                        // Per-movement flags are cleared here. Each mode branch below sets the
                        // end-position flags again when this movement should end the run.
                        subUnitUnderTest.TargetPosition = 0;
                        subUnitUnderTest.MovedToEndPosition = false;
                        dut.MovedToEndPosition = false;
                        System.Random random = new System.Random();
                        // Random.Next excludes its upper bound, so MaxTilt itself is never drawn,
                        // and MinTilt equal to MaxTilt returns MinTilt. A MinTilt above MaxTilt
                        // throws ArgumentOutOfRangeException, which the catch turns into an error.
                        randAngle = (uint)random.Next((int)subUnitUnderTest.Information.MinTilt, (int)subUnitUnderTest.Information.MaxTilt);
                        if (subUnitUnderTest.TestParam.MovingRange.ToUpper() == "CUSTOM")
                        {
                            // CustomMax is used only within (MinTilt, MaxTilt], and CustomMin only
                            // within [MinTilt, MaxTilt); otherwise each falls back to the device
                            // limit. Example: limits 0 and 100 with CustomMax 120 and CustomMin 20
                            // give maxAngle 100 and minAngle 20.
                            maxAngle = subUnitUnderTest.TestParam.CustomMax <= subUnitUnderTest.Information.MaxTilt && subUnitUnderTest.TestParam.CustomMax > subUnitUnderTest.Information.MinTilt ? subUnitUnderTest.TestParam.CustomMax : subUnitUnderTest.Information.MaxTilt;
                            minAngle = subUnitUnderTest.TestParam.CustomMin < subUnitUnderTest.Information.MaxTilt && subUnitUnderTest.TestParam.CustomMin >= subUnitUnderTest.Information.MinTilt ? subUnitUnderTest.TestParam.CustomMin : subUnitUnderTest.Information.MinTilt;
                        }
                        else
                        {
                            maxAngle = subUnitUnderTest.Information.MaxTilt;
                            minAngle = subUnitUnderTest.Information.MinTilt;
                        }
                        // "CUSTOM" and any unrecognised MovingRange share the default branch,
                        // which alternates between maxAngle and minAngle.
                        switch (subUnitUnderTest.TestParam.MovingRange.ToUpper())
                        {
                            case "RANDOM":
                                // On even TestedMovements the random angle is the target. On odd
                                // ones the end position replaces it and the run is marked as at
                                // its end position.
                                subUnitUnderTest.TargetPosition = randAngle;
                                if (subUnitUnderTest.TestedMovements % 2 == 1)
                                {
                                    // This switch matches EndOfPosition exactly, unlike the
                                    // Contains checks elsewhere. Any other value keeps the random
                                    // angle but still sets the end flags below.
                                    switch (subUnitUnderTest.TestParam.EndOfPosition.ToUpper())
                                    {
                                        case "MIN":
                                            subUnitUnderTest.TargetPosition = minAngle;
                                            break;
                                        case "MAX":
                                            subUnitUnderTest.TargetPosition = maxAngle;
                                            break;
                                        case "SPECIFIED":
                                            subUnitUnderTest.TargetPosition = subUnitUnderTest.TestParam.EndValue;
                                            break;
                                        default:
                                            break;
                                    }
                                    subUnitUnderTest.MovedToEndPosition = true;
                                    dut.MovedToEndPosition = true;
                                }
                                break;
                            // Moves by toleranceTilt from CurrentTilt toward maxAngle or minAngle
                            // and flips MoveToMax at each end. Example with range 0..100 moving
                            // up: CurrentTilt 97 gives target 99, and CurrentTilt 99 gives 101 ≥
                            // 100, so the target becomes 100 and MoveToMax turns false.
                            case "STEP":
                                uint temporaryTargetPosition = 0;
                                if (subUnitUnderTest.MoveToMax == true)
                                {
                                    if (subUnitUnderTest.Information.CurrentTilt + toleranceTilt >= maxAngle)
                                    {
                                        temporaryTargetPosition = maxAngle;
                                        subUnitUnderTest.MoveToMax = false;
                                        // Reaching the maximum ends the run unless EndOfPosition
                                        // contains "MIN", in which case stepping continues down
                                        // toward the minimum.
                                        if (!subUnitUnderTest.TestParam.EndOfPosition.ToUpper().Contains("MIN"))
                                        {
                                            subUnitUnderTest.MovedToEndPosition = true;
                                            dut.MovedToEndPosition = true;
                                        }
                                    }
                                    else
                                    {
                                        temporaryTargetPosition = (uint)(subUnitUnderTest.Information.CurrentTilt + toleranceTilt);
                                    }
                                }
                                else
                                {
                                    if (subUnitUnderTest.Information.CurrentTilt - toleranceTilt <= minAngle)
                                    {
                                        temporaryTargetPosition = minAngle;
                                        subUnitUnderTest.MoveToMax = true;
                                        // The same rule mirrored: reaching the minimum ends the
                                        // run unless EndOfPosition contains "MAX".
                                        if (!subUnitUnderTest.TestParam.EndOfPosition.ToUpper().Contains("MAX"))
                                        {
                                            subUnitUnderTest.MovedToEndPosition = true;
                                            dut.MovedToEndPosition = true;
                                        }
                                    }
                                    else
                                    {
                                        temporaryTargetPosition = (uint)(subUnitUnderTest.Information.CurrentTilt - toleranceTilt);
                                    }
                                }
                                subUnitUnderTest.TargetPosition = temporaryTargetPosition;

                                break;
                            case "CUSTOM":
                            default:
                                // Odd TestedMovements aim at maxAngle and even ones at minAngle.
                                // "SPECIFIED" is honoured only on the odd branch, where EndValue
                                // replaces maxAngle.
                                if (subUnitUnderTest.TestedMovements % 2 == 1)
                                {
                                    subUnitUnderTest.TargetPosition = maxAngle;
                                    // On the odd branch, "NONE" ends the run at maxAngle just as
                                    // "MAX" does.
                                    if (subUnitUnderTest.TestParam.EndOfPosition.ToUpper().Contains("MAX") ||
                                        subUnitUnderTest.TestParam.EndOfPosition.ToUpper().Contains("NONE"))
                                    {
                                        subUnitUnderTest.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                    else if (subUnitUnderTest.TestParam.EndOfPosition.ToUpper().Contains("SPECIFIED"))
                                    {
                                        subUnitUnderTest.TargetPosition = subUnitUnderTest.TestParam.EndValue;
                                        subUnitUnderTest.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                }
                                else
                                {
                                    subUnitUnderTest.TargetPosition = minAngle;
                                    // On the even branch, "NONE" ends the run at minAngle just as
                                    // "MIN" does.
                                    if (subUnitUnderTest.TestParam.EndOfPosition.ToUpper().Contains("MIN") || subUnitUnderTest.TestParam.EndOfPosition.ToUpper().Contains("NONE"))
                                    {
                                        subUnitUnderTest.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                }
                                break;
                        }
                        // Product types are compared after ToUpper, so the match is
                        // case-insensitive. The vendor steps run only when ProductType contains
                        // the first substring but not the excluded one.
                        if (dut.Information.ProductType.ToUpper().Contains("COMMRET") && !dut.Information.ProductType.ToUpper().Contains("COMMRET2S"))
                        {
                            if (device != null && dut != null && subUnitUnderTest != null)
                            {
                                // The result of this vendor command is discarded and does not
                                // affect result.
                                SendVendorCommand(share_args, 0xE1);
                                Utils.sleep(100);
                                if (dut.Information.ProductType.ToUpper().Contains("COMMRET2") || dut.Information.ProductType.ToUpper().Contains("COMMRET3"))
                                {

                                    if (result.status == TestResult.enumTestStatus.Pass)
                                    {
                                        TestResult resultVC = SendVendorCommand(share_args, 0x60);
                                        if (resultVC.status != TestResult.enumTestStatus.Pass) // if this command failed, it won't be able to re-read the motor jam
                                        {
                                            AISGPoller.getSharedInstance().pollDevice(device);
                                        }
                                        Utils.sleep(100);
                                    }

                                    // Snapshots the motor-jam retry count before the move. It
                                    // pairs with MotorJamRetriesAfter, which is set when the
                                    // movement stops.
                                    subUnitUnderTest.Information.MotorJamRetriesBefore = subUnitUnderTest.MotorJamRetries;
                                }
                            }
                        }
                        if (result.status == TestResult.enumTestStatus.Pass)
                        {
                            LogTest.Info("Moving Tilt on " + subUnitUnderTest.Information.SubunitID + " to " + subUnitUnderTest.TargetPosition.ToString());
                            dut.MoveStartTime = DateTime.Now;
                            // The target is packed least significant byte first, and bits above 16
                            // are dropped. Example: target 300 = 0x012C gives {0x2C, 0x01}.
                            dut.DeliveryParam = new byte[] { (byte)(subUnitUnderTest.TargetPosition & 0xFF), (byte)((subUnitUnderTest.TargetPosition >> 8) & 0xFF) };
                            result.UpdateResult(SendAISGCommandScript(device, dut, subUnitUnderTest, (byte)0x33, ref ucModeCom, true));
                        }
                        // A send that leaves device.Busy true keeps the DUT in Moving, so the next
                        // call polls again. A failure or a non-busy device moves straight to Stop.
                        if (result.status == TestResult.enumTestStatus.Fail || !device.Busy)
                        {
                            if (ucModeCom != null && ucModeCom != string.Empty)
                                subUnitUnderTest.FailedAISGTrace += ucModeCom;
                            dut.ProcessingStatus = enumProcessingStatus.Stop;
                        }
                        else
                        {
                            dut.ProcessingStatus = enumProcessingStatus.Moving;
                        }
                    }
                }
                else if (dut.ProcessingStatus == enumProcessingStatus.Moving)
                {
                    // While moving, the device is fetched without the polling that
                    // testPrerequisites performs.
                    result.UpdateResult(testPrerequisitesNoPolling(ref device, share_args.DeviceID));
                    if (result.status == TestResult.enumTestStatus.Pass)
                    {
                        TestResult resultSendCmd = new TestResult(TestResult.enumTestStatus.Pass);
                        // The outer loop runs once. The inner loop sends up to three times and
                        // retries only a Fail whose text contains "Device No Reply". Example: no
                        // reply on attempts one and two is replaced by Pass and retried, while a
                        // third no-reply is kept.
                        const int kWsportForTest = 1;
                        const int kMaxRetries = 3;
                        for (int i=0; i< kWsportForTest; i++)
                        {
                            for (int j=0; j<kMaxRetries; j++)
                            {
                                resultSendCmd = SendAISGCommandScript(device, dut, subUnitUnderTest, (byte)0x33, ref ucModeCom, true);
                                if (resultSendCmd.status== TestResult.enumTestStatus.Fail && resultSendCmd.results.Contains("Device No Reply")  && (j < (kMaxRetries - 1)))
                                {
                                    resultSendCmd = new TestResult(TestResult.enumTestStatus.Pass);  // Rescue SEQ unmatching issue
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        result.UpdateResult(resultSendCmd);
                        Utils.sleep(100);
                        // The timeout is measured from MoveStartTime, set in the ReadyForTesting
                        // step. Going past TimeoutSec adds a Fail, which the check below turns
                        // into Stop.
                        if ((DateTime.Now - dut.MoveStartTime).TotalSeconds > dut.TimeoutSec)
                        {
                            TestResult resultTemp = new TestResult(TestResult.enumTestStatus.Fail, "Response Time Out.");
                            result.UpdateResult(resultTemp);
                            Utils.sleep(50);
                        }
                    }

                    if (result.status == TestResult.enumTestStatus.Fail || !device.Busy)
                    {
                        if (ucModeCom != null && ucModeCom != string.Empty)
                            subUnitUnderTest.FailedAISGTrace += ucModeCom;
                        dut.ProcessingStatus = enumProcessingStatus.Stop;
                    }
                    else
                    {
                        dut.ProcessingStatus = enumProcessingStatus.Moving;
                    }
                }
                // This is a separate if, not an else branch, so the read-back runs in the same
                // call that set Stop, whichever phase set it. A DUT already in Stop on entry also
                // goes through it.
                if (dut.ProcessingStatus == enumProcessingStatus.Stop)
                {
                    // This condition differs from the one before the move: ProductType must
                    // contain one of the two listed substrings and not the excluded one.
                    if ((dut.Information.ProductType.ToUpper().Contains("COMMRET2") || dut.Information.ProductType.ToUpper().Contains("COMMRET3")) && !dut.Information.ProductType.ToUpper().Contains("COMMRET2S"))
                    {
                        if (result.status == TestResult.enumTestStatus.Pass)
                        {
                            TestResult resultVC = SendVendorCommand(share_args, 0x60);
                            if (resultVC.status != TestResult.enumTestStatus.Pass) // if this command failed, it won't be able to reset the motor jam
                            {
                                AISGPoller.getSharedInstance().pollDevice(device);
                            }
                            Utils.sleep(100);
                        }

                        subUnitUnderTest.Information.MotorJamRetriesAfter = subUnitUnderTest.MotorJamRetries;
                    }
                    TestResult resultGetTilt = new TestResult(TestResult.enumTestStatus.Pass);
                    // The read-back's own Fail is merged into result. When it passes, the
                    // precision check below compares Information.CurrentTilt with the target.
                    resultGetTilt = SendAISGCommand(share_args, 0x34);
                    Utils.sleep(100);
                    if (resultGetTilt.status == TestResult.enumTestStatus.Fail)
                    {
                        result.UpdateResult(resultGetTilt);
                    }
                    else
                    {
                        // The accepted window is target ± toleranceTilt, inclusive. Example:
                        // target 50 accepts 48 through 52, and 47 fails with both values in the
                        // message.
                        if (subUnitUnderTest.Information.CurrentTilt < subUnitUnderTest.TargetPosition - toleranceTilt || subUnitUnderTest.Information.CurrentTilt > subUnitUnderTest.TargetPosition + toleranceTilt)
                        {
                            TestResult resultTemp = new TestResult(TestResult.enumTestStatus.Fail, "Tilt precision failed. (Target: " + subUnitUnderTest.TargetPosition.ToString() + ", Actual: " + subUnitUnderTest.Information.CurrentTilt.ToString() + ")");
                            result.UpdateResult(resultTemp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions become an error in result and are not rethrown, so the finally block
                // and the return still run.
                result.UpdateResult(LogTest.Error(ex.Message));
            }
            finally
            {
                // On failure the run is ended: STEP mode is marked at its end position, the
                // temporary counters are cleared and the status is forced to Stop. For the
                // matching product types, the 0x61 vendor command is sent only when the device
                // still responds and is connected.
                if (result.status == TestResult.enumTestStatus.Fail && subUnitUnderTest != null)
                {
                    if (subUnitUnderTest.TestParam.MovingRange.ToUpper() == "STEP")
                    {
                        subUnitUnderTest.MovedToEndPosition = true;
                        dut.MovedToEndPosition = true;
                    }
                    subUnitUnderTest.TemporaryMovementCouters = string.Empty;
                    if (dut.Information.ProductType.ToUpper().Contains("COMMRET") && !dut.Information.ProductType.ToUpper().Contains("COMMRET2S"))
                    {
                        if (device != null && !device.NotResponding && !device.Disconnected && dut != null && subUnitUnderTest != null)
                        {
                            SendVendorCommand(share_args, 0x61);
                            Utils.sleep(100);
                        }
                        SaveAISGTrace();
                    }
                    // With FailureLogOnly set, failures are recorded here and the block below
                    // skips recording. With it clear, the block below records every stopped
                    // movement, so each movement is written at most once.
                    if (Global.globalSettings.FailureLogOnly)
                        AddedTestRecord(share_args.system, dut, subUnitUnderTest, result);
                    dut.ProcessingStatus = enumProcessingStatus.Stop;
                }
                if (dut.ProcessingStatus == enumProcessingStatus.Stop && subUnitUnderTest != null)
                {
                    if (!Global.globalSettings.FailureLogOnly)
                        AddedTestRecord(share_args.system, dut, subUnitUnderTest, result);
                    dut.MoveEndTime = DateTime.Now;
                    // Incremented once per finished movement. Its parity selects the next target
                    // in the RANDOM and CUSTOM modes.
                    subUnitUnderTest.TestedMovements++;
                }
            }
            return result;
        }

        private static TestResult setTiltStartScript(Device device, ref Subunit subunitundertest)
        {
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
            if (device.Disconnected)
            {
                result.UpdateResult(LogTest.Error("Device Disconnected (DM)."));
                return result;
            }
            else
            {
                if (!device.Busy)
                {
                    // SeqNo advances modulo 8, so 7 becomes 0 and 3 becomes 4.
                    device.SeqNo = (byte)((device.SeqNo + 1) & 7);
                    AISGComm.msg_out.frameType = 0; //I
                    AISGComm.aisgMsgOutAddEp(0x33, device.AISGVersion); //Set Tilt
                    // Masking with 0xFF keeps the value within 0–255, so Convert.ToByte cannot
                    // overflow. The next line does the same after shifting right by 8.
                    AISGComm.aisgMsgOutAddOctet(Convert.ToByte(subunitundertest.TargetPosition & 0xFF), 0); //LSB
                    AISGComm.aisgMsgOutAddOctet(Convert.ToByte((subunitundertest.TargetPosition >> 8) & 0xFF), 0);//MSB
                    subunitundertest.Msg_Out = AISGComm.msg_out;
                }
                else
                {
                    AISGComm.msg_out = subunitundertest.Msg_Out;
                    AISGComm.msg_out.frameType = 1; //Poll
                }
                // Address, counters and pf are written after either branch, so a resent message
                // carries the device's current SeqNo and AckNo.
                AISGComm.msg_out.address = device.Address;
                AISGComm.msg_out.seqNo = device.SeqNo;
                AISGComm.msg_out.ackNo = device.AckNo;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.SendMsgWithTimeOut(500);
                // Only I-frame replies are decoded. Other frame types are handled in the else
                // branch further down.
                if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
                {
                    if (AISGComm.msg_in.frameType == 0) //I
                    {
                        int ucResult;
                        ucResult = AISGComm.decodeMsgIn(device);
                        // On this decode outcome the reply is acknowledged: AckNo advances modulo
                        // 8, the device is no longer busy, and its poll stopwatch restarts.
                        // payload[0] then decides the result.
                        if (AISGComm.CheckErrorInDecodeMsgInResult(ucResult, 0x20))
                        {
                            device.AckNo = (byte)((device.AckNo + 1) & 7);
                            device.Busy = false;
                            device.PollStopWatch.Restart();
                            if (AISGComm.msg_in.payload.Length != 0)
                            {
                                if (AISGComm.msg_in.payload[0] == 0)
                                {
                                    // A first byte of 0 passes only when the payload is exactly
                                    // that one byte.
                                    if (AISGComm.msg_in.payload.Length != 1)
                                    {
                                        result.UpdateResult(LogTest.Error("Invalid Number Octets."));
                                    }
                                    return result;
                                }
                                else if (AISGComm.msg_in.payload[0] == 11)
                                {
                                    // Each following byte must be a valid FAIL retcode for
                                    // procedure 0x33. Valid codes are appended to results and
                                    // force Fail, while the first invalid one stops the loop. A
                                    // payload of just {11} never enters the loop and returns Pass.
                                    for (int iFailRetCode = 1; iFailRetCode < AISGComm.msg_in.payload.Length; iFailRetCode++)
                                    {
                                        if (!AISGComm.RETCODE.FAIL_Retcode.validFailRetCodeWithProcedure(AISGComm.msg_in.payload[iFailRetCode], 0x33))
                                        {
                                            result.UpdateResult(LogTest.Error("Invalid FAIL Retcode."));
                                            break;
                                        }
                                        result.results = result.results + " " + AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[iFailRetCode], device.ProdNr);
                                        result.status = TestResult.enumTestStatus.Fail;
                                    }
                                    return result;
                                }
                                else
                                {
                                    result.UpdateResult(LogTest.Error("Unknown Retcode."));
                                }
                            }
                            else
                            {
                                result.UpdateResult(LogTest.Error("Missing Octets."));
                            }
                            return result;
                        }
                        else if (AISGComm.CheckErrorInDecodeMsgInResult(ucResult, 0x10))
                        {
                            LogTest.Warning("Device Alarm Indication.");
                            device.AckNo = (byte)((device.AckNo + 1) & 7);
                            device.Busy = true;
                            return result;
                        }
                        else
                        {
                            // These are independent checks, so one reply can record several
                            // errors. A sequence error also calls device.SNRM() to resynchronise
                            // the counters.
                            if (AISGComm.CheckErrorInDecodeMsgInResult(ucResult, 1))
                            {
                                result.UpdateResult(LogTest.Error("Invalid ACK Number."));
                            }
                            if (AISGComm.CheckErrorInDecodeMsgInResult(ucResult, 2))
                            {
                                result.UpdateResult(LogTest.Error("Invalid SEQ Number."));
                                device.SNRM();
                                Output.WriteLine("Sequence numbers synchronized!");
                            }
                            if (AISGComm.CheckErrorInDecodeMsgInResult(ucResult, 8))
                            {
                                result.UpdateResult(LogTest.Error("Invalid EP."));
                            }
                        }
                    }
                    else
                    {
                        // A poll reply counts as busy only when its ackNo equals (SeqNo + 1) & 7.
                        // Example: SeqNo 7 expects 0. A frame type of 15 marks the device
                        // disconnected, and any other frame type falls through to the final
                        // return.
                        if (AISGComm.msg_in.frameType == 1 && ((device.SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                        {
                            device.Busy = true;
                            return result;
                        }
                        else if (AISGComm.msg_in.frameType == 15)
                        {
                            device.Disconnected = true;
                            result.UpdateResult(LogTest.Error("Device Disconnected."));
                            return result;
                        }
                    }
                }
                else
                {
                    // The two reply flags are checked separately, so each one present adds its own
                    // error.
                    if (AISGComm.aisg_no_reply)
                    {
                        result.UpdateResult(LogTest.Error("Device No Reply - Set Tilt Start."));

                    }
                    if (AISGComm.messageGarbled)
                    {
                        result.UpdateResult(LogTest.Error("Device Message Garbled - Set Tilt Start."));
                    }
                }
                return result;
            }
        }

        private static TestResult setTiltCompleteScript(Device device, ref Subunit subunitundertest)
        {
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
            if (device.Disconnected)
            {
                result.UpdateResult(LogTest.Error("Device Disconnected."));
                return result;
            }
            else
            {
                // Busy is set before sending, so any reply that does not take the acknowledge path
                // leaves the device busy.
                device.Busy = true;
                AISGComm.msg_out = subunitundertest.Msg_Out;
                AISGComm.msg_out.frameType = 1; //Poll
                AISGComm.msg_out.address = device.Address;
                AISGComm.msg_out.seqNo = device.SeqNo;
                AISGComm.msg_out.ackNo = device.AckNo;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.SendMsgWithTimeOut(500);
                if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
                {
                    if (AISGComm.msg_in.frameType == 0) //I
                    {
                        int ucResult;
                        ucResult = AISGComm.decodeMsgIn(device);
                        if (AISGComm.CheckErrorInDecodeMsgInResult(ucResult, 0x20))
                        {
                            device.AckNo = (byte)((device.AckNo + 1) & 7);
                            device.Busy = false;
                            device.PollStopWatch.Restart();
                            if (AISGComm.msg_in.payload.Length != 0)
                            {
                                if (AISGComm.msg_in.payload[0] == 0)
                                {
                                    if (AISGComm.msg_in.payload.Length != 1)
                                    {
                                        result.UpdateResult(LogTest.Error("Invalid Number Octets."));
                                    }
                                    return result;
                                }
                                else if (AISGComm.msg_in.payload[0] == 11)
                                {
                                    // Unlike the start script, each valid FAIL retcode is logged
                                    // as its own error through UpdateResult, and an invalid one is
                                    // reported with its hex value.
                                    for (int iFailRetCode = 1; iFailRetCode < AISGComm.msg_in.payload.Length; iFailRetCode++)
                                    {
                                        if (!AISGComm.RETCODE.FAIL_Retcode.validFailRetCodeWithProcedure(AISGComm.msg_in.payload[iFailRetCode], 0x33))
                                        {
                                            result.UpdateResult(LogTest.Error("Invalid FAIL Retcode: 0x" + Utils.GetHexString(AISGComm.msg_in.payload[iFailRetCode])));
                                            break;
                                        }
                                        result.UpdateResult(LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[iFailRetCode], device.ProdNr)));
                                    }
                                    return result;
                                }
                                else
                                {
                                    result.UpdateResult(LogTest.Error("Unknown Retcode."));
                                }
                            }
                            else
                            {
                                result.UpdateResult(LogTest.Error("Missing Octets."));
                            }
                            return result;
                        }
                        else if (AISGComm.CheckErrorInDecodeMsgInResult(ucResult, 0x10))
                        {
                            LogTest.Warning("Device Alarm Indication.");
                            device.AckNo = (byte)((device.AckNo + 1) & 7);
                            device.Busy = true;
                            return result;
                        }
                        else
                        {
                            if (AISGComm.CheckErrorInDecodeMsgInResult(ucResult, 1))
                            {
                                result.UpdateResult(LogTest.Error("Invalid ACK Number."));
                            }
                            if (AISGComm.CheckErrorInDecodeMsgInResult(ucResult, 2))
                            {
                                result.UpdateResult(LogTest.Error("Invalid SEQ Number."));
                                device.SNRM();
                                Output.WriteLine("Sequence numbers synchronized!");
                            }
                            if (AISGComm.CheckErrorInDecodeMsgInResult(ucResult, 8))
                            {
                                result.UpdateResult(LogTest.Error("Invalid EP."));
                            }
                        }
                    }
                    else
                    {
                        // The same busy rule as in the start script: ackNo must equal (SeqNo + 1)
                        // & 7.
                        if (AISGComm.msg_in.frameType == 1 && ((device.SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                        {
                            device.Busy = true;
                            return result;
                        }
                        else if (AISGComm.msg_in.frameType == 15)
                        {
                            device.Disconnected = true;
                            result.UpdateResult(LogTest.Error("Device Disconnected."));
                            return result;
                        }
                    }
                }
                else
                {
                    if (AISGComm.aisg_no_reply)
                    {
                        result.UpdateResult(LogTest.Error("Device No Reply - Set Tilt Complete."));

                    }
                    if (AISGComm.messageGarbled)
                    {
                        result.UpdateResult(LogTest.Error("Device Message Garbled - Set Tilt Complete."));
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Sends command 0x33 and then 0x34 with no wait between them. The second runs even if the
        /// first failed, and both outcomes are merged into one result.
        /// </summary>
        public static TestResult setTiltNormal(List<object> args)
        {
            ShareScriptArgs share_args = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(share_args, 0x33);
            result.UpdateResult(SendAISGCommand(share_args, 0x34));
            return result;
        }
    }
}
