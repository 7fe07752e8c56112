/*
 * Runs AISG test steps against tilt devices on a bus. Each test is a static method that takes a
 * List<object> whose first element is a SharedScript.ShareScriptArgs, and returns a
 * Global.TestResult that starts as Pass and gathers errors. Most tests call testPrerequisites to
 * get the Device for the configured DeviceID. They then fill the shared AISGComm.msg_out frame,
 * call SendMsgWithTimeOut, and judge the reply from the shared msg_in, aisg_no_reply and
 * messageGarbled state, so each send is checked before the next one. antennaSetTilt is called
 * again and again and moves a per-DUT state machine, held in dut.ProcessingStatus, from starting a
 * move to polling it and then checking where it stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolleNix;
using SolleNix.AISG;
using static SolleNix.AISG.Fields;
using static SolleNix.AISG.AISGComm;
using static SolleNix.CSLog.Output.LogTest;

namespace Swap_Configuration.TestTilt
{
    public class MRETScript : SharedScript
    {
        /// <summary>
        /// Created once, when the class is first initialized, and shared by every call into the
        /// class.
        /// </summary>
        private static TextboxTraceListener textboxTraceListener = new TextboxTraceListener();

        /// <summary>
        /// Bundles the inputs for a set-device-data test: the DUT, the subunit number string, the
        /// field to write, the adversarial variant and a text description. The constructor copies
        /// each argument into the matching property without any checks, so a null argument stays
        /// null in the property.
        /// </summary>
        public class AntennaSetDeviceDataArgs
        {
            public DUT dut { set; get; }
            public string SubunitNr { set; get; }
            public enumFieldNo fieldNo { set; get; }
            public MRETScript.enumAdversarial adversarial { set; get; }
            public string testDescription { set; get; }
            public AntennaSetDeviceDataArgs(DUT dut,string SubunitNr,enumFieldNo fieldNo,enumAdversarial adversarial, string testDescription)
            {
                this.dut = dut;
                this.SubunitNr = SubunitNr;
                this.fieldNo = fieldNo;
                this.adversarial = adversarial;
                this.testDescription = testDescription;
            }
        }

        /// <summary>
        /// Adversarial variants for a test, with None as 0. Every member has an explicit value and
        /// the values are not contiguous, so casting a raw number gives a named member only for the
        /// listed values; any other number becomes an unnamed value of this enum.
        /// </summary>
        public enum enumAdversarial
        {
            None =0,
            FormatError = 36,
            MotorJam = 2,
            ActuatorJam = 3,
            Busy= 5,
            CheckSumError = 6,
            HardwareError = 17,
            OutOfRange = 19,
            NotCalibrated = 14,
            NotConfigured = 15,
            UnknownProcedure= 25,
            UnsupportedValue= 28,
            UnsupportedProcedure= 37,
            WorkingSWMissing = 33,
            InvalidFileContent = 34,
            ReadOnly= 29,
            UnknownParameter= 30,
        }


        #region Test Functions

        /// <summary>
        /// Fails early, without any bus traffic, when the device's AISGVersion is not AISG 2.0;
        /// otherwise it sends one addressed XID and checks the device type substance field in the
        /// reply.
        /// </summary>
        public static Global.TestResult deviceTypeSubstance(List<object> args)
        {
            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            Device device = null;
            // The cast throws InvalidCastException if args[0] is not a ShareScriptArgs, and
            // indexing throws if args is empty; the same holds for every test below that reads
            // args[0].
            Swap_Configuration.TestTilt.SharedScript.ShareScriptArgs sharedScriptArgs = (Swap_Configuration.TestTilt.SharedScript.ShareScriptArgs)args[0];

            // testPrerequisites receives device by ref, and device is dereferenced only inside the
            // Pass branch that follows it.
            result.UpdateResult(testPrerequisites(ref device, sharedScriptArgs.DeviceID));
            if (result.status == Global.TestResult.enumTestStatus.Pass)
            {
                if (device.AISGVersion != enumAISGVersion.enumAISG20)
                {
                    result.UpdateResult(Error("Device under test is not in AISG 2.0!"));
                    return result;
                }
                Step("performing AISG 2.0 device substance XID");
                AISGComm.msg_out.address = device.Address;
                AISGComm.msg_out.frameType = RETCODE.XID;
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                // A new Identifier and USER_GROUP replace whatever parameters the previous test
                // left in the shared msg_out, so only the two zero bytes of the substance field go
                // out with this frame.
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
                AISGComm.msg_out.parameters.user.device_type_substance = new byte[2] { 0, 0 };
                // Waits up to 500 ms; the checks below read the reply flags and msg_in that this
                // send left in AISGComm.
                SendMsgWithTimeOut(500);
                if (result.status == Global.TestResult.enumTestStatus.Pass)
                {
                    // The checks run in order: no reply, then garbled, then frame type. Only an
                    // XID or UA reply has its payload inspected.
                    if (aisg_no_reply)
                    {
                        result.UpdateResult(Error("device no response"));
                    }
                    else if (messageGarbled)
                    {
                        result.UpdateResult(Error("response message garbled"));

                    }
                    else if (msg_in.frameType == RETCODE.XID ||
                        msg_in.frameType == RETCODE.UA)
                    {
                        // The reply field must be exactly two bytes, 0x11 followed by 0x00. For
                        // example, 0x11 0x01 fails with the PV message, and a three-byte field
                        // fails with the PL message before its values are looked at.
                        if (AISGComm.msg_in.parameters.user.device_type_substance.Length != 2)
                        {
                            result.UpdateResult(Error("incorrect PL in device type substance"));
                        }
                        else
                        {
                            if (AISGComm.msg_in.parameters.user.device_type_substance[0] != 0x11 ||
                                AISGComm.msg_in.parameters.user.device_type_substance[1] != 0x00)
                            {
                                result.UpdateResult(Error("incorrect PV in device type substance"));
                            }
                        }



                    }
                    else if (msg_in.frameType != AISGComm.RETCODE.UA &&
                              msg_in.frameType != AISGComm.RETCODE.XID)
                    {
                        result.UpdateResult(Error("invalid XID response for device type substance!"));
                    }
                }
            }
            return result;
        }

        public static Global.TestResult addressAssignWithDeviceTypeCalvalinMode(List<object> args)
        {
            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            Device device = null;
            Swap_Configuration.TestTilt.SharedScript.ShareScriptArgs sharedScriptArgs = (Swap_Configuration.TestTilt.SharedScript.ShareScriptArgs)args[0];
            // Counts devices in the table whose runtime type is exactly MRETDevice; GetType is
            // compared, so subclasses are not counted. With two or more, the test stops before any
            // bus traffic, because the broadcast assignment below is only run with at most one
            // such device in the table.
            int MRETDevicesCount = 0;
            foreach (Device stationdevice in DeviceTable.Devices)
            {
                if (stationdevice.GetType() == typeof(MRETDevice))
                {
                    MRETDevicesCount++;
                }
            }
            if (MRETDevicesCount > 1)
            {
                result.UpdateResult(CSLog.Output.LogTest.Error("Conditions not satisfied to perform test.  MRETDevices > 1"));
                return result;
            }

            // The device count check comes first, so a failed count returns without calling
            // testPrerequisites.
            result.UpdateResult(testPrerequisites(ref device, sharedScriptArgs.DeviceID));
            if (result.status == Global.TestResult.enumTestStatus.Pass)
            {
                if (device.AISGVersion != enumAISGVersion.enumAISG20)
                {
                    result.UpdateResult(Error("Device under test is not in AISG 2.0!"));
                    return result;
                }
                Step("performing an addressed layer 2 reset");
                AISGComm.msg_out.address = device.Address;
                AISGComm.msg_out.frameType = RETCODE.XID;
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
                // Asks the addressed device for the reset named in the Step text. The 3000 ms
                // sleep that follows gives it time before the broadcast assignment.
                AISGComm.msg_out.parameters.user.reset_device = true;
                AISGComm.SendMsgWithTimeOut(300);

                Utils.sleep(3000);

                Step("performing address assignment with deviceType as argument");
                // After the reset, the device is reached through 0xFF, the all-stations address.
                // The frame carries the device table address in hdlc_address and device_type 0x11
                // as the argument the Step text names.
                AISGComm.msg_out.address = 0xFF;
                AISGComm.msg_out.frameType = RETCODE.XID;
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
                AISGComm.msg_out.parameters.user.hdlc_address = device.Address;
                AISGComm.msg_out.parameters.user.device_type = 0x11;

                Utils.sleep(100);
                AISGComm.SendMsgWithTimeOut(300);
                if (result.status == Global.TestResult.enumTestStatus.Fail)
                {
                    result.UpdateResult(Error("failed timing test"));
                }
                if (aisg_no_reply)
                {
                    result.UpdateResult(Error("device no response"));
                }
                else if (messageGarbled)
                {
                    result.UpdateResult(Error("response message garbled"));

                }
                else if (msg_in.frameType == RETCODE.XID ||
              msg_in.frameType == RETCODE.UA)
                {
                    string uniqueID;
                    uniqueID = Utils.bytesToString(AISGComm.msg_in.parameters.user.unique_id);
                    // Both conditions must hold to pass: the reply's unique ID, turned into a
                    // string by Utils.bytesToString, must equal DeviceID exactly, and device_type
                    // must be 17, the same value as the 0x11 that was sent.
                    if ((uniqueID != sharedScriptArgs.DeviceID) || ((AISGComm.msg_in.parameters.user.device_type != 17)))
                    {
                        result.UpdateResult(Error("incorrect deviceID in UA response"));
                    }
                }
                else if (msg_in.frameType != AISGComm.RETCODE.UA &&
                          msg_in.frameType != AISGComm.RETCODE.XID)
                {
                    result.UpdateResult(Error("invalid XID response for address assignment!"));
                }
            }
            // SNRM runs only when every earlier step passed, so any failure skips it and returns
            // the result as it stands.
            if (result.status == Global.TestResult.enumTestStatus.Pass)
            {
                Step("SNRM");
                device.SNRM();
            }
            return result;
        }

        public static Global.TestResult scanWithDeviceIDCalvalinMode(List<object> args)
        {
            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            Device device = null;
            Swap_Configuration.TestTilt.SharedScript.ShareScriptArgs sharedScriptArgs = (Swap_Configuration.TestTilt.SharedScript.ShareScriptArgs)args[0];
            // Substring(0, 2) throws ArgumentOutOfRangeException if DeviceID is shorter than two
            // characters, and this method has no handler, so the exception goes to the caller.
            var firstPart = sharedScriptArgs.DeviceID.Substring(0, 2);

             result.UpdateResult(testPrerequisites(ref device, sharedScriptArgs.DeviceID));
            // Send XID command for scanning
            if (result.status == Global.TestResult.enumTestStatus.Pass)
            {
                Step("Make sure device is disconnected");
                // The device is disconnected before the scan and reconnected only on a matching
                // reply. A scan that gets no reply, a garbled reply or a mismatching reply
                // therefore leaves it disconnected.
                device.disconnectFromBus();

                AISGComm.msg_out.address = 0xFF;
                AISGComm.msg_out.frameType = 175;
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
                // Both arrays are seven bytes. The copies below fill bytes 2..6 first and then
                // bytes 0..1, so the mask is 0xFF in all seven bytes. unique_id holds
                // stringToBytes of the first two characters in bytes 0..1 and stringToBytes of the
                // last five in bytes 2..6. With a ten-character DeviceID, characters 0-1 and 5-9
                // are used and characters 2-4 are never sent. Array.Copy throws if stringToBytes
                // returns fewer bytes than it is asked to copy.
                AISGComm.msg_out.parameters.user.bit_mask = new byte[7];
                AISGComm.msg_out.parameters.user.unique_id = new byte[7];


                Array.Copy(new byte[5] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, 0, AISGComm.msg_out.parameters.user.bit_mask, 2, 5);
                Array.Copy(Utils.stringToBytes(sharedScriptArgs.DeviceID.Substring(sharedScriptArgs.DeviceID.Length - 5, 5)), 0, AISGComm.msg_out.parameters.user.unique_id, 2, 5);

                Array.Copy(new byte[2] { 0xFF, 0xFF }, 0, AISGComm.msg_out.parameters.user.bit_mask, 0, 2);
                Array.Copy(Utils.stringToBytes(firstPart), 0, AISGComm.msg_out.parameters.user.unique_id, 0, 2);

                AISGComm.SendMsgWithTimeOut(300);

                // Logged after the send, so in the log this step text appears after the bus
                // exchange it describes.
                Step("Scan device with partial device id = " + sharedScriptArgs.DeviceID.Substring(sharedScriptArgs.DeviceID.Length - 5, 5));

                if (aisg_no_reply)         // when no response
                {
                    result.UpdateResult(Error("device no reply"));
                }
                else if (messageGarbled)
                {
                    result.UpdateResult(Error("response garbled"));
                }
                else
                {
                    // when there is a response
                    if (msg_in.frameType == RETCODE.XID ||
                        msg_in.frameType == RETCODE.UA)
                    {
                        string uniqueID;
                        uniqueID = Utils.bytesToString(AISGComm.msg_in.parameters.user.unique_id);
                        // Uses the same rule as address assignment: the full DeviceID must match
                        // and device_type must be 17. Only then is the result text set and the
                        // device reconnected.
                        if ((uniqueID != sharedScriptArgs.DeviceID) || ((AISGComm.msg_in.parameters.user.device_type != 17)))
                        {
                            result.UpdateResult(Error("invalid deviceID in UA response"));
                        }
                        else
                        {
                            Step("Assign device address");
                            Step("SNRM");
                            // results is overwritten, not appended to, with the reply ID string.
                            result.results = "reply ID=" + uniqueID;

                            device.connectToBus();
                        }
                    }
                }
            }
            return result;
        }

        public static Global.TestResult addressAssign(List<object> args)
        {
            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            Device device = null;
            Swap_Configuration.TestTilt.SharedScript.ShareScriptArgs sharedScriptArgs = (Swap_Configuration.TestTilt.SharedScript.ShareScriptArgs)args[0];

            result.UpdateResult(testPrerequisites(ref device, sharedScriptArgs.DeviceID));
            if (result.status == Global.TestResult.enumTestStatus.Pass)
            {
                Step("performing XID address assigment");
                AISGComm.msg_out.address = 0xFF;
                AISGComm.msg_out.frameType = RETCODE.XID;
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
              
                // The broadcast frame carries the full DeviceID as unique_id, together with the
                // address from the device table. The reply is accepted only if it gives back the
                // same DeviceID and device_type 17.
                AISGComm.msg_out.parameters.user.unique_id = Utils.stringToBytes(sharedScriptArgs.DeviceID);
                // The address held in the device table is assigned.
                AISGComm.msg_out.parameters.user.hdlc_address = device.Address;
                Utils.sleep(100);
                AISGComm.SendMsgWithTimeOut(300);
                // Send XID command for address assignment
                if (aisg_no_reply)         // when no response
                {
                    result.UpdateResult(Error("device no reply"));
                }
                else if (messageGarbled)
                {
                    result.UpdateResult(Error("response garbled"));
                }
                else
                {
                    // XID and UA replies are both accepted. Any other frame type falls to the
                    // branch below and fails with the assignment message.
                    if (msg_in.frameType == RETCODE.XID ||
                       msg_in.frameType == RETCODE.UA)
                    {
                        string uniqueID;
                        uniqueID = Utils.bytesToString(AISGComm.msg_in.parameters.user.unique_id);
                        if ((uniqueID != sharedScriptArgs.DeviceID) || ((AISGComm.msg_in.parameters.user.device_type != 17)))
                        {
                            result.UpdateResult(Error("incorrect deviceID in UA response"));
                        }
                    }
                    else if (msg_in.frameType != AISGComm.RETCODE.UA &&
                        msg_in.frameType != AISGComm.RETCODE.XID)
                    {
                        result.UpdateResult(Error("invalid XID response for address assigment!"));
                    }
                }
            }
            return result;
        }

        public static Global.TestResult SNRM(List<object> args)
        {
            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            Device device = null;
            Swap_Configuration.TestTilt.SharedScript.ShareScriptArgs sharedScriptArgs = (Swap_Configuration.TestTilt.SharedScript.ShareScriptArgs)args[0];

            result.UpdateResult(testPrerequisites(ref device, sharedScriptArgs.DeviceID));
            if (result.status == Global.TestResult.enumTestStatus.Pass)
            {
                Step("performing XID negotiation SNRM");
                AISGComm.msg_out.address = device.Address;
                // The raw frame type 0x83 is sent with an empty Identifier, so the frame carries
                // no XID parameters.
                AISGComm.msg_out.frameType = 0x83;
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                device.AckNo = 0;
                device.SeqNo = 7;
                device.Busy = false;
                device.Disconnected = false;
                Utils.sleep(100);
                AISGComm.SendMsgWithTimeOut(300);
                // Send SNRM command
                if (aisg_no_reply)         // when no response
                {
                    result.UpdateResult(Error("device no response"));
                }
                else if (messageGarbled)
                {
                    result.UpdateResult(Error("response garbled"));
                }
                else
                {
                    // Only a UA reply passes; even an XID reply fails here with the message below.
                    if (msg_in.frameType != AISGComm.RETCODE.UA)
                    {
                        result.UpdateResult(Error("invalid XID response"));
                    }
                }
            }
            return result;
        }

        public static Global.TestResult resetSoftware(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];
            // Delegates to SendAISGCommand with the Reset procedure and returns that helper's
            // result unchanged.
            Global.TestResult result = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Reset);
            return result;
        }

        public static Global.TestResult aisg11Revert(List<object> args)
        {
            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            CSLog.Output.WriteLine("Performing AISG 1.1 bus revert... please wait");
            // Perform Global Revert
            SolleNix.AISG.AISGComm.aisg11Revert_task();
            CSLog.Output.WriteLine("AISG 1.1 bus revert completed!");

            // return test result
            return result;
        }

        public static Global.TestResult aisg11Revert_Broadcast(List<object> args)
        {
            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            // Perform Global Revert
            AISGComm.aisg11Revert();
            // return test result
            return result;
        }


        public static Global.TestResult aisg20Reset(List<object> args)
        {
            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            CSLog.Output.WriteLine("Performing AISG 2.0 reset on AISG Devices on the bus... please wait");
            // Perform layer 2 reset on AISG devices
            AISGComm.aisg20Reset_task();
            CSLog.Output.WriteLine("AISG 2.0 reset completed!");

            // return test result
            return result;
        }

        public static Global.TestResult aisg20Reset_Broadcast(List<object> args)
        {
            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            CSLog.Output.WriteLine("Performing AISG 2.0 reset on TMAs on the bus... please wait");
            // Perform layer 2 reset on TMAs
            AISGComm.aisg20Reset_Broadcast();
            CSLog.Output.WriteLine("AISG 2.0 reset completed!");

            // return test result
            return result;
        }

        public static Global.TestResult getInfo(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];     

            // This wrapper and the ones after it, up to antennaGetTilt, each send one procedure
            // through SendAISGCommand for the DUT in args[0]. They differ only in the RETCODE they
            // pass, and each returns the helper's result unchanged.
            Global.TestResult result = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Get_Information);
            return result;
        }

        public static Global.TestResult alarmSubscribe(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];

            Global.TestResult result = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Alarm_Subscribe);
            return result;
        }

        public static Global.TestResult selfTest(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];

            Global.TestResult result = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Selftest);
            return result;
        }

        public static Global.TestResult antennaGetNumberAntennas(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];

            Global.TestResult result = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Antenna_Get_Number_Antennas);
            return result;
        }

        public static Global.TestResult antennaGetAlarmStatus(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];

            Global.TestResult result = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Antenna_Get_Alarm_Status);
            return result;
        }

        public static Global.TestResult antennaClearActiveAlarms(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];

            Global.TestResult result = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Antenna_Clear_Active_Alarms);
            return result;
        }

        public static Global.TestResult antennaGetDeviceData(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];

            Global.TestResult result = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Antenna_Get_Device_Data);
            return result;
        }

        public static Global.TestResult antennaSetDeviceData(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];

            // Sends the Set_Device_Data procedure through the same helper; any field data comes
            // from whatever SendAISGCommand builds for this RETCODE.
            Global.TestResult result = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Antenna_Set_Device_Data);
            return result;
        }

        public static Global.TestResult antennaCalibrate(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];

            Global.TestResult result = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Antenna_Calibrate);
            return result;
        }

        public static Global.TestResult antennaGetTilt(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];

            Global.TestResult result = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Antenna_Get_Tilt);
            return result;
        }

        public static Global.TestResult antennaSetTilt(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];
            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            var pollStopwatch = new PollStopwatchTimer();

            // tiltMaximum and tiltMinimum are the bounds the move may use after any CUSTOM
            // clamping. randomPosition is drawn on every ReadyForTesting call, even when the mode
            // does not use it.
            uint tiltMaximum = 0;
            uint tiltMinimum = 0;
            uint randomPosition = 0;

            // This is the allowed gap between target and reached tilt in the final check. With a
            // target of 150, readings from 148 to 152 pass.
            int threshold = 2;

            Device device = null;
            DUT dut = null;
            Subunit subunitundertest = null;

            // The first DUT whose DeviceID equals the argument is used. If none matches, dut stays
            // null and the subunit loop below throws before the try block is reached.
            foreach (var tmpDut in sharedScriptArgs.system.DUTs)
            {
                if (tmpDut.Information.DeviceID == sharedScriptArgs.DeviceID)
                {
                    dut = tmpDut;
                    break;
                }
            }

            // The subunit is matched by exact SubunitNr string. Its FailedAISGTrace is cleared on
            // every call, so trace text appended by earlier calls is dropped.
            foreach (var subunit in dut.Subunits)
            {
                if (subunit.Information.SubunitNr == sharedScriptArgs.SubunitNr)
                {
                    subunitundertest = subunit;
                    subunitundertest.FailedAISGTrace = string.Empty;
                    break;
                }
            }

            try
            {
                // This return is inside the try block, so finally still runs, but finally does
                // nothing while subunitundertest is null.
                if (subunitundertest == null)
                {
                    result.AddResult(CSLog.Output.LogTest.Error("Subunit " + sharedScriptArgs.SubunitNr + " is null"));
                    return result;
                }

                string tempResult = string.Empty;

                // The method is called once per step. ReadyForTesting starts a move, Moving polls
                // it, and the Stop status set by either branch triggers the final check in the
                // same call. A call that finds Stop on entry skips both branches and goes straight
                // to the final check.
                if (dut.ProcessingStatus == enumProcessingStatus.ReadyForTesting)
                {
                    result.UpdateResult(testPrerequisites(ref device, sharedScriptArgs.DeviceID));

                    Utils.sleep(100);
                    if (result.status == Global.TestResult.enumTestStatus.Pass)
                    {
                        // Initialization
                        subunitundertest.TargetPosition = 0;
                        // The end-position flags are cleared for each new move; the switch below
                        // sets them again when this move is the last of the sequence.
                        subunitundertest.MovedToEndPosition = false;
                        dut.MovedToEndPosition = false;

                        var rand = new Random();
                        // Random.Next never returns its upper bound, so randomPosition runs from
                        // MinTilt to MaxTilt minus 1. If MinTilt is greater than MaxTilt, Next
                        // throws and the catch below reports the message.
                        randomPosition = (uint)rand.Next((int)subunitundertest.Information.MinTilt, (int)subunitundertest.Information.MaxTilt);

                        if (subunitundertest.TestParam.MovingRange.ToUpper() == "CUSTOM")
                        {
                            // CUSTOM bounds fall back to the device limits when they are out of
                            // range. With MinTilt 10 and MaxTilt 100: CustomMax 80 gives 80, while
                            // 120, or anything at or below 10, gives 100. CustomMin 20 gives 20,
                            // while 5, or anything at or above 100, gives 10.
                            tiltMaximum = subunitundertest.TestParam.CustomMax > subunitundertest.Information.MaxTilt ||
                                          subunitundertest.TestParam.CustomMax <= subunitundertest.Information.MinTilt ? subunitundertest.Information.MaxTilt : subunitundertest.TestParam.CustomMax;

                            tiltMinimum = subunitundertest.TestParam.CustomMin >= subunitundertest.Information.MaxTilt || 
                                          subunitundertest.TestParam.CustomMin < subunitundertest.Information.MinTilt ? subunitundertest.Information.MinTilt : subunitundertest.TestParam.CustomMin;
                        }
                        else
                        {
                            tiltMaximum = subunitundertest.Information.MaxTilt;
                            tiltMinimum = subunitundertest.Information.MinTilt;
                        }

                        // The target depends on MovingRange and on whether TestedMovements is even
                        // or odd. finally raises that count once per finished move, so the choice
                        // below alternates from one move to the next.
                        switch (subunitundertest.TestParam.MovingRange.ToUpper())
                        {
                            // RANDOM: even moves go to the random position. Odd moves go to the
                            // end position named by EndOfPosition (MIN, MAX, or SPECIFIED with
                            // EndValue) and always mark the end of the sequence. This holds even
                            // when EndOfPosition matches none of these and the random target is
                            // kept.
                            case "RANDOM":
                                subunitundertest.TargetPosition = randomPosition;
                                if (subunitundertest.TestedMovements % 2 == 1)
                                {
                                    switch (subunitundertest.TestParam.EndOfPosition.ToUpper())
                                    {
                                        case "MIN":
                                            subunitundertest.TargetPosition = tiltMinimum;
                                            break;
                                        case "MAX":
                                            subunitundertest.TargetPosition = tiltMaximum;
                                            break;
                                        case "SPECIFIED":
                                            subunitundertest.TargetPosition = subunitundertest.TestParam.EndValue;
                                            break;
                                        default:
                                            break;
                                    }

                                    subunitundertest.MovedToEndPosition = true;
                                    dut.MovedToEndPosition = true;
                                }
                                break;
                            // STEP moves the current tilt by 2 per move toward tiltMaximum or
                            // tiltMinimum, as MoveToMax says. It snaps to the bound once within 2
                            // of it and turns back there. With bounds 0..100 going up, CurrentTilt
                            // 40 gives 42; CurrentTilt 99 gives 101 >= 100, so the target is 100
                            // and MoveToMax becomes false.
                            case "STEP":                                
                                uint tmpTargetPosition = 0;

                                if (subunitundertest.MoveToMax == true)     // Planned to go to max
                                {
                                    if ((int)(subunitundertest.Information.CurrentTilt + 2) >= (int)tiltMaximum)
                                    {
                                        tmpTargetPosition = tiltMaximum;
                                        subunitundertest.MoveToMax = false;
                                        // Reaching the maximum ends the sequence unless
                                        // EndOfPosition contains MIN. In that case the walk turns
                                        // and ends at the minimum instead; the minimum branch
                                        // below mirrors this with MAX.
                                        if (!subunitundertest.TestParam.EndOfPosition.ToUpper().Contains("MIN"))
                                        {
                                            subunitundertest.MovedToEndPosition = true;
                                            dut.MovedToEndPosition = true;
                                        }
                                    }
                                    else
                                    {
                                        tmpTargetPosition = subunitundertest.Information.CurrentTilt + 2;
                                    }
                                }
                                else                                        // Planned to go to min
                                {
                                    // Going down with minimum 0: CurrentTilt 3 gives 1, which is
                                    // above 0, so the target is 1. CurrentTilt 2 gives 0 <= 0, so
                                    // the target snaps to 0 and MoveToMax becomes true.
                                    if ((int)(subunitundertest.Information.CurrentTilt - 2) <= (int)tiltMinimum)
                                    {     
                                        tmpTargetPosition = tiltMinimum;
                                        subunitundertest.MoveToMax = true;
                                        if (!subunitundertest.TestParam.EndOfPosition.ToUpper().Contains("MAX"))
                                        {
                                            subunitundertest.MovedToEndPosition = true;
                                            dut.MovedToEndPosition = true;
                                        }
                                    }
                                    else
                                    {
                                        tmpTargetPosition = subunitundertest.Information.CurrentTilt - 2;
                                    }
                                }
                                subunitundertest.TargetPosition = tmpTargetPosition;
                                break;

                            // CUSTOM and any unrecognised MovingRange alternate between the
                            // bounds: even moves target tiltMinimum and odd moves tiltMaximum. An
                            // odd move ends the sequence when EndOfPosition contains MAX or NONE,
                            // or SPECIFIED, where EndValue replaces the maximum. An even move ends
                            // it on MIN or NONE. So with SPECIFIED only odd moves can end it, and
                            // with NONE any move does.
                            case "CUSTOM":
                            default:
                                if (subunitundertest.TestedMovements % 2 == 1)
                                {
                                    subunitundertest.TargetPosition = tiltMaximum;
                                    if (subunitundertest.TestParam.EndOfPosition.ToUpper().Contains("MAX") ||
                                        subunitundertest.TestParam.EndOfPosition.ToUpper().Contains("NONE"))
                                    {
                                        subunitundertest.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                    else if (subunitundertest.TestParam.EndOfPosition.ToUpper().Contains("SPECIFIED"))
                                    {
                                        subunitundertest.TargetPosition = subunitundertest.TestParam.EndValue;
                                        subunitundertest.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                }
                                else
                                {
                                    subunitundertest.TargetPosition = tiltMinimum;
                                    if (subunitundertest.TestParam.EndOfPosition.ToUpper().Contains("MIN") ||
                                        subunitundertest.TestParam.EndOfPosition.ToUpper().Contains("NONE"))
                                    {
                                        subunitundertest.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                }
                                break;
                        }

                        // Vendor commands are sent only for product types containing COMMRET but
                        // not COMMRET2S; ToUpper makes the matching case-insensitive. Command 225
                        // is always sent and its result ignored. COMMRET2 and COMMRET3 types also
                        // get command 96: if it does not pass, the device is polled once through
                        // the shared AISGPoller. MotorJamRetries is then saved as the before value
                        // that the Stop branch pairs with an after value.
                        if (dut.Information.ProductType.ToUpper().Contains("COMMRET") && 
                            !dut.Information.ProductType.ToUpper().Contains("COMMRET2S"))
                        {
                            if (device != null && dut != null && subunitundertest != null)
                            {

                                SendVendorCommand(sharedScriptArgs, 225);
                                Utils.sleep(100);

                                // COMMRET2S is already excluded by the outer check, so this inner
                                // test only tells COMMRET2 and COMMRET3 apart from other COMMRET
                                // types.
                                if (dut.Information.ProductType.ToUpper().Contains("COMMRET2") ||
                                    dut.Information.ProductType.ToUpper().Contains("COMMRET3"))
                                {
                                    if (result.status == Global.TestResult.enumTestStatus.Pass)
                                    {
                                        Global.TestResult freeBusyResult = SendVendorCommand(sharedScriptArgs, 96);

                                        if (freeBusyResult.status != Global.TestResult.enumTestStatus.Pass)
                                        {
                                            AISGPoller.getSharedInstance().pollDevice(device);
                                        }
                                        Utils.sleep(100);
                                    }

                                    subunitundertest.Information.MotorJamRetriesBefore = subunitundertest.MotorJamRetries;
                                }
                            }
                        }

                        if (result.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            Global.TestResult tempResultSx = new Global.TestResult();
                            // MoveStartTime is the start point for the Moving branch's timeout.
                            // DeliveryParam holds the target as two low-first bytes: a target of
                            // 300 (0x012C) becomes {0x2C, 0x01}, the same octet order
                            // antennaSetTiltStartScript writes.
                            dut.MoveStartTime = DateTime.Now;
                            dut.DeliveryParam = new byte[] { (byte)(subunitundertest.TargetPosition & 0xFF), (byte)((subunitundertest.TargetPosition >> 8) & 0xFF) };
                            // SendAISGCommandScript gets tempResult by ref. Any text it leaves
                            // there is added to FailedAISGTrace only when the move stops.
                            result.UpdateResult(SendAISGCommandScript(device, dut, subunitundertest, AISGComm.RETCODE.Antenna_Set_Tilt, ref tempResult, true));
                        }

                        // After the start command, a failure or a device whose Busy flag is false
                        // stops processing at once. A device still Busy moves the DUT to Moving,
                        // so the next call polls it instead of sending a new target.
                        Utils.sleep(100);
                        // Check result of AISG Tilt Commands
                        if ((result.status == Global.TestResult.enumTestStatus.Fail) || (device.Busy == false))
                        {
                            if (tempResult != null && tempResult != string.Empty) subunitundertest.FailedAISGTrace += tempResult;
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
                    // Moving uses testPrerequisitesNoPolling and AddResult, where the start branch
                    // uses testPrerequisites and UpdateResult.
                    result.AddResult(testPrerequisitesNoPolling(ref device, sharedScriptArgs.DeviceID));
                    if (result.status == Global.TestResult.enumTestStatus.Pass)
                    {
                        Global.TestResult tempResultSx = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                        // Makes up to three polls, 100 ms apart. On the first or second attempt, a
                        // failure whose text contains "Device No Reply" is thrown away and
                        // retried; any other outcome ends the loop. For example, three no-replies
                        // in a row keep the third failure, while a no-reply followed by a busy
                        // reply keeps the pass.
                        for (int i=0;i<3;i++)
                        {
                            tempResultSx = SendAISGCommandScript(device, dut, subunitundertest, AISGComm.RETCODE.Antenna_Set_Tilt, ref tempResult, true);
                            Utils.sleep(100);
                            if (tempResultSx.status == Global.TestResult.enumTestStatus.Fail && tempResultSx.results.Contains("Device No Reply") && i<2)
                            {
                                //wait a while try again to check if busy
                                tempResultSx = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                            }
                            else
                            {
                                break;
                            }
                        }
    

                        result.UpdateResult(tempResultSx);

                        //check time out
                        if ((DateTime.Now - dut.MoveStartTime).TotalSeconds > dut.TimeoutSec)
                        {
                            // Time since MoveStartTime is checked on every poll. With TimeoutSec
                            // 60, a poll 61 s after the start fails with Response Time Out even if
                            // the device answered, and that failure stops processing just below.
                            Global.TestResult tempResoponse = new Global.TestResult(Global.TestResult.enumTestStatus.Fail,
                                "Response Time Out.");
                            result.UpdateResult(tempResoponse);
                        }
                    }

                    // Check result of AISG Tilt Commands
                    if ((result.status == Global.TestResult.enumTestStatus.Fail) || (device.Busy == false))
                    {
                        // Uses the same stop rule as after the start command: a failure or a
                        // device no longer Busy stops processing and appends any trace text, while
                        // a device still Busy stays in Moving.
                        if (tempResult != null && tempResult != string.Empty)
                        {
                            subunitundertest.FailedAISGTrace += tempResult;
                        }
                        dut.ProcessingStatus = enumProcessingStatus.Stop;
                    }
                    else
                    {
                        dut.ProcessingStatus = enumProcessingStatus.Moving;
                    }
                }

                // The final check runs in the same call that set Stop, also after a failure.
                // COMMRET2 and COMMRET3 types, but not COMMRET2S, send vendor command 96 again
                // only while the result passes; the after value of MotorJamRetries is saved either
                // way.
                if (dut.ProcessingStatus == enumProcessingStatus.Stop)
                {
                    if ((dut.Information.ProductType.ToUpper().Contains("COMMRET2") ||
                        dut.Information.ProductType.ToUpper().Contains("COMMRET3")) &&
                                    !dut.Information.ProductType.ToUpper().Contains("COMMRET2S"))
                    {
                        if (result.status == Global.TestResult.enumTestStatus.Pass)
                        {

                            Global.TestResult freeBusyData = SendVendorCommand(sharedScriptArgs, 96);
                            Utils.sleep(100);
                            if (freeBusyData.status != Global.TestResult.enumTestStatus.Pass)
                            {
                                AISGPoller.getSharedInstance().pollDevice(device);
                            }
                        }
                        subunitundertest.Information.MotorJamRetriesAfter = subunitundertest.MotorJamRetries;
                    }


                    Global.TestResult tempResult2 = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                    // A failed tilt read is merged into the result, and the precision check is
                    // skipped for this move.
                    tempResult2 = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Antenna_Get_Tilt);
                    Utils.sleep(100);
                    if (tempResult2.status == Global.TestResult.enumTestStatus.Fail)
                    {
                        result.UpdateResult(tempResult2);
                    }
                    // Get tilt for check
                    else
                    {
                        // Check if tilt is within thresholds
                        if (subunitundertest.Information.CurrentTilt < (subunitundertest.TargetPosition - threshold) ||
                                subunitundertest.Information.CurrentTilt > (subunitundertest.TargetPosition + threshold))
                        {
                            // With a target of 50, a reading of 52 passes and 53 fails; the
                            // message shows both values so the log tells how far the move fell
                            // short or went past.
                            Global.TestResult tmpResult = new Global.TestResult(Global.TestResult.enumTestStatus.Fail,
                            "Tilt precision failed. (Target Tilt: " + subunitundertest.TargetPosition +
                            ", Actual Tilt: " + subunitundertest.Information.CurrentTilt + ")");
                            result.UpdateResult(tmpResult);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the try block becomes an Error that keeps only ex.Message;
                // finally still runs afterwards.
                result.UpdateResult(Error(ex.Message));
            }
            finally
            {
                // On failure: STEP mode marks the end so the walk goes no further, and the
                // temporary counters are cleared. COMMRET2 and COMMRET3 types get vendor command
                // 97 when the device still responds and is connected, and the AISG trace is saved.
                // With FailureLogOnly, the failed move is recorded here. The status is forced to
                // Stop so the block below always runs after a failure.
                if (subunitundertest != null && result.status == Global.TestResult.enumTestStatus.Fail)
                {
                    if (subunitundertest.TestParam.MovingRange.ToUpper() == "STEP")
                    {
                        subunitundertest.MovedToEndPosition = true;
                        dut.MovedToEndPosition = true;
                    }

                    subunitundertest.TemporaryMovementCouters = String.Empty;

                    if ((dut.Information.ProductType.ToUpper().Contains("COMMRET2") ||
                        dut.Information.ProductType.ToUpper().Contains("COMMRET3")) &&
                                    !dut.Information.ProductType.ToUpper().Contains("COMMRET2S"))
                    {
                        if (device != null && !device.NotResponding && !device.Disconnected && dut != null && subunitundertest != null)
                        {
                            SendVendorCommand(sharedScriptArgs, 97);
                            Utils.sleep(100);
                        }

                        SaveAISGTrace();
                    }
                    if (Global.globalSettings.FailureLogOnly) AddedTestRecord(sharedScriptArgs.system, dut, subunitundertest, result);
                    dut.ProcessingStatus = enumProcessingStatus.Stop;
                }

                // Each stopped move is recorded once: here when FailureLogOnly is off, or only as
                // a failure in the block above when it is on, so passing moves are not recorded
                // then. MoveEndTime is set and TestedMovements goes up by one, which flips the
                // even or odd choice for the next target.
                if (subunitundertest != null && dut.ProcessingStatus == enumProcessingStatus.Stop)
                {
                    if (!Global.globalSettings.FailureLogOnly) AddedTestRecord(sharedScriptArgs.system, dut, subunitundertest, result);
                    dut.MoveEndTime = DateTime.Now;
                    subunitundertest.TestedMovements++;
                }
            }
            return result;
        }

        private static Global.TestResult antennaSetTiltStartScript(SolleNix.AISG.Device device, ref Subunit subunitundertest)
        {
            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            // Check whether device is disconnected
            if (device.Disconnected == true)
            {
                // A device already marked Disconnected is sent nothing, and the error is returned
                // at once.
                result.UpdateResult(CSLog.Output.LogTest.Error("Device Disconnected (DM)."));
                return result;
            }

            // Send command
            if (device.Busy == false)
            {
                // Generate new message
                device.SeqNo = (byte)((device.SeqNo + 1) & 0x07); //Increment sequence number
                // SeqNo has just moved on by one modulo 8 for this new frame, so 3 becomes 4 and 7
                // wraps to 0.
                AISGComm.msg_out.frameType = AISGComm.RETCODE.I;	//  Information frame
                AISGComm.aisgMsgOutAddEp(AISGComm.RETCODE.Antenna_Set_Tilt, device.AISGVersion);

                // The payload octets are the subunit number, then the target's low byte, then its
                // high byte. Every "t" is removed from SubunitNr before Convert.ToInt16, so "t2"
                // gives 2. A value that is not numeric after removal throws FormatException, and
                // the byte cast keeps only the low 8 bits, so 300 becomes 44. A target of 300 is
                // sent as 0x2C then 0x01.
                AISGComm.aisgMsgOutAddOctet((byte)Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", "")), 0);
                AISGComm.aisgMsgOutAddOctet((byte)(subunitundertest.TargetPosition & 0xFF), 0);
                AISGComm.aisgMsgOutAddOctet((byte)((subunitundertest.TargetPosition >> 8) & 0xFF), 0);
                // The built message is kept on the subunit, so a later busy poll, or
                // antennaSetTiltCompleteScript, can reload it.
                subunitundertest.Msg_Out = AISGComm.msg_out;
            }
            else
            {
                // While the device is busy, the saved message is reloaded and its frame type
                // changed to RR, so the device is polled instead of getting the command again.
                // This needs an earlier non-busy call to have saved Msg_Out.
                AISGComm.msg_out = subunitundertest.Msg_Out;
                AISGComm.msg_out.frameType = AISGComm.RETCODE.RR;
            }
            AISGComm.msg_out.address = device.Address;
            AISGComm.msg_out.seqNo = device.SeqNo;
            AISGComm.msg_out.ackNo = device.AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(500);

            // Check AISG response
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                // Check only I frame command
                if (AISGComm.msg_in.frameType == AISGComm.RETCODE.I)
                {

                    // The decode result is tested against each outcome through
                    // CheckErrorInDecodeMsgInResult. On OK, AckNo moves on modulo 8, Busy is
                    // cleared and the poll stopwatch restarts, before the payload, laid out as
                    // subunit number, then retcode, then any extra octets, is checked.
                    int decodeResult = AISGComm.decodeMsgIn(device);

                    // Check no errors detected
                    if ((AISGComm.CheckErrorInDecodeMsgInResult(decodeResult, AISGComm.decode_MsgIn_Result.OK)))
                    {
                        device.AckNo = (byte)((device.AckNo + 1) & 0x07);
                        device.Busy = false;
                        device.PollStopWatch.Restart();
                        // Check subunit Nr
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            // The reply must begin with the same subunit number this call sent,
                            // worked out the same way from SubunitNr.
                            if (AISGComm.msg_in.payload[0] == (byte)Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", "")))
                            {
                                // Check DONE retcode
                                if (AISGComm.msg_in.payload[1] == AISGComm.RETCODE.DONE)
                                {
                                    // DONE needs exactly two payload octets, the subunit and the
                                    // retcode. A longer payload adds an error, but the method
                                    // still returns at once.
                                    if (AISGComm.msg_in.payload.Length != 2)
                                        result.UpdateResult(CSLog.Output.LogTest.Error("Invalid Number Octets."));
                                    return result;
                                }
                                // Check FAIL retcode
                                else if (AISGComm.msg_in.payload[1] == AISGComm.RETCODE.FAIL)
                                {
                                    // Check fail retcodes returned
                                    for (int j = 2; j < AISGComm.msg_in.payload.Length; j++)
                                    {
                                        // Each octet after FAIL must be a fail code valid for
                                        // Antenna_Set_Tilt. Each valid code is added as an error
                                        // text from ConvertToString for the device's ProdNr; the
                                        // first invalid one adds Invalid FAIL Retcode and ends the
                                        // scan. A payload of subunit, FAIL, a, b gives two errors
                                        // when both codes are valid, but only one when a is
                                        // invalid, and b is then not read.
                                        if (!AISGComm.RETCODE.FAIL_Retcode.validFailRetCodeWithProcedure(AISGComm.msg_in.payload[j], AISGComm.RETCODE.Antenna_Set_Tilt))
                                        {
                                            result.UpdateResult(CSLog.Output.LogTest.Error("Invalid FAIL Retcode"));
                                            break;
                                        }
                                        result.UpdateResult(CSLog.Output.LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[j], device.ProdNr)));
                                    }
                                    return result;
                                }
                                else
                                {
                                    result.UpdateResult(CSLog.Output.LogTest.Error("Unknown Retcode."));
                                }
                            }
                            else
                            {
                                result.UpdateResult(CSLog.Output.LogTest.Error("Invalid Subunit Nr."));
                            }
                        }
                        else
                        {
                            result.UpdateResult(CSLog.Output.LogTest.Error("Missing Octets."));
                        }
                        return result;
                    }
                    // Check alarm raised
                    else if (AISGComm.CheckErrorInDecodeMsgInResult(decodeResult, AISGComm.decode_MsgIn_Result.AlarmInd))
                    {
                        CSLog.Output.LogTest.Warning("Device Alarm Indication.");
                        device.AckNo = (byte)((device.AckNo + 1) & 0x07);
                        device.Busy = true;
                        return result;
                    }
                    // Check invalid ack number
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeResult, AISGComm.decode_MsgIn_Result.InvalidAckNo))
                    {
                        // When neither OK nor AlarmInd matched, the ACK, SEQ and EP checks are
                        // separate ifs, so one decode result can add more than one of these
                        // errors.
                        result.UpdateResult(CSLog.Output.LogTest.Error("Invalid ACK Number."));
                    }
                    // Check invalid seq number
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeResult, AISGComm.decode_MsgIn_Result.InvalidSeqNo))
                    {
                        CSLog.Output.WriteLine("antennaSetTiltScript Invalid SEQ Number. ");
                        result.UpdateResult(CSLog.Output.LogTest.Error("Invalid SEQ Number."));


                    }
                    // Check invalid EP
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeResult, AISGComm.decode_MsgIn_Result.InvalidEP))
                    {
                        result.UpdateResult(CSLog.Output.LogTest.Error("Invalid EP."));
                    }
                }
                // Check only RR frame command for device still busy / waiting
                else if (AISGComm.msg_in.frameType == AISGComm.RETCODE.RR && ((device.SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                {
                    // An RR reply means still busy only when its ackNo equals SeqNo plus 1 modulo
                    // 8, that is, when it acknowledges the frame just sent; SeqNo 7 expects ackNo
                    // 0. Other RR replies, and frame types not handled here, fall through to the
                    // final return with no error added.
                    device.Busy = true;
                    return result;
                }
                // Check only DM frame command for device in disconnected state
                else if (AISGComm.msg_in.frameType == AISGComm.RETCODE.DM)
                {
                    // Marking the device Disconnected makes the next call to either helper return
                    // at the top without sending anything.
                    device.Disconnected = true;
                    result.UpdateResult(CSLog.Output.LogTest.Error("device in disconnected state"));
                    return result;
                }
            }
            else
            {
                // Check device no response
                if (AISGComm.aisg_no_reply)
                {
                    // No reply and garbled reply are checked on their own; the message names the
                    // Start stage, so the log shows which helper failed.
                    result.UpdateResult(CSLog.Output.LogTest.Error("Device No Reply - Set Tilt Start."));
                }
                // Check device command corrupted
                if (AISGComm.messageGarbled)
                {
                    result.UpdateResult(CSLog.Output.LogTest.Error("Device Message Garbled - Set Tilt Start."));
                }
            }
            return result;
        }

        /// <summary>
        /// Follow-up poll for a set-tilt. It always sends RR rebuilt from the subunit's saved
        /// Msg_Out, so antennaSetTiltStartScript must have run for this subunit first. Reply
        /// handling matches the start helper, except that an invalid fail code is reported with its
        /// hex value.
        /// </summary>
        private static Global.TestResult antennaSetTiltCompleteScript(SolleNix.AISG.Device device, ref Subunit subunitundertest)
        {
            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            // Check whether device is disconnected
            if (device.Disconnected == true)
            {
                result.UpdateResult(CSLog.Output.LogTest.Error("Device Disconnected (DM)."));
                return result;
            }

            // Set to busy and send command
            device.Busy = true;
            AISGComm.msg_out = subunitundertest.Msg_Out;
            AISGComm.msg_out.frameType = AISGComm.RETCODE.RR;

            AISGComm.msg_out.address = device.Address;
            AISGComm.msg_out.seqNo = device.SeqNo;
            AISGComm.msg_out.ackNo = device.AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(500);

            // Check AISG response
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                // Check only I frame command
                if (AISGComm.msg_in.frameType == AISGComm.RETCODE.I)
                {
                    int decodeResult = AISGComm.decodeMsgIn(device);

                    // Check no errors detected
                    if ((AISGComm.CheckErrorInDecodeMsgInResult(decodeResult, AISGComm.decode_MsgIn_Result.OK)))
                    {
                        device.AckNo = (byte)((device.AckNo + 1) & 0x07);
                        device.Busy = false;
                        device.PollStopWatch.Restart();
                        // Check subunit Nr
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == (byte)Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", "")))
                            {
                                // Check DONE retcode
                                if (AISGComm.msg_in.payload[1] == AISGComm.RETCODE.DONE)
                                {
                                    if (AISGComm.msg_in.payload.Length != 2)
                                        result.UpdateResult(CSLog.Output.LogTest.Error("Invalid Number Octets."));
                                    return result;
                                }
                                // Check FAIL retcode
                                else if (AISGComm.msg_in.payload[1] == AISGComm.RETCODE.FAIL)
                                {
                                    // Check fail retcodes returned
                                    for (int j = 2; j < AISGComm.msg_in.payload.Length; j++)
                                    {
                                        if (!AISGComm.RETCODE.FAIL_Retcode.validFailRetCodeWithProcedure(AISGComm.msg_in.payload[j],
                                            AISGComm.RETCODE.Antenna_Set_Tilt))
                                        {
                                            // The message includes the rejected octet through
                                            // Utils.GetHexString, so the log shows which code
                                            // failed the check against Antenna_Set_Tilt.
                                            result.UpdateResult(CSLog.Output.LogTest.Error("Invalid FAIL Retcode: 0x" +
                                                Utils.GetHexString(AISGComm.msg_in.payload[j])));
                                            break;
                                        }
                                        result.UpdateResult(CSLog.Output.LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[j], device.ProdNr)));
                                    }
                                    return result;
                                }
                                else
                                {
                                    result.UpdateResult(CSLog.Output.LogTest.Error("Unknown Retcode."));
                                }
                            }
                            else
                            {
                                result.UpdateResult(CSLog.Output.LogTest.Error("Invalid Subunit Nr."));
                            }
                        }
                        else
                        {
                            result.UpdateResult(CSLog.Output.LogTest.Error("Missing Octets."));
                        }
                        return result;
                    }
                    // Check alarm raised
                    else if (AISGComm.CheckErrorInDecodeMsgInResult(decodeResult, AISGComm.decode_MsgIn_Result.AlarmInd))
                    {
                        CSLog.Output.LogTest.Warning("Device Alarm Indication.");
                        device.AckNo = (byte)((device.AckNo + 1) & 0x07);
                        device.Busy = true;
                        return result;
                    }
                    // Check invalid ack number
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeResult, AISGComm.decode_MsgIn_Result.InvalidAckNo))
                    {
                        result.UpdateResult(CSLog.Output.LogTest.Error("Invalid ACK Number."));
                    }
                    // Check invalid seq number
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeResult, AISGComm.decode_MsgIn_Result.InvalidSeqNo))
                    {
                        CSLog.Output.WriteLine("antennaSetTiltScript Invalid SEQ Number. ");
                        result.UpdateResult(CSLog.Output.LogTest.Error("Invalid SEQ Number."));


                    }
                    // Check invalid EP
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeResult, AISGComm.decode_MsgIn_Result.InvalidEP))
                    {
                        result.UpdateResult(CSLog.Output.LogTest.Error("Invalid EP."));
                    }
                }
                // Check only RR frame command for device still busy / waiting
                else if (AISGComm.msg_in.frameType == AISGComm.RETCODE.RR && ((device.SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                {
                    device.Busy = true;
                    return result;
                }
                // Check only DM frame command for device in disconnected state
                else if (AISGComm.msg_in.frameType == AISGComm.RETCODE.DM)
                {
                    device.Disconnected = true;
                    result.UpdateResult(CSLog.Output.LogTest.Error("device in disconnected state"));
                    return result;

                }
            }
            else
            {
                // Check device no response
                if (AISGComm.aisg_no_reply)
                {
                    // The message names the Complete stage, so it can be told apart in the log
                    // from the same failure in the start helper.
                    result.UpdateResult(CSLog.Output.LogTest.Error("Device No Reply - Set Tilt Complete."));
                }
                // Check device command corrupted
                if (AISGComm.messageGarbled)
                {
                    result.UpdateResult(CSLog.Output.LogTest.Error("Device Message Garbled - Set Tilt Complete."));
                }
            }
            return result;

        }

        /// <summary>
        /// Sends Set_Tilt and then Get_Tilt through SendAISGCommand with no polling or wait between
        /// them. Get_Tilt is sent even when Set_Tilt failed, and both outcomes are merged into one
        /// result.
        /// </summary>
        public static Global.TestResult antennaSetTiltNormal(List<object> args)
        {
            SharedScript.ShareScriptArgs sharedScriptArgs = (SharedScript.ShareScriptArgs)args[0];
            Global.TestResult result = SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Antenna_Set_Tilt);
            result.UpdateResult(SendAISGCommand(sharedScriptArgs, AISGComm.RETCODE.Antenna_Get_Tilt));

            return result;
        }
        #endregion
    }
}
