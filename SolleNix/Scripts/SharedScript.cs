/*
 * Drives test steps against AISG devices on a serial bus and reports each outcome as a TestResult.
 * Most steps first call testPrerequisites, which finds the device in DeviceTable that matches the
 * DUT's ID and COM port, polls it and reconnects it if needed. The step then builds a frame in the
 * shared AISGComm.msg_out, sends it and reads the reply from AISGComm.msg_in. A busy device is
 * polled again with RR frames until it answers or a time limit passes. Sequence and acknowledge
 * numbers live on the Device and wrap modulo 8, so every sender here must keep them in step with
 * the device.
 */
using SolleNix.AISG;
using System;
using System.Collections.Generic;
using System.IO;

namespace SolleNix.Scripts
{
    //AISG 2.0 Release 19 and 3GPP 2006-09 specific
    internal class SharedScript
    {
        /// <summary>
        /// Time limit, in milliseconds, for one download step (start, store data or end) to keep
        /// polling a device that reports itself busy.
        /// </summary>
        private const long EP_TIMEOUT_MSEC = 1500;

        /// <summary>
        /// On success the ref device points at the matching table entry. On any failure it is left
        /// null and the returned result carries the logged error.
        /// </summary>
        public static TestResult testPrerequisites(ref Device device, DUT dut)
		{
            // Cleared first so a caller never keeps a device from an earlier call when the lookup
            // fails.
            device = null;
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);

            // An empty table fails at once, before the DUT's ID or port is read.
            if (DeviceTable.Devices.Count == 0)
            {
                testResult.UpdateResult(CSLog.Output.LogTest.Error("No device found!"));

                return testResult;
            }

            foreach (Device selectedDevice in DeviceTable.Devices)
            {
                // Both the unique ID and the COM port must match. The port is compared
                // case-insensitively, so "com3" matches "COM3".
                if (selectedDevice.UniqueID == dut.Information.DeviceID && selectedDevice.COMPort.ToUpper().Equals(dut.Information.COMPort.ToUpper()))
                {
                    // Only these six device types are accepted. A match of any other type leaves
                    // device null and ends in the "not found" error.
                    if (selectedDevice.DeviceType == enumDeviceType.enumMRETDevice)
                    {
                        device = (MRETDevice)selectedDevice;
                    }
                    else if(selectedDevice.DeviceType == enumDeviceType.enumTMADevice)
                    {
                        device = (TMADevice)selectedDevice;
                    }
                    else if (selectedDevice.DeviceType == enumDeviceType.enumSRETDevice)
                    {
                        device = (SRETDevice)selectedDevice;
                    }
                    else if (selectedDevice.DeviceType == enumDeviceType.enumGLSDevice)
                    {
                        device = (GLSDevice)selectedDevice;
                    }
                    else if (selectedDevice.DeviceType == enumDeviceType.enumRAEDevice)
                    {
                        device = (RAEDevice)selectedDevice;
                    }
                    else if (selectedDevice.DeviceType == enumDeviceType.enumASDDevice)
                    {
                        device = (ASDDevice)selectedDevice;
                    }
                    // Stops at the first ID and port match, so later duplicates are never
                    // considered.
                    break;
                }
            }

            if (device == null)
            {
                testResult.UpdateResult(CSLog.Output.LogTest.Error(dut.Information.DeviceID + " not found!"));

                return testResult;
            }
            
            // Polls once to refresh the device's NotResponding, Busy and Disconnected flags before
            // they are tested below.
            AISGPoller.getSharedInstance().pollDevice(device);
            // A silent or busy device is given 100 ms and then reconnected under Release 19. Any
            // non-zero return from connectToBus fails the prerequisite.
            if (device.NotResponding || device.Busy)
            {
                Utils.sleep(100);
                if (device.connectToBus(enum3GPPRelease.Release_19) != 0)
                {
                    testResult.UpdateResult(CSLog.Output.LogTest.Error("Connect To BUS: Device Not Responding."));
                    return testResult;
                }
            }
            else if (device.Disconnected)
            {
                CSLog.Output.LogTest.Warning("Device Disconnected (DM)");
                device.SNRM();
            }
            // AISG 1.1 devices also get the enable-device procedure before the test step runs.
            if (device.AISGVersion == enumAISGVersion.enumAISG11)
            {
                device.invokeProcedure(device.InvokeEnableDevice, 1000, null);
            }


            return testResult;
        }
       

        /// <summary>
        /// Same device lookup as testPrerequisites, but with no polling, reconnect or enable.
        /// Unlike testPrerequisites, the ref device is left untouched when the table is empty.
        /// </summary>
        public static TestResult testPrerequisitesNoPolling(ref Device device, DUT dut)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);

            if (DeviceTable.Devices.Count == 0)
            {
                testResult.UpdateResult(CSLog.Output.LogTest.Error("No device found!"));

                return testResult;
            }

            device = null;
            foreach (Device selectedDevice in DeviceTable.Devices)
            {
                if (selectedDevice.UniqueID == dut.Information.DeviceID && selectedDevice.COMPort.ToUpper().Equals(dut.Information.COMPort.ToUpper()))
                {
                    if (selectedDevice.DeviceType == enumDeviceType.enumMRETDevice)
                    {
                        device = (MRETDevice)selectedDevice;
                    }
                    else if (selectedDevice.DeviceType == enumDeviceType.enumTMADevice)
                    {
                        device = (TMADevice)selectedDevice;
                    }
                    else if (selectedDevice.DeviceType == enumDeviceType.enumSRETDevice)
                    {
                        device = (SRETDevice)selectedDevice;
                    }
                    else if (selectedDevice.DeviceType == enumDeviceType.enumGLSDevice)
                    {
                        device = (GLSDevice)selectedDevice;
                    }
                    else if (selectedDevice.DeviceType == enumDeviceType.enumRAEDevice)
                    {
                        device = (RAEDevice)selectedDevice;
                    }
                    else if (selectedDevice.DeviceType == enumDeviceType.enumASDDevice)
                    {
                        device = (ASDDevice)selectedDevice;
                    }
                    break;
                }
            }

            if (device == null)
            {
                testResult.UpdateResult(CSLog.Output.LogTest.Error(dut.Information.DeviceID + "  not found!"));

                return testResult;
            }

            return testResult;
        }


        /// <summary>
        /// Returns the first subunit whose number matches, ignoring case, or null when none does.
        /// Callers in this class pass that null straight to code that reads its fields.
        /// </summary>
        public static Subunit GetSubunitByNr(DUT dut, string SubunitNr)
        {
            foreach (Subunit selectedSubunit in dut.Subunits)
            {
                if (selectedSubunit.Information.SubunitNr.ToUpper().Equals(SubunitNr.ToUpper()))
                {
                    return selectedSubunit;
                }
            }
            return null;
        }

        /// <summary>
        /// Shared by the download retry loop, which restarts it, and by SendAISGCommand, which
        /// replaces it with a new instance on every call.
        /// </summary>
        static PollStopwatchTimer stopwatch = new PollStopwatchTimer();


        /// <summary>
        /// Expects args[0] to be an AISG20DownloadArgs. The result is also stored in its Result
        /// property.
        /// </summary>
        public static TestResult aisg20Download(List<object> args)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);
            Device device = null;

            // Stops the shared poller for the whole download. The finally block restarts it even
            // when the cast, the lookup or File.ReadAllBytes throws.
            AISGPoller.getSharedInstance().stop();
            try
            {
                AISG20DownloadArgs selectedargs = (AISG20DownloadArgs)args[0];
                string unique = selectedargs.dut.Information.DeviceID;

                testResult.UpdateResult(testPrerequisites(ref device, selectedargs.dut));
                if (testResult.status == TestResult.enumTestStatus.Pass)
                {
                    int index = 0;
                    // The start step must pass before the file is read. Only a passing start leads
                    // to data transfer.
                    aisg20DownloadStartScript(testResult, device);

                    if (testResult.status == TestResult.enumTestStatus.Pass)
                    {
                        string[] filenameParts = selectedargs.filename.Split('\\');
                        byte[] fileData = File.ReadAllBytes(selectedargs.filename);

                        int transferred = 0;
                        int blockCounter = 0;
                        // Sends the file in blocks of up to 512 bytes, each cut into segments of
                        // up to 64. For example, a 1000-byte file gives one block of 8 × 64 bytes,
                        // then a block of 488 bytes sent as 7 × 64 + 40.
                        while (fileData.Length > transferred)
                        {
                            CSLog.Output.WriteLine(string.Format("{0} of {1} bytes transferred {2:f2}%", transferred, fileData.Length, transferred / (double)fileData.Length * 100));

                            int left = Math.Min(fileData.Length - transferred, 512);
                            int blockSegments = 0;
                            int leftInBlock = 0;
                            while (left > leftInBlock)
                            {
                                int segmentSize = Math.Min(left - leftInBlock, 64);
                                byte[] payload = new byte[segmentSize];

                                // index tracks the read position in the file. It only advances
                                // after a segment passes, so it always equals transferred.
                                Array.Copy(fileData, index, payload, 0, segmentSize);
                                Utils.sleep(30);

                                    // A failed segment leaves the inner loop here. The status
                                    // check after the block then leaves the outer loop, so no
                                    // further data is sent.
                                    aisg20DataBlockSegmentScript(testResult, device, payload);
                                    if (testResult.status != TestResult.enumTestStatus.Pass)
                                    {
                                        break;
                                    }
                            
                                index += segmentSize;
                                leftInBlock += segmentSize;
                                transferred += segmentSize;
                                blockSegments++;
                            }

                            blockCounter++;
                            if (testResult.status != TestResult.enumTestStatus.Pass)
                            {
                                break;
                            }
                        }
                        // The end step is only sent when every segment passed.
                        if (testResult.status == TestResult.enumTestStatus.Pass)
                        {
                            aisg20DownloadEndScript(testResult, device);
                        }
                        if (testResult.status == TestResult.enumTestStatus.Pass)
                        {
                            //wait for the target to restart
                            Utils.sleep(5000);
                            // The device is reconnected under Release 19 after the 5-second wait.
                            // The download result does not depend on this call.
                            device.connectToBus(enum3GPPRelease.Release_19);
                        }
                    }
                }

                CSLog.Output.WriteLine(testResult.ConvertStatusToString());

                selectedargs.Result = testResult;
            }
            finally
            {
                AISGPoller.getSharedInstance().run();
            }

            return testResult;
        }

        /// <summary>
        /// Sends the start-download EP with no payload, retrying while the device reports busy.
        /// </summary>
        private static void aisg20DownloadStartScript(TestResult testResult, Device device)
        {
            const byte START_DL_EP = 0x40;
            const string scriptDescription = "download start";
            aisg20GenericScriptWithRetries(testResult, device, null, START_DL_EP, scriptDescription);
        }

        /// <summary>
        /// Sends one file segment as the payload of the store-data EP.
        /// </summary>
        private static void aisg20DataBlockSegmentScript(TestResult testResult, Device device, byte[] payload)
        {
            const byte STORE_DATA_EP = 0x41;
            const string scriptDescription = "store data";
            aisg20GenericScriptWithRetries(testResult, device, payload, STORE_DATA_EP, scriptDescription);
        }

        /// <summary>
        /// Repeats aisg20GenericScript while the device stays busy and the result has not failed.
        /// Every attempt's result is added to testResult. The first attempt sends the I-frame and
        /// later ones send RR polls. The loop ends when the device stops being busy, an attempt
        /// fails, or the stopwatch passes EP_TIMEOUT_MSEC.
        /// </summary>
        private static void aisg20GenericScriptWithRetries(TestResult testResult, Device device, byte [] payload, byte aisg20command, string scriptDescription)
        {
            // Clears the text gathered by earlier steps, so the result only holds this step's
            // messages.
            testResult.results = "";
            long remainingTime = 0;
            stopwatch.Restart();

            long timewaited = 0;
            do
            {
                long before = 0;
                testResult.AddResult(aisg20GenericScript(device, payload, aisg20command, scriptDescription));
                if(testResult.status == TestResult.enumTestStatus.Fail || device.Busy == false)
                {
                    break;
                }
                timewaited += before;
                remainingTime = Math.Max(0, stopwatch.ElapsedMilliseconds - timewaited);
            }
            while (remainingTime < EP_TIMEOUT_MSEC);
            if(remainingTime > EP_TIMEOUT_MSEC)
            {
                testResult.UpdateResult(CSLog.Output.LogTest.Error("procedure response timeout"));
            }
        }

        /// <summary>
        /// Sends one frame for a download step and checks the reply. A fresh I-frame is sent when
        /// the device is idle; an RR poll is sent when it is busy. Any reply not handled by an
        /// early return ends in the "&lt;description&gt; failed!" error.
        /// </summary>
        private static TestResult aisg20GenericScript(Device device, byte [] payload, byte aisg20command, string scriptDescription)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);

            // A device known to be in DM state is not sent anything.
            if (device.Disconnected)
            {
                testResult.UpdateResult(CSLog.Output.LogTest.Error("device is disconnected (DM)"));
                return testResult;
            }
            if (device.Busy == false)
            {
                // A new I-frame takes the next send sequence number modulo 8. For example, after
                // SNRM sets SeqNo to 7, the first frame goes out with 0.
                device.SeqNo = (byte)((device.SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0;
                AISGComm.aisgMsgOutAddEp(aisg20command, device.AISGVersion);

                if (payload != null)
                {
                    for (int i = 0; i < payload.Length; i++)
                    {
                        AISGComm.aisgMsgOutAddOctet(payload[i]);
                    }
                }
            }
            else
            {
                // Busy device: only the frame type changes to RR. The message body built on an
                // earlier attempt is not rebuilt.
                AISGComm.msg_out.frameType = 1;
            }

            AISGComm.msg_out.address = device.Address;
            AISGComm.msg_out.seqNo = device.SeqNo;
            AISGComm.msg_out.ackNo = device.AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // Sends to the device's port and waits up to 300 ms. The reply and its status flags
            // are left in AISGComm's shared fields.
            AISGComm.SendMsgWithTimeOut(device.COMPort, 300);

            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    // decodeMsgIn returns bit flags. This method tests 0x20 and 0x10 as reply
                    // kinds, and 0x1, 0x2 and 0x8 as ack, sequence and EP errors.
                    int result = AISGComm.decodeMsgIn(device);

                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, 0x20)) //CO, with data
                    {
                        // An accepted data reply advances the receive count modulo 8, clears Busy
                        // and restarts the device's poll timer.
                        device.AckNo = (byte)((device.AckNo + 1) & 7);
                        device.Busy = false;
                        device.PollStopWatch.Restart();

                        if (AISGComm.msg_in.payload.Length > 0)
                        {
                            // Return code 0x00 must be the only octet. FAIL (0x0b) may carry one
                            // more octet, and a third or later octet is flagged.
                            if (AISGComm.msg_in.payload[0] == 0x00) //RETCODE ok
                            {
                                if (AISGComm.msg_in.payload.Length > 1) //extra octets?
                                {
                                    testResult.UpdateResult(CSLog.Output.LogTest.Error("extra octets in response payload"));
                                }
                            }
                            else if (AISGComm.msg_in.payload[0] == 0x0b) //FAIL
                            {
                                testResult.UpdateResult(CSLog.Output.LogTest.Error("FAIL retcode"));

                                if (AISGComm.msg_in.payload.Length > 2) //extra octets?
                                {
                                    testResult.UpdateResult(CSLog.Output.LogTest.Error("extra octets in response payload"));
                                }
                            }
                            else
                            {
                                testResult.UpdateResult(CSLog.Output.LogTest.Error("invalid retcode"));
                            }
                            return testResult;
                        }
                        // A CO reply with an empty payload is an error.
                        testResult.UpdateResult(CSLog.Output.LogTest.Error("missing octets in response payload"));
                        return testResult;
                    }
                    else if (AISGComm.CheckErrorInDecodeMsgInResult(result, 0x10)) //REAI
                    {
                        CSLog.Output.LogTest.Warning("device alarm indication");

                        // An alarm indication is acknowledged and marks the device busy. The
                        // result stays passing, so the retry loop polls again.
                        device.AckNo = (byte)((device.AckNo + 1) & 7);
                        device.Busy = true;
                        return testResult;
                    }
                    else
                    {
                        // Ack, sequence and EP errors are all logged, then control falls through
                        // to the generic failure below.
                        if (AISGComm.CheckErrorInDecodeMsgInResult(result, 0x1))
                        {
                            testResult.UpdateResult(CSLog.Output.LogTest.Error("invalid ack number in response"));
                        }
                        if (AISGComm.CheckErrorInDecodeMsgInResult(result, 0x2))
                        {
                            testResult.UpdateResult(CSLog.Output.LogTest.Error("invalid seq number in response"));
                        }
                        if (AISGComm.CheckErrorInDecodeMsgInResult(result, 0x8))
                        {
                            testResult.UpdateResult(CSLog.Output.LogTest.Error("invalid ep in response"));
                        }
                    }
                }
                else
                {
                    // An RR counts as "still working" only when its ack number equals this frame's
                    // sequence number plus one modulo 8. For example, SeqNo 7 needs ackNo 0.
                    if (AISGComm.msg_in.frameType == 0x01 && ((device.SeqNo + 1) & 7) == AISGComm.msg_in.ackNo) //RR, waiting for process data to finish
                    {
                        CSLog.Output.LogTest.Info("device RR response");
                        device.Busy = true;
                        return testResult;
                    }
                    else if (AISGComm.msg_in.frameType == 0x0f) //DM
                    {
                        // A DM reply marks the device disconnected, so later calls stop at the
                        // check at the top.
                        device.Disconnected = true;
                        testResult.UpdateResult(CSLog.Output.LogTest.Error("device in disconnected state"));
                        return testResult;
                    }
                }
            }

            //failed
            string info = String.Format("{0} failed!", scriptDescription);
            testResult.UpdateResult(CSLog.Output.LogTest.Error(info));

            return testResult;
        }

        /// <summary>
        /// Sends the end-download EP with no payload, with the same busy retries as the start step.
        /// </summary>
        private static void aisg20DownloadEndScript(TestResult testResult, Device device)
        {
            const byte END_DL_EP= 0x42;
            const string scriptDescription = "download end";
            aisg20GenericScriptWithRetries(testResult, device, null, END_DL_EP, scriptDescription);
        }

        /// <summary>
        /// Carries the DUT and file path into aisg20Download. Result is overwritten with the
        /// download's result when it finishes.
        /// </summary>
        public class AISG20DownloadArgs
        {
            public DUT dut { get; set; }
            public TestResult Result { get; set; }

            public string filename { get; set; }

            public AISG20DownloadArgs(DUT _dut, string _filename, ref TestResult _Result)
            {
                dut = _dut;
                Result = _Result;

                filename = _filename;
            }
        }

        //AISG 1.1 specific
        public static TestResult SendAISGCommand(ShareScriptArgs scriptArgs, byte ep)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);
            Device device = null;
            DUT dut = scriptArgs.dut;
            Subunit subunitundertest = null;
            long duration = 0;
            // Slow actions get 10 minutes and every other EP gets 2 seconds.
            long timeout = ActionCompleteTimeOut(ep);

            testResult.AddResult(Scripts.SharedScript.testPrerequisites(ref device, scriptArgs.dut));
            // Looked up even when the prerequisites fail. This may be null if no subunit has the
            // given number.
            subunitundertest = GetSubunitByNr(dut, scriptArgs.SubunitNr);
            if (testResult.status == TestResult.enumTestStatus.Pass)
            {
                try
                {
                    stopwatch = new PollStopwatchTimer();
                    stopwatch.Start();
                    duration = 0;
                    // rx is passed by ref and appended to on every attempt, so it builds up the
                    // hex dump of each reply payload in this loop.
                    string rx = string.Empty;
                    do
                    {
                        // Each attempt replaces testResult, so only the last attempt's messages
                        // remain, unlike the download path, which adds them up.
                        testResult = SendAISGCommandScript(device, dut, subunitundertest, ep, ref rx);
                        if(testResult.status == TestResult.enumTestStatus.Fail || device.Busy == false)
                        {
                            break;
                        }
                        Utils.sleep(250);
                        duration = stopwatch.ElapsedMilliseconds;
                    }
                    while (duration < timeout);
                    // A loop that ends by running out of time replaces the whole result with a
                    // timeout error.
                    if(duration > timeout)
                    {
                        testResult = CSLog.Output.LogTest.Error("Response Timeout");
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from building, sending or parsing is logged into the result
                    // instead of being thrown to the caller.
                    testResult.UpdateResult(CSLog.Output.LogTest.Error(ex.Message));
                }
            }

            scriptArgs.Result = testResult;

            return testResult;
        }

        /// <summary>
        /// Sends one AISG command as an I-frame when the device is idle, or as an RR poll when it
        /// is busy, and reads the reply. ParameterPosition is the index of the return code in the
        /// reply payload. It is 1 when an MRET or TMA command puts the subunit number first, and 0
        /// otherwise. With Multi set, each subunit keeps its own outgoing message, so polls for one
        /// subunit resend what was built for it.
        /// </summary>
        public static TestResult SendAISGCommandScript(Device device, DUT dut, Subunit subunitundertest, byte Command, ref string rx, bool Multi = false)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);

            if (device.Disconnected)
            {
                testResult.UpdateResult(CSLog.Output.LogTest.Error("Device Disconnected (DM)."));
                return testResult;
            }

            int ParameterPosition = 0;
            if (device.Busy == false)
            {
                device.SeqNo = (byte)((device.SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0;  //I-frame
                AISGComm.aisgMsgOutAddEp(Command, device.AISGVersion);

                if (CommandNeedSubunitNr(Command))
                {
                    if (device.DeviceType == enumDeviceType.enumMRETDevice || device.DeviceType == enumDeviceType.enumTMADevice)
                    {
                        ParameterPosition = ParameterPosition + 1;
                        // The subunit number is sent as one octet after any "t" is removed. For
                        // example, "t2" becomes 2. A non-numeric remainder makes Convert.ToInt16
                        // throw.
                        AISGComm.aisgMsgOutAddOctet((byte)Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", "")));
                    }
                }

                // Set and get device-data EPs also carry the subunit's target field number, after
                // the subunit octet when one is present.
                if (IsSetAndGetDeviceDataCommand(Command))
                {
                    AISGComm.aisgMsgOutAddOctet((byte)subunitundertest.TargetFieldNo);
                }

                // Extra delivery parameters from the DUT are appended last, in order.
                if (dut.DeliveryParam != null)
                {
                    for (int i = 0; i < dut.DeliveryParam.Length; i++)
                    {
                        AISGComm.aisgMsgOutAddOctet(dut.DeliveryParam[i]);
                    }
                }
                if (Multi) subunitundertest.Msg_Out = AISGComm.msg_out;
            }
            else
            {
                // When polling, the sent frame is not rebuilt, but the reply still has the same
                // layout. ParameterPosition must therefore be set the same way as for the first
                // send.
                if (CommandNeedSubunitNr(Command) && (device.DeviceType == enumDeviceType.enumMRETDevice || device.DeviceType == enumDeviceType.enumTMADevice))
                {
                    // The reply to the polled command starts with the subunit number, as when it
                    // was sent.
                    ParameterPosition = ParameterPosition + 1;
                }
                // With Multi, the message stored for this subunit when the command was first sent
                // is restored before the RR poll.
                if (Multi) AISGComm.msg_out = subunitundertest.Msg_Out;

                AISGComm.msg_out.frameType = 0x01;  //RR
            }

            AISGComm.msg_out.address = device.Address;
            AISGComm.msg_out.seqNo = device.SeqNo;
            AISGComm.msg_out.ackNo = device.AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(device.COMPort, 500);

            // Delivery parameters are used for one send only. They are cleared even when this call
            // was a poll.
            dut.DeliveryParam = null;

            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {

                // Every received payload, of any frame type, is appended to rx as upper-case hex
                // octets, each followed by a space.
                for (int i = 0; i < AISGComm.msg_in.payload.Length; i++)
                {
                    string hexstr = Utils.GetHexString(AISGComm.msg_in.payload[i]);
                    rx = rx + hexstr.ToUpper() + " ";
                }

                if (AISGComm.msg_in.frameType == 0)
                {
                    int result = AISGComm.decodeMsgIn(device);

                    // In this path the alarm indication is checked before the data reply, the
                    // reverse of the download path's order.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, 0x10)) //REAI
                    {
                        CSLog.Output.LogTest.Warning("device alarm indication");

                        device.AckNo = (byte)((device.AckNo + 1) & 7);
                        device.Busy = true;
                        return testResult;
                    }
                    else if (AISGComm.CheckErrorInDecodeMsgInResult(result, 0x20)) //CO, with data
                    {
                        device.AckNo = (byte)((device.AckNo + 1) & 7);
                        device.Busy = false;
                        device.PollStopWatch.Restart();
                        // An empty CO payload is rejected before any index is read.
                        if (AISGComm.msg_in.payload.Length < 1)
                        {
                            testResult.UpdateResult(CSLog.Output.LogTest.Error("Invalid Payload Number of commands"));
                            return testResult;
                        }
                        if (CommandNeedSubunitNr(Command))
                        {
                            // For subunit commands the first octet must equal the subunit number
                            // that was sent. This check applies to every device type, even though
                            // only MRET and TMA frames carry that octet.
                            if (AISGComm.msg_in.payload[0] != (byte)Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", "")))
                            {
                                testResult.UpdateResult(CSLog.Output.LogTest.Error("Invalid SubunitNr in response."));
                                return testResult;
                            }
                        }
                        // Return code 0x00 means success, and the rest of the payload is parsed
                        // per EP.
                        if (AISGComm.msg_in.payload[ParameterPosition] == 0x00)
                        {
                            try
                            {
                                switch (Command)
                                {
                                    // The reply holds four length-prefixed strings from index 1:
                                    // product, serial, hardware version and firmware version. For
                                    // example, payload 00 03 'A' 'B' 'C' 02 … gives product "ABC",
                                    // and the next length is read at 1 + 3 + 1 = 5.
                                    case 0x05:
                                        testResult.results = "";
                                        int StartPosition = 1;

                                        string product = Utils.bytesToString(AISGComm.msg_in.payload, StartPosition + 1, (int)AISGComm.msg_in.payload[StartPosition]);
                                        device.ProdNr = product;
                                        dut.Information.ProductType = product;
                                        testResult.results = "Product Type: " + dut.Information.ProductType + "; \r\n";

                                        // Each step skips the current length octet and its string
                                        // to reach the next length octet.
                                        StartPosition = StartPosition + AISGComm.msg_in.payload[StartPosition] + 1;
                                        string serialnumber = Utils.bytesToString(AISGComm.msg_in.payload, StartPosition + 1, (int)AISGComm.msg_in.payload[StartPosition]);
                                        device.SerialNr = serialnumber;
                                        dut.Information.SerialNumber = serialnumber;
                                        testResult.results = testResult.results + "Serial Number: " + dut.Information.SerialNumber + "; \r\n";

                                        StartPosition = StartPosition + AISGComm.msg_in.payload[StartPosition] + 1;
                                        string  hardwareversion = Utils.bytesToString(AISGComm.msg_in.payload, StartPosition + 1, (int)AISGComm.msg_in.payload[StartPosition]);
                                        device.HwVer = hardwareversion;
                                        dut.Information.HW = hardwareversion;
                                        testResult.results = testResult.results + "Hardware Version: " + dut.Information.HW + "; \r\n";

                                        StartPosition = StartPosition + AISGComm.msg_in.payload[StartPosition] + 1;
                                        string firmwareversion = Utils.bytesToString(AISGComm.msg_in.payload, StartPosition + 1, (int)AISGComm.msg_in.payload[StartPosition]);
                                        dut.Information.SW = firmwareversion;
                                        device.SwVer = firmwareversion;
                                        testResult.results = testResult.results + "Firmware Version: " + dut.Information.SW + "; \r\n";
                                        break;

                                    case 0x10:
                                        string data_hex = string.Empty;
                                        string data_ascii = string.Empty;
                                        // The increment moves ParameterPosition past the return
                                        // code. Any octets after it are user data, shown as hex
                                        // and as text.
                                        if (AISGComm.msg_in.payload.Length > (ParameterPosition += 1)) //contained user data
                                        {
                                            for (int i = ParameterPosition; i < AISGComm.msg_in.payload.Length; i++)
                                            {
                                                string hexstr2 = Utils.GetHexString(AISGComm.msg_in.payload[i]);
                                                data_hex = data_hex + hexstr2.ToUpper() + " ";
                                            }
                                            data_ascii = Utils.bytesToStringWithoutNull(AISGComm.msg_in.payload, ParameterPosition, (AISGComm.msg_in.payload.Length - ParameterPosition + 1));
                                        }
                                        testResult.results = "Read User Data (HEX): " + data_hex + " \r\nRead User Data (ASCII): " + data_ascii + " \r\n";
                                        break;

                                    // Other EPs report just "Pass" as their result text.
                                    default:
                                        testResult.results = "Pass\r\n";
                                        break;
                                }

                            }
                            catch (Exception exSR)
                            {
                                // A parse error, such as a payload shorter than its length octets
                                // claim, fails the result instead of escaping.
                                testResult.UpdateResult(new TestResult(TestResult.enumTestStatus.Fail, "Error: " + exSR.Message));
                            }
                        }
                        else
                        {
                            // A FAIL return code (0x0b) is followed by detail codes. Each one is
                            // decoded through RETCODE with the device's product number and logged
                            // as a separate error.
                            if (AISGComm.msg_in.payload[ParameterPosition] == 0x0b)
                            {
                                for (int i = ParameterPosition + 1; i < AISGComm.msg_in.payload.Length; i++)
                                {
                                    testResult.UpdateResult(CSLog.Output.LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr)));
                                }
                                return testResult;

                            }
                            else if (ParameterPosition > 0)
                            {
                                // When FAIL sits one octet earlier than expected, the codes from
                                // ParameterPosition onward are decoded instead.
                                if (AISGComm.msg_in.payload[ParameterPosition - 1] == 0x0b)
                                {
                                    for (int i = ParameterPosition ; i < AISGComm.msg_in.payload.Length; i++)
                                    {
                                        testResult.UpdateResult(CSLog.Output.LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr)));
                                    }
                                    return testResult;

                                }
                            }
                            // Any other non-zero octet at the return-code position is itself
                            // decoded and logged as the error.
                            testResult.UpdateResult(CSLog.Output.LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[ParameterPosition], device.ProdNr)));
                        }


                    }

                    // Reached after a CO reply as well as after an unrecognised reply kind. Any
                    // ack, sequence or EP error flag is added to the result.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, 0x1))
                    {
                        testResult.UpdateResult(CSLog.Output.LogTest.Error("Invalid ACK Number."));
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, 0x2))
                    {
                        testResult.UpdateResult(CSLog.Output.LogTest.Error("Invalid SEQ Number."));
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, 0x8))
                    {
                        testResult.UpdateResult(CSLog.Output.LogTest.Error("Invalid EP."));
                    }
                    return testResult;
                }
                else
                {
                    // An RR whose ack number is this frame's sequence number plus one, modulo 8,
                    // means the command was accepted but is still running. The caller then keeps
                    // polling.
                    if (AISGComm.msg_in.frameType == 0x01 && ((device.SeqNo + 1) & 7) == AISGComm.msg_in.ackNo) //RR
                    {
                        device.Busy = true;
                        return testResult;
                    }
                    else if (AISGComm.msg_in.frameType == 0x0f) //DM
                    {
                        // DM marks the device disconnected, so later commands stop at the check at
                        // the top.
                        device.Disconnected = true;
                        testResult.UpdateResult(CSLog.Output.LogTest.Error("Device disconnected."));
                        return testResult;
                    }
                }
            }
            else
            {
                // No reply and a garbled reply are checked separately, so both errors can be
                // logged for one send.
                if (AISGComm.aisg_no_reply == true)
                {
                    testResult.UpdateResult(CSLog.Output.LogTest.Error("Device No Reply."));
                   
                }

                if (AISGComm.messageGarbled == true)
                {
                    testResult.UpdateResult(CSLog.Output.LogTest.Error("Device Message Garbled."));
                }

            }

            return testResult;
        }

        /// <summary>
        /// Maps a command EP to how long SendAISGCommand keeps polling a busy device, in
        /// milliseconds.
        /// </summary>
        private static long ActionCompleteTimeOut(byte ep)
        {
            switch (ep)
            {
                // Self test (0x0A) and the other EPs listed here get 600000 ms. All remaining EPs
                // fall through to 2000 ms.
                case 0x0A:
                case 0x31:
                case 0x33:
                case 0x80:
                case 0x81:
                    return 600000; // 10 minutes

            }
            return 2000; // 2 seconds
        }

        /// <summary>
        /// EPs listed here get the subunit's target field number appended to the outgoing frame.
        /// </summary>
        private static bool IsSetAndGetDeviceDataCommand(byte ep)
        {
            switch (ep)
            {
                case 0x0E:
                case 0x0F:
                case 0x83:
                case 0x84:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// EPs listed here address one subunit. For MRET and TMA devices this adds the subunit
        /// octet to the frame and shifts the return code in the reply.
        /// </summary>
        private static bool CommandNeedSubunitNr(byte ep)
        {
            switch (ep)
            {
                case 0x80:
                case 0x81:
                case 0x82:
                case 0x83:
                case 0x84:
                case 0x86:
                case 0x87:
                    return true;
            }
            return false;
        }


        //Tests Prereqs
        public static TestResult vendorScan(List<object> args)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);
            CSLog.Output.WriteLine("Searching devices on the bus ... please wait");
            AISGComm.aisg20Reset_Broadcast();
            AISGComm.devicesRemoveAll(true);
            AISGComm.vendorScan_task(AISGComm.serial_port);
            AISGComm.deviceScan_task(AISGComm.serial_port);

            CSLog.Output.WriteLine("Search completed!");
            return testResult;
        }

        /// <summary>
        /// Runs EP 0x05, whose reply fills the product, serial and version fields of both the
        /// device and the DUT.
        /// </summary>
        public static TestResult getInfo(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult testResult = Scripts.SharedScript.SendAISGCommand(scriptArgs, 0x05);

            return testResult;
        }

        /// <summary>
        /// Always reports Pass. Any failure inside the reset task is not reflected in the result.
        /// </summary>
        public static TestResult aisg20Reset(List<object> args)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);

            CSLog.Output.WriteLine("Performing AISG 2.0 reset ... please wait");

            AISGComm.aisg20Reset_task();

            CSLog.Output.WriteLine("AISG 2.0 reset completed!");

            return testResult;

        }

        /// <summary>
        /// Always reports Pass. Like vendorScan it resets by broadcast and removes all devices,
        /// with a different argument, but it does not scan again afterwards.
        /// </summary>
        public static TestResult CleanAisgBus(List<object> args)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);

            CSLog.Output.WriteLine("Clean Aisg Bus ... please wait");
            AISGComm.aisg20Reset_Broadcast();
            AISGComm.devicesRemoveAll(false);
            CSLog.Output.WriteLine("Completed!");

            return testResult;
        }

        /// <summary>
        /// Always reports Pass. The revert runs through AISGComm with no per-device result.
        /// </summary>
        public static TestResult aisg11Revert(List<object> args)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);

            CSLog.Output.WriteLine("Reverting all ATM3 devices to AISG 1.1 ... please wait");
            AISGComm.ATM3aisg11Revert();
            CSLog.Output.WriteLine("AISG 1.1 Revert on all ATM3 devices completed!");

            return testResult;

        }

        /// <summary>
        /// Always reports Pass. The revert runs through AISGComm with no per-device result.
        /// </summary>
        public static TestResult aisg20Revert(List<object> args)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);

            CSLog.Output.WriteLine("Reverting all devices to AISG 2.0 ... please wait");
            AISGComm.aisg20Revert();
            CSLog.Output.WriteLine("AISG 2.0 Revert completed!");

            return testResult;

        }

        // Tests

        public static TestResult resetSoftware(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult testResult = Scripts.SharedScript.SendAISGCommand(scriptArgs, 0x03);

            return testResult;
        }

        /// <summary>
        /// Always reports Pass and writes no log output before or after the revert.
        /// </summary>
        public static TestResult aisg11Revert_Broadcast(List<object> args)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);

            AISGComm.aisg11Revert();

            return testResult;
        }

        /// <summary>
        /// Always reports Pass after the broadcast reset.
        /// </summary>
        public static TestResult aisg20Reset_Broadcast(List<object> args)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);

            CSLog.Output.WriteLine("Performing AISG 2.0 reset on TMAs on the bus... please wait");
            
            AISGComm.aisg20Reset_Broadcast();

            CSLog.Output.WriteLine("AISG 2.0 reset completed!");

            return testResult;

        }

        /// <summary>
        /// Runs EP 0x12 through SendAISGCommand for the DUT and subunit in args[0].
        /// </summary>
        public static TestResult alarmSubscribe(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult testResult = Scripts.SharedScript.SendAISGCommand(scriptArgs, 0x12);

            return testResult;
        }

        /// <summary>
        /// Runs EP 0x0A, which is given up to 10 minutes of busy polling.
        /// </summary>
        public static TestResult selfTest(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult testResult = Scripts.SharedScript.SendAISGCommand(scriptArgs, 0x0A);

            return testResult;
        }

        /// <summary>
        /// Runs EP 0x10. On success the result text holds the returned user data as hex and as
        /// text.
        /// </summary>
        public static TestResult READ_USER_DATA(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult testResult = Scripts.SharedScript.SendAISGCommand(scriptArgs, 0x10);

            return testResult;
        }

        /// <summary>
        /// Runs EP 0x11. Any bytes to send come from dut.DeliveryParam, which is cleared after the
        /// frame is sent.
        /// </summary>
        public static TestResult WRITE_USER_DATA(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult testResult = Scripts.SharedScript.SendAISGCommand(scriptArgs, 0x11);

            return testResult;
        }

        /// <summary>
        /// Sends XID to the broadcast address carrying the DUT's unique ID and the device's table
        /// address.
        /// </summary>
        public static TestResult addressAssign(List<object> args)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);
            Device device = null;

            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];

            testResult.UpdateResult(Scripts.SharedScript.testPrerequisites(ref device, scriptArgs.dut));
            if (testResult.status == TestResult.enumTestStatus.Pass)
            {
                // XID sent to the broadcast address assigns the device table's HDLC address to the
                // device whose unique ID matches.
                AISGComm.msg_out.address = 0xff;
                AISGComm.msg_out.frameType = 0xaf; //XID
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();
                AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
                // The DUT's device ID string is turned into the unique ID bytes sent in the XID.
                AISGComm.msg_out.parameters.user.unique_id = Utils.stringToBytes(scriptArgs.dut.Information.DeviceID);
                AISGComm.msg_out.parameters.user.hdlc_address = device.Address;

                Utils.sleep(100);
                AISGComm.SendMsgWithTimeOut(device.COMPort, 300);

                // No reply and a garbled reply are each reported. Only a readable reply goes on to
                // the frame type checks.
                if (AISGComm.aisg_no_reply)
                {
                    testResult.UpdateResult(CSLog.Output.LogTest.Error("device no reply"));
                }
                else if (AISGComm.messageGarbled)
                {
                    testResult.UpdateResult(CSLog.Output.LogTest.Error("response garbled"));
                }
                else if (AISGComm.msg_in.frameType == 0xaf ||
                         AISGComm.msg_in.frameType == 0x63) //UA
                {
                    //parse the user identifier
                    string deviceID = Utils.bytesToString(AISGComm.msg_in.parameters.user.unique_id);
                    // Both the echoed unique ID and a device type of 0x11 must match, or the reply
                    // is reported as wrong.
                    if (deviceID != scriptArgs.dut.Information.DeviceID || AISGComm.msg_in.parameters.user.device_type != 0x11)
                    {
                        testResult.UpdateResult(CSLog.Output.LogTest.Error("incorrect deviceID in UA response"));
                    }
                }
                else if (AISGComm.msg_in.frameType != 0x63 && //UA
                         AISGComm.msg_in.frameType != 0xaf)
                {
                    testResult.UpdateResult(CSLog.Output.LogTest.Error("invalid XID response for address assigment!"));
                }
            }

            return testResult;
        }

        /// <summary>
        /// Sends SNRM to the device's address to reset its link state, and expects a UA reply.
        /// </summary>
        public static TestResult SNRM(List<object> args)
        {
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);
            Device device = null;

            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];

            testResult.UpdateResult(Scripts.SharedScript.testPrerequisites(ref device, scriptArgs.dut));
            if (testResult.status == TestResult.enumTestStatus.Pass)
            {
                AISGComm.msg_out.address = device.Address;
                AISGComm.msg_out.frameType = 0x83; //SNRM
                AISGComm.msg_out.seqNo = 0;
                AISGComm.msg_out.ackNo = 0;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();

                // The counters are reset before sending, even if the device does not answer. SeqNo
                // 7 makes the next I-frame go out with 0, after the modulo-8 increment.
                device.AckNo = 0;
                device.SeqNo = 7;
                device.Busy = false;
                device.Disconnected = false;

                Utils.sleep(100);
                AISGComm.SendMsgWithTimeOut(device.COMPort, 300);
                if (AISGComm.aisg_no_reply)
                {
                    testResult.UpdateResult(CSLog.Output.LogTest.Error("device no response"));
                }
                else if (AISGComm.messageGarbled)
                {
                    testResult.UpdateResult(CSLog.Output.LogTest.Error("response garbled"));
                }
                else if (AISGComm.msg_in.frameType != 0x63) //UA
                {
                    testResult.UpdateResult(CSLog.Output.LogTest.Error("invalid XID response"));
                }
            }

            return testResult;
        }

        #region device class introduced AISG2Tester

        /// <summary>
        /// Carries the DUT and subunit number into the command steps. Result is overwritten by
        /// SendAISGCommand with that step's outcome.
        /// </summary>
        public class ShareScriptArgs 
        {
            public DUT dut { get; set;}

            /// <summary>
            /// Matched against the DUT's subunits ignoring case. For MRET and TMA devices it is
            /// also turned into the subunit octet after any "t" is removed.
            /// </summary>
            public string SubunitNr { get; set; }

            public TestResult Result { get; set; }

            public ShareScriptArgs(DUT dut, string SubunitNr, TestResult Result)
            {
                this.dut = dut;
                this.SubunitNr = SubunitNr;
                this.Result = Result;
            }

        }

        #endregion
    }
}
