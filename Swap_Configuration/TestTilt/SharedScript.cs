/*
 * Drives AISG antenna devices through test and configuration procedures and reports each outcome
 * as a Global.TestResult. Public scripts take args[0] as a ShareScriptArgs, find the device, DUT
 * and subunit, and pass a command byte to SendVendorCommand or SendAISGCommand. Those two repeat
 * SendVendorCommandScript or SendAISGCommandScript until the device stops being busy or a timeout
 * passes. The scripts build frames in the static AISGComm.msg_out, parse AISGComm.msg_in, and keep
 * the device's SeqNo, AckNo, Busy and Disconnected state. The movement scripts are called
 * repeatedly and step dut.ProcessingStatus from ReadyForTesting through Moving to Stop, recording
 * each finished move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SolleNix;
using static SolleNix.CSLog;
using SolleNix.AISG;
using AISG = SolleNix.AISG;
using AntDriveConfig = SolleNix.AISG.AntennaDriveConfig;
using System.IO;

namespace Swap_Configuration.TestTilt
{
    /// <summary>
    /// Every member is static, and every exchange goes through AISGComm's static msg_out and
    /// msg_in. A frame built by one method is read back by that same method right after
    /// SendMsgWithTimeOut, so no other frame may be sent on the bus in between.
    /// </summary>
    public class SharedScript
    {
        /// <summary>
        /// Shared timer for the busy-retry loops. aisg20GenericScriptWithRetries restarts this
        /// instance. SendVendorCommand, SendAISGCommand and InsertVendorCommandInProcessing replace
        /// it with a new started instance, so the field reflects only the most recent loop.
        /// </summary>
        private static PollStopwatchTimer stopwatch = new PollStopwatchTimer();
        /// <summary>
        /// One-second budget, in milliseconds, for the download retry loop in
        /// aisg20GenericScriptWithRetries. testPrerequisites also passes it as the timeout of the
        /// enable-device procedure on AISG 1.1 devices.
        /// </summary>
        private const long EP_TIMEOUT_MSEC = 1000;

        /// <summary>
        /// Argument bundle passed as args[0] to most public scripts. DeviceID selects both the
        /// DeviceTable entry (by UniqueID) and the DUT (by Information.DeviceID), and SubunitNr
        /// selects the subunit by string equality. Result collects the outcome of each
        /// SendVendorCommand or SendAISGCommand call, so it accumulates across every script that
        /// shares the same object.
        /// </summary>
        public class ShareScriptArgs
        {
            /// <summary>
            /// RETSystem whose DUTs list is searched for the DUT; AddedTestRecord and
            /// AddTelemRecord append the move records to it.
            /// </summary>
            public RETSystem system { get; set; }
            public string DeviceID { get; set; }
            /// <summary>
            /// Compared as a plain string with Subunit.Information.SubunitNr. SendAISGCommandScript
            /// also removes every 't' and parses the rest as a number, so that path needs a value
            /// such as "t2".
            /// </summary>
            public string SubunitNr { get; set; }
            /// <summary>
            /// Must not be null, because SendVendorCommand and SendAISGCommand call
            /// Result.UpdateResult unconditionally before returning.
            /// </summary>
            public Global.TestResult Result { get; set; }

            /// <summary>
            /// Stores the four references as given. Result is the caller's own object, so outcomes
            /// merged into it are visible to the caller after the script returns.
            /// </summary>
            public ShareScriptArgs(RETSystem system, string DeviceID, string SubunitNr, Global.TestResult Result)
            {
                this.system = system;
                this.DeviceID = DeviceID;
                this.SubunitNr = SubunitNr;
                this.Result = Result;
            }
        }
        /// <summary>
        /// Argument bundle for aisg20Download. DeviceID selects the device by UniqueID, fwBytes
        /// holds the whole firmware image to send, and ReturnResult receives the final result
        /// object when the download ends.
        /// </summary>
        public class AISG20DownloadArgs
        {
            public string DeviceID { get; set; }
            public Global.TestResult ReturnResult { get; set; }

            /// <summary>
            /// The complete image. aisg20Download reads its Length and copies 64-octet slices from
            /// it in order, so it must be non-null and must not change while the download runs.
            /// </summary>
            public byte[] fwBytes { get; set; }

            /// <summary>
            /// The ref parameter is only read: the TestResult reference it holds at construction is
            /// stored. aisg20Download later replaces ReturnResult with its own result object, so
            /// read the property afterwards, not the variable passed here.
            /// </summary>
            public AISG20DownloadArgs(string DeviceID, byte[] fwBytes, ref Global.TestResult ReturnResult)
            {
                this.DeviceID = DeviceID;
                this.ReturnResult = ReturnResult;
                this.fwBytes = fwBytes;
            }
        }

        /// <summary>
        /// Writes every line in AISGComm.AISGTraceList to a timestamped text file under
        /// Global.globalSettings.ReportSavePath. An empty list writes nothing. The list is left as
        /// it is, so a later call writes the same lines again along with any new ones.
        /// </summary>
        public static void SaveAISGTrace()
        {
            if (AISGComm.AISGTraceList.Count > 0)
            {
                string s = string.Empty;
                foreach (string t in AISGComm.AISGTraceList)
                {
                    // Every entry, including the last, is followed by CR LF.
                    s += t + "\r\n";
                }

                // The name is AISG_Traces_ followed by a 14-digit local timestamp running from
                // year to second. File.WriteAllText replaces an existing file, so two saves within
                // the same second leave only the second one.
                string path = Path.Combine(Global.globalSettings.ReportSavePath, "AISG_Traces_" + string.Format("{0:yyyyMMddHHmmss}", DateTime.Now) + ".txt");
                // A missing folder or an access error is written to Output and swallowed. The
                // failure-handling finally blocks that call this method therefore keep going.
                try
                {
                    File.WriteAllText(path, s);
                }
                catch (Exception e)
                {
                    Output.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// Runs AISGComm.aisg20Reset_task and nothing else; no result is produced and no device
        /// list is read here.
        /// </summary>
        public static void ScanDevices()
        {
            AISGComm.aisg20Reset_task();
        }
        #region aisg20factoryconfimode

        /// <summary>
        /// Finds the device whose UniqueID equals DeviceID, polls it once, and tries to bring it
        /// into a state that accepts commands. The found device is returned through the ref
        /// parameter. On any error the result carries a logged error and device is left null. The
        /// exception is an empty DeviceTable, which returns before device is touched and leaves
        /// whatever the caller passed in.
        /// </summary>
        public static Global.TestResult testPrerequisites(ref AISG.Device device, string DeviceID)
        {
            //init results
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            // An empty table returns here, before device is reset to null.
            if (DeviceTable.Devices.Count == 0)
            {
                testResult.UpdateResult(Output.LogTest.Error("No device found!"));
                return testResult;
            }

            //find the right device
            device = null;
            // Stops at the first UniqueID match and casts to the MRET, TMA or SRET class according
            // to DeviceType. A match of any other type leaves device null, which is then reported
            // as not found even though an entry exists.
            foreach (AISG.Device d in DeviceTable.Devices)
            {
                if (d.UniqueID == DeviceID) //find device using the unique ID.
                {
                    if (d.DeviceType == AISG.enumDeviceType.enumMRETDevice)
                        device = (MRETDevice)d;
                    else if (d.DeviceType == AISG.enumDeviceType.enumTMADevice)
                        device = (TMADevice)d;
                    else if (d.DeviceType == AISG.enumDeviceType.enumSRETDevice)
                        device = (SRETDevice)d;

                    break;
                }
            }

            // Covers both no matching UniqueID and a match whose DeviceType is none of the three
            // handled types.
            if (device == null)
            {
                testResult.UpdateResult(Output.LogTest.Error(DeviceID + " not found!"));
                return testResult;
            }

            {
                // Each call polls the device once through the shared poller. SendVendorCommand and
                // SendAISGCommand call this method for every command, so each such command
                // triggers one poll before its own frame.
                AISGPoller.getSharedInstance().pollDevice(device);//only need to poll once when start testing the device.
            }

            //check device state
            if (device.NotResponding || device.Busy)

            {
                // Waits 100 ms before trying to reconnect a device flagged NotResponding or Busy.
                // A connectToBus return value other than 0 counts as failure and ends the check.
                Utils.sleep(100);
                //initial state is Busy but was NotResponding when setting first valid action. Try to reconnect by issuing an INFO()
                if (device.connectToBus() != 0)
                {
                    testResult.UpdateResult(Output.LogTest.Error("Connect To BUS: Device Not Responding."));
                    return testResult;
                }
            }
            else if (device.Disconnected) //DM
            {
                // A disconnected device gets a warning and an SNRM frame. The SNRM outcome is not
                // checked, so the result stays Pass and the next command shows whether the link
                // answers.
                Output.LogTest.Warning("Device Disconnected (DM)");
                Output.LogTest.Step("Issuing SNRM()");

                device.SNRM();
            }


            // Only AISG 1.1 devices get the enable-device procedure, with the one-second
            // EP_TIMEOUT_MSEC and no parameters; its result is not examined.
            if (device.AISGVersion == (enumAISGVersion.enumAISG11))
            {
                //we have noticed that many devices are failing after reverting to AISG 1.1
                //this appears to resolve that
                device.invokeProcedure(device.InvokeEnableDevice, EP_TIMEOUT_MSEC, null);
            }

            return testResult;
        }

        /// <summary>
        /// Same lookup and error reporting as testPrerequisites, but sends nothing: no poll, no
        /// reconnect and no SNRM. The movement scripts use it in the Moving state, where the only
        /// frames sent are the polls of the running command.
        /// </summary>
        public static Global.TestResult testPrerequisitesNoPolling(ref AISG.Device device, string DeviceID)
        {
            //init results
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            if (DeviceTable.Devices.Count == 0)
            {
                testResult.UpdateResult(Output.LogTest.Error("No device found!"));
                return testResult;
            }

            //find the right device
            device = null;
            foreach (AISG.Device d in DeviceTable.Devices)
            {
                if (d.UniqueID == DeviceID) //find device using the unique ID.
                {
                    if (d.DeviceType == AISG.enumDeviceType.enumMRETDevice)
                        device = (MRETDevice)d;
                    else if (d.DeviceType == AISG.enumDeviceType.enumTMADevice)
                        device = (TMADevice)d;
                    else if (d.DeviceType == AISG.enumDeviceType.enumSRETDevice)
                        device = (SRETDevice)d;

                    break;
                }
            }

            // Unlike testPrerequisites, this method neither checks nor changes the device's
            // NotResponding, Busy and Disconnected flags.
            if (device == null)
            {
                testResult.UpdateResult(Output.LogTest.Error(DeviceID + "  not found!"));
                return testResult;
            }
              return testResult;
        }


        /// <summary>
        /// Sends the download-start command with no payload. Errors are written into the caller's
        /// testResult, which aisg20Download checks before it sends any data.
        /// </summary>
        private static void aisg20DownloadStartScript(Global.TestResult testResult, AISG.Device device)
        {
            
            byte aisg20command = AISGComm.EP.AISG20_DOWNLOAD_START;
            string scriptDescription = "download start";
            aisg20GenericScriptWithRetries(testResult, device, null, aisg20command, scriptDescription);           
        }

        /// <summary>
        /// Sends one firmware segment as the command payload. aisg20Download sets the payload
        /// length, which is never more than 64 octets.
        /// </summary>
        private static void aisg20DataBlockSegmentScript(Global.TestResult testResult, AISG.Device device, byte[] payload)
        { 
            byte aisg20command = AISGComm.EP.AISG20_DATABLOCK_SEGMENT;
            string scriptDescription = "store data";
            aisg20GenericScriptWithRetries(testResult, device, payload, aisg20command, scriptDescription);
        }

        /// <summary>
        /// generic script to avoid code duplication
        /// </summary>
        private static void aisg20GenericScriptWithRetries(Global.TestResult testResult, AISG.Device device, byte[] payload, byte aisg20command, string scriptDescription)
        {
            // Clears the text in testResult.results before running, so the caller's result keeps
            // only this command's messages. The status field is not reset here, so an earlier
            // failure stays a failure. Each pass of the loop sends one frame through
            // aisg20GenericScript: an information frame while the device is not busy, and a
            // supervisory poll after it has reported busy.
            testResult.results = "";
            long elapsedTime = 0;
            stopwatch.Restart();
            long executionTime = 0;
            do
            {
                //start timing execution             	
                long executionStart = 0;

                //execute post poll action                
                testResult.AddResult(aisg20GenericScript( device, payload, aisg20command, scriptDescription));
                // Stops as soon as a reply fails or the device is no longer busy; only a device
                // still marked Busy is polled again.
                if (testResult.status == Global.TestResult.enumTestStatus.Fail || !device.Busy)
                {
                    break;
                }

                //handle busy
                executionTime += executionStart;
                // executionStart is 0 on every pass, so executionTime stays 0 and elapsedTime is
                // the stopwatch reading, clamped at zero by Math.Max. The loop ends once that
                // reading reaches 1000 ms.
                elapsedTime = Math.Max(0, stopwatch.ElapsedMilliseconds - executionTime);
            }
            while (elapsedTime < EP_TIMEOUT_MSEC);

            // The timeout error is added only when elapsedTime is strictly greater than 1000 ms. A
            // loop that ends through a failure or through the device going idle has elapsedTime
            // below the limit and adds nothing here.
            if (elapsedTime > EP_TIMEOUT_MSEC)
            {
                testResult.UpdateResult(Output.LogTest.Error("procedure response timeout"));
            }
        }

        /// <summary>
        /// Sends one frame to the device and classifies the reply, returning a new result. While
        /// the device is not busy it sends a new information frame carrying aisg20command and
        /// payload; while busy it sends the header as a supervisory poll. Reply handling updates
        /// device.AckNo, Busy and Disconnected, and these decide what the next call sends.
        /// </summary>
        private static Global.TestResult aisg20GenericScript(AISG.Device device, byte [] payload, byte aisg20command, string scriptDescription )
        {
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            //device CAN perform command
            if (device.Disconnected)
            {
                testResult.UpdateResult(Output.LogTest.Error("device is disconnected (DM)"));
                return testResult;
            }

            if (!device.Busy)
            {
                // SeqNo is a 3-bit counter: the increment followed by the 0x07 mask turns 7 into
                // 0, so the sequence runs from 0 to 7 and wraps.
                device.SeqNo++;
                device.SeqNo &= 0x07;

                AISGComm.msg_out.frameType = AISGComm.FRAME_INFORMATION;
    
                // The command byte is written first, in the layout for the device's AISG version;
                // any payload octets follow it.
                AISGComm.aisgMsgOutAddEp(aisg20command, device.AISGVersion);
                if (payload != null)
                {
                // Copies the payload octet by octet. The start and end commands pass null, so they
                // send the command byte alone.
                for (int octetNr=0; octetNr< payload.Length; octetNr++)
                    AISGComm.aisgMsgOutAddOctet(payload[octetNr]);
                }

            }
            else
            {
                // No command byte or payload is added on this path; the frame sent is a
                // supervisory frame carrying the header fields set below.
                AISGComm.msg_out.frameType = AISGComm.FRAME_SUPERVISORY; //Device in busy state.
            }

            // Address, sequence number and acknowledge number come from the device object, so they
            // depend on earlier replies having kept these counters in step with the device.
            AISGComm.msg_out.address = device.Address;
            AISGComm.msg_out.seqNo = device.SeqNo;
            AISGComm.msg_out.ackNo = device.AckNo;
            AISGComm.msg_out.pf = 1;

           // Resets the parameters field to a new empty Identifier before each send.
           AISGComm.msg_out.parameters = new AISGComm.Identifier() ;
            
            // Waits up to 300 ms for a reply. The outcome is left in AISGComm.aisg_no_reply,
            // messageGarbled and msg_in.
            AISGComm.SendMsgWithTimeOut(300);

            //did we get a reply?
            if (AISGComm.aisg_no_reply == false)
            {
                // No reply, or a garbled reply, skips all parsing and ends in the generic
                // "<description> failed!" error at the bottom.
                if(AISGComm.messageGarbled==false)
                {
                if (AISGComm.msg_in.frameType == AISGComm.FRAME_INFORMATION)
                {
                    // decodeMsgIn returns a bit set, which the branches below test one flag at a
                    // time with CheckErrorInDecodeMsgInResult.
                    int msgInDecodeCode = AISGComm.decodeMsgIn(device);

                    // The 0x20 branch completes the command: it advances AckNo, clears Busy and
                    // restarts the device's poll stopwatch, then reads the return code in
                    // payload[0].
                    if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, 0x20))
                    {
                        // AckNo wraps the same way as SeqNo: 7 becomes 0 after the mask.
                        device.AckNo++;
                        device.AckNo &= 0x07;
                        device.Busy = false;
                        device.PollStopWatch.Restart();

                        // An empty payload is an error. A non-empty payload returns from inside
                        // this block, so the return after the else only runs for the empty case.
                        if (AISGComm.msg_in.payload.Length > 0)
                        {
                            // Return code 0 with nothing after it passes: {0x00} is Pass, while
                            // {0x00, 0x12} adds "extra octets in response payload".
                            if (AISGComm.msg_in.payload[0] == 0) //sucess!
                            {
                                if (AISGComm.msg_in.payload.Length > 1)
                                {
                                    testResult.UpdateResult(Output.LogTest.Error("extra octets in response payload"));

                                }
                             }
                            else if (AISGComm.msg_in.payload[0] == 0x0B) //0x0B is FAIL
                            {

                                // Return code 0x0B fails the command. A reply of {0x0B, x} logs
                                // only "FAIL retcode"; three or more octets, such as {0x0B, x, y},
                                // also log the extra-octets error.
                                testResult.UpdateResult(Output.LogTest.Error("FAIL retcode"));

                                if (AISGComm.msg_in.payload.Length > 2)
                                {
                                    //Device sends FAIL 0x0B and error code ie. invalid. We want to make sure we have a pass/fail for our testing. 
                                    testResult.UpdateResult(Output.LogTest.Error("extra octets in response payload"));
                                }
                            }
                            else
                            {
                                // Any other first octet is neither success nor FAIL and is
                                // reported as an invalid return code.
                                testResult.UpdateResult(Output.LogTest.Error("invalid retcode"));
                            }

                            return testResult;
                        }
                        else
                        {
                        testResult.UpdateResult(Output.LogTest.Error("missing octets in response payload"));
                        }

                        return testResult;
                    }
                    else if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, AISGComm.BIT_FLAG_ALARM))
                    {
                        // An alarm indication counts as an acknowledged frame. AckNo advances,
                        // Busy is set so the retry loop polls again, and the result stays Pass.
                        Output.LogTest.Warning("device alarm indication");

                        device.AckNo++;
                        device.AckNo &= 0x07;
                        device.Busy = true;
                        return testResult;
                    }
                    else
                    {
                        // Acknowledge-number, sequence-number and command-byte mismatches are each
                        // logged. None of them returns, so execution falls through to the generic
                        // failure message as well.
                        if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, AISGComm.BIT_FLAG_ACK_NO))
                        {
                            testResult.UpdateResult(Output.LogTest.Error("invalid ack number in response"));
                        }

                        if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, AISGComm.BIT_FLAG_SEQ_NO))
                        {
                            testResult.UpdateResult(Output.LogTest.Error("invalid seq number in response"));
                        }

                        if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, AISGComm.BIT_FLAG_EP))
                        {
                            testResult.UpdateResult(Output.LogTest.Error("invalid ep in response"));
                        }
                    }
                }
                else
                {
                    // A supervisory reply marks the device as still working only when its ackNo
                    // equals SeqNo + 1 modulo 8; for example, SeqNo 7 expects ackNo 0. Busy is
                    // then set and the call passes, so the loop polls again.
                    if (AISGComm.msg_in.frameType == AISGComm.FRAME_SUPERVISORY)
                    {
                        if (((device.SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
                        {
                            Output.LogTest.Info("device RR response");
                            device.Busy = true;
                            return testResult;
                        }
                    }
                    else if (AISGComm.msg_in.frameType == AISGComm.FRAME_UNUMBERED)
                    {
                        // An unnumbered reply marks the device Disconnected, so every later call
                        // returns early at the check at the top.
                        device.Disconnected = true;
                        testResult.UpdateResult(Output.LogTest.Error("device in disconnected state"));
                        return testResult;
                    }
                }
            }
            }

            // Reached on no reply, a garbled reply, a supervisory reply with the wrong ackNo, or
            // an information reply whose decode flags matched none of the handled branches.
            // scriptDescription names the step, e.g. "store data failed!".
            string errorDescription = string.Format("{0} failed!", scriptDescription);
            testResult.UpdateResult(Output.LogTest.Error(errorDescription));
            return testResult;
        }

        /// <summary>
        /// Sends the download-end command, with no payload, once every segment has passed.
        /// </summary>
        private static void aisg20DownloadEndScript(Global.TestResult testResult, AISG.Device device)
        {
            byte aisg20command = AISGComm.EP.AISG20_DOWNLOAD_END;
            string scriptDescription = "download end";
            aisg20GenericScriptWithRetries(testResult, device, null, aisg20command, scriptDescription);
        }

        #endregion //aisg20factoryconfimode

        /// <summary>
        /// Private code table that maps three rate names to the values 0, 1 and 2.
        /// </summary>
        private enum baudRate
        {
            _9000 = 0,
            _38400 = 1,
            _115200 = 2
        }
        /// <summary>
        /// vendorspecific commands send by AN
        /// </summary>
        public static class VENDOR_SPECIFIC_AN
        {
            /// <summary>
            /// AN UNLOCK_MANUFACTURING_MODE
            /// </summary>
            public const byte UNLOCK_MANUFACTURING_MODE = 0x40;

            /// <summary>
            /// AN SET_BAUD_RATE
            /// </summary>
            public const byte SET_BAUD_RATE = 0x90;
        }

        /// <summary>
        /// args[0] must be a ShareScriptArgs; otherwise the cast throws InvalidCastException before
        /// anything is sent. The command goes through SendVendorCommand, so any octets it needs are
        /// taken from the DUT's DeliveryParam, which is then cleared.
        /// </summary>
        public static Global.TestResult UnlockFactoryMode(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            return SendVendorCommand(scriptArgs, VENDOR_SPECIFIC_AN.UNLOCK_MANUFACTURING_MODE);
        }

        /// <summary>
        /// Sends the SET_BAUD_RATE vendor code through SendVendorCommand. The rate value must
        /// already be in the DUT's DeliveryParam, which the send consumes.
        /// </summary>
        public static Global.TestResult CRETSetBaudRate(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            return SendVendorCommand(scriptArgs, VENDOR_SPECIFIC_AN.SET_BAUD_RATE);
        }

        /// <summary>
        /// Downloads firmware to one device in this order: stop the shared poller, check
        /// prerequisites, send download start, stream the image in 64-octet segments, send download
        /// end, wait five seconds, and reconnect. Each step runs only while the result is still
        /// Pass. The final result is both returned and stored in ReturnResult. The poller stopped
        /// here is not restarted by this method.
        /// </summary>
        public static Global.TestResult aisg20Download(List<object> args)
        {        
            //Init
            AISG.Device device = null;
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            //get script args
            AISGPoller.getSharedInstance().stop();


            // args[0] must be an AISG20DownloadArgs. Any other type throws InvalidCastException
            // after the poller has already been stopped.
            AISG20DownloadArgs scriptArgs = (AISG20DownloadArgs)args[0];
            string DeviceID = scriptArgs.DeviceID;
            //verify prerequisite - this will make sure all objects are valid and that the device is in a good state
            testResult.UpdateResult(testPrerequisites(ref device, DeviceID));

            //check test result
            if (testResult.status == Global.TestResult.enumTestStatus.Pass)
            {
                // Absolute read position in the image. It advances together with bytesSent, and
                // only after a segment succeeds, so on failure both show how many octets the
                // device accepted.
                int byteOffset = 0;
                Output.LogTest.Step("aisg20DownloadStart");
                aisg20DownloadStartScript(testResult, device);
                //if we've gotten this far and testResult.status is still "Pass" we're good
        
                if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                {
                    // A null fwBytes throws at the Length read below, and nothing in this method
                    // catches it.
                    byte[] firmwareBytes = scriptArgs.fwBytes;
                    Output.LogTest.Step("firmware size=" + firmwareBytes.Length.ToString());

                    // chunk == a block of bytes from the file
                    // segment == a block of bytes from a chunk sent to the RET device, limited by device buffer.
                    //
                    // what matters is to not overflow the device buffer.
                    //
                    int bytesSent = 0;
                    // Counts the outer chunks of up to 512 octets; it is only ever incremented.
                    int chunkCount = 0;
                    Output.LogTest.Step("aisg20DataBlockSegmentDownload");
                    while (firmwareBytes.Length > bytesSent)
                    {
                        // Progress line printed before each chunk; for example, 1024 of 4096
                        // octets prints 25.00%.
                        Output.WriteLine(String.Format("{0} of {1} bytes transferred {2:f2}%", bytesSent, firmwareBytes.Length, (double)bytesSent / firmwareBytes.Length * 100.0));

                        // Some device firmware caches 64 bytes. chunk size 512 will overflow the device buffer.
                        // We need to take into account how much is left bytesToSend
                        //      ie. are we sending 512 or less
                        //
                        // Split the chunk into several segments.
                        //
                        int snippet = Math.Min(firmwareBytes.Length - bytesSent, 1 << 9);

                        // Each chunk of up to 512 octets (1 << 9) is split into segments of at
                        // most 64 octets (1 << 6). An 1100-octet image gives chunks of 512, 512
                        // and 76, and the last chunk is sent as segments of 64 and 12.
                        int segmentCount = 0;
                        int segmentOffset = 0;
                        while (snippet > segmentOffset)
                        {
                            // segment is the smaller of what is left in this chunk and 64.
                            int segment = Math.Min(snippet - segmentOffset, 1 << 6);

                            //copy the correct number of bytes from firmwareBytes to tempBytebank
                            byte[] tempSegmentBytebank = new byte[segment];
                            // Copies from the absolute offset rather than from segmentOffset,
                            // because segmentOffset restarts at 0 for every chunk.
                            Array.Copy(firmwareBytes, byteOffset, tempSegmentBytebank, 0, segment);

                            //short wait to allow the device to clear its buffer before the next segment
                            Utils.sleep(30);

                            // Each segment runs its own retry loop with a one-second budget. That
                            // loop clears testResult.results first, so only the latest segment's
                            // messages remain.
                            aisg20DataBlockSegmentScript(testResult, device, tempSegmentBytebank);
                            
                            // Breaking before the offsets advance leaves the counters at the last
                            // acknowledged segment.
                            if (testResult.status != Global.TestResult.enumTestStatus.Pass)
                                break;

                            byteOffset += segment;
                            segmentOffset += segment;
                            bytesSent += segment;
                            segmentCount++;
                        }

                        chunkCount++;

                        // Also leaves the outer loop, so a failed segment means the download-end
                        // command is never sent.
                        if (testResult.status != Global.TestResult.enumTestStatus.Pass)
                            break;
                    }

                    if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                    {
                        Output.LogTest.Step("aisg20DownloadEnd");
                        aisg20DownloadEndScript(testResult, device);
                    }

                    // After a passing end command, waits 5000 ms before calling connectToBus. Its
                    // return value is not checked, so a failed reconnect does not change the
                    // result.
                    if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                    {
                        Utils.sleep(5000);
                        device.connectToBus();

                    }
                }
            }

            // Writes the final status to Output; the result is returned whether or not the
            // download passed.
            Output.WriteLine(testResult.ConvertStatusToString());

            // Overwrites ReturnResult with this method's own result object.
            scriptArgs.ReturnResult = testResult;

            return testResult;
        }

        /// <summary>
        /// Builds one TelemetryData from the subunit's tilt ID and sensor ends and from the DUT's
        /// idle, active and before/after encoder snapshots, then appends it to
        /// sys.TempTelemetryRecords. An exception while reading, such as a null snapshot, is
        /// written to Output, and the partly filled record is still appended.
        /// </summary>
        public static void AddTelemRecord(RETSystem sys, DUT dut, Subunit subunit, Global.TestResult result)
        {
           
            TelemetryData telemetryData = new TelemetryData();
            try
            {
                telemetryData.Tilt_ID = subunit.Information.TiltID;
                // Num is the system's TestedMovements count, not the subunit's, so records from
                // different subunits of one system share one counter.
                telemetryData.Num = sys.TestedMovements;

              
                // Range ends as last written by a find-range or motor-statistics reply.
                telemetryData.Retracted = subunit.Information.MaxRetractedSensorPosition;
                telemetryData.Extended = subunit.Information.MaxExtendedSensorPosition;

                //Idle Telemetry
                telemetryData.Idle_AISG1Voltage = dut.IdleTelemetry.AISG1Volt;
                telemetryData.Idle_Current = dut.IdleTelemetry.Current;
                telemetryData.Idle_OrdVoltage = dut.IdleTelemetry.OrdVolt;
                telemetryData.Idle_Temp = dut.IdleTelemetry.Temp;

                //Active Telemetry
                telemetryData.Active_AISG1Voltage = dut.ActiveTelemetry.AISG1Volt;
                telemetryData.Active_Current = dut.ActiveTelemetry.Current;
                telemetryData.Active_OrdVoltage = dut.ActiveTelemetry.OrdVolt;
                telemetryData.Active_Temp = dut.ActiveTelemetry.Temp;

                //Encoder Before
                telemetryData.Encoder_AbsolutePosition_Before = dut.EncoderBefore.AbsolutePosition;
                telemetryData.Encoder_RelativePosition_Before = dut.EncoderBefore.RelativePosition;
                telemetryData.Encoder_ZeroPositionReading_Before = dut.EncoderBefore.ZeroPositionReading;
                telemetryData.Encoder_DirectionSetting_Before = dut.EncoderBefore.DirectionSetting;
                telemetryData.Encoder_Status_Before = dut.EncoderBefore.Status;

                //Encoder After
                telemetryData.Encoder_AbsolutePosition_After = dut.EncoderAfter.AbsolutePosition;
                telemetryData.Encoder_RelativePosition_After = dut.EncoderAfter.RelativePosition;
                telemetryData.Encoder_ZeroPositionReading_After = dut.EncoderAfter.ZeroPositionReading;
                telemetryData.Encoder_DirectionSetting_After = dut.EncoderAfter.DirectionSetting;
                telemetryData.Encoder_Status_After = dut.EncoderAfter.Status;
            }
            catch (Exception e)
            {
                Output.WriteLine("Error: " + e.Message);
            }
            // Runs after the catch, so every call adds a record.
            sys.TempTelemetryRecords.Add(telemetryData);
        }

        /// <summary>
        /// Builds one TestData record for the current move and appends it to sys.TempTestRecords.
        /// On a failed result it calls subunit.UpdateFailure and copies the failure trace and
        /// temperature counters; on any other status both fields are blank. As in AddTelemRecord,
        /// errors while reading are written to Output and the partial record is still appended.
        /// </summary>
        public static void AddedTestRecord(RETSystem sys, DUT dut, Subunit subunit, Global.TestResult result)
        {
            TestData testData = new TestData();
            try
            {
                testData.Tilt_ID = subunit.Information.TiltID;
                testData.Num = sys.TestedMovements;

                // Local clock time at which the record is made, which is after the move has ended.
                testData.RecordTime = DateTime.Now;
                testData.ChamberTemp = Global.ChamberTemp;
                // Subunit temperature as set by the last temperature reply, already divided by 100
                // in the parser.
                testData.RETInternalTemp = subunit.Information.Temperature.ToString();
                testData.Method = subunit.TestParam.MethodName;
                testData.TargetPosition = subunit.TargetPosition;
                // A method name containing TILT in any case, such as FastSetTilt, records
                // CurrentTilt; any other name, such as SetPosition, records CurrentSensorPosition.
                if(subunit.TestParam.MethodName.ToUpper().Contains("TILT"))
                {
                    testData.ActualPosition = subunit.Information.CurrentTilt;
                }
                else
                {
                    testData.ActualPosition = subunit.Information.CurrentSensorPosition;
                }
               
                testData.JamRetries_Before = subunit.Information.MotorJamRetriesBefore;
                testData.JamRetries_After = subunit.Information.MotorJamRetriesAfter;

                //update fail information
                if (result.status == Global.TestResult.enumTestStatus.Fail)
                {
                    // Passes the failure text to the subunit before the trace and counters are
                    // copied.
                    subunit.UpdateFailure(result.results);
                    // Only non-empty values are copied; otherwise the record's fields keep their
                    // defaults.
                    if (subunit.FailedAISGTrace != null && subunit.FailedAISGTrace != string.Empty)
                        testData.AISGTrace = subunit.FailedAISGTrace;
                    if (subunit.TemporaryMovementCouters != null && subunit.TemporaryMovementCouters != string.Empty)
                        testData.TemporaryMovementCounters = subunit.TemporaryMovementCouters;
                }
                else
                {
                    testData.AISGTrace = string.Empty;
                    testData.TemporaryMovementCounters = string.Empty;
                }

                // FailureCode holds the result text for passing moves too; for a pass it contains
                // whatever messages were collected.
                testData.FailureCode = result.results;
                testData.Result = result.ConvertStatusToString();
            }
            catch (Exception e)
            {
                Output.WriteLine("Add test record: " + e.Message);
            }
            // Added after the catch, so even a partly filled record is kept.
            sys.TempTestRecords.Add(testData);

        }



        #region Vendor Commands

        /****************************************************************************
        * GET CRET Telemetry 
        * This command is used for CRET 2C to query Telemetry parameters.
        * 1    0xE0     get telemetry
        * Response EP 0x00 on Success:
        *          2   Temp                   I2C Temp sensor input in 100*degrees Celsius
        *          2   OrdVolt            Measured Ordinal Volt in mV
        *          2    AISG1Volt          Measured AISG1 Voltage in mV
        *          2    Current             Measured current in mA
        *          6    ProtocolMode   Currently selected protocol mode: RS485, AISG11, AISG20
        ****************************************************************************/
        public static Global.TestResult GetCRETTelemetry(List<object> args)
        {
            // Sends the telemetry vendor command without a motor number, because this code is not
            // in CommandNeedSubunitNr. On success the parser fills dut.Information.Telemetry:
            // Temp, OrdVolt, AISG1Volt and Current as signed 16-bit values, and ProtocolMode from
            // the remaining octets.
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_TELEMETRY);
        }

        public static Global.TestResult GetCRETTemperature(List<object> args)
        {
            // Reads the temperature from the two octets after the return code as signed 16-bit
            // hundredths and stores it on the selected subunit. Without a matching subunit the
            // parse throws and the command fails.
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_TEMPERATURE);
        }

        public static Global.TestResult GetCRETAntDriveConfig(List<object> args)
        {
            // On success the parser clears dut.Information.AntDriveConfigs and refills it with one
            // entry per band.
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_DRIVECONFIG);
        }

        public static Global.TestResult GetEncoderStatistics(List<object> args)
        {
            // Fills dut.Information.Encoder with five unsigned 16-bit values. The movement scripts
            // copy them into EncoderBefore or EncoderAfter and pass them to
            // CheckEncoderStatisticsStatus.
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_ENCODER_STATISTICS);
        }

        public static Global.TestResult GetCRETSubunitAntennaTable(List<object> args)
        {
            // Listed in CommandNeedSubunitNr, so the subunit's motor number is sent and must be
            // echoed in the reply. The table is read from fixed offset 5, in four-octet records of
            // tilt then sensor position, into subunit.Information.AntennaTable.
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_ANTENNA_TABLE);
        }

        public static Global.TestResult GetCRETSubunitCalibrationTable(List<object> args)
        {
            // Also sends the motor number. Records are read from offset 5 in four-octet groups,
            // sensor position first and tilt second, which is the reverse of the antenna table.
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_CALIBRAIONTABLE);
        }

        public static Global.TestResult GetCRETProductionDate(List<object> args)
        {
            // Reads two length-prefixed strings after the return code. The second is kept in
            // dut.Information.SWBuildDate, which is first set to empty.
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_PRODUCTION_DATE);
        }

        public static Global.TestResult SetCRETProductionDate(List<object> args)
        {
            // The success branch parses no fields and only logs Pass; the date octets are taken
            // from DeliveryParam.
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_SET_PRODUCTION_DATE);
        }
        public static Global.TestResult GetCRETPCBSN(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Stores the length-prefixed serial string in both dut.Information.PCBSN and
            // device.PcbSn.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_PCBSN);
        }

        public static Global.TestResult GetCRETPositionSensing(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Fills dut.Information.Position_Sensing with tilt, roll and azimuth in tenths, plus
            // the three raw sense values.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_POSITION_SENSING);
        }

        public static Global.TestResult GetCRETTempCounters(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Sends the motor number. The reply text, with its line breaks removed, is stored in
            // subunit.TemporaryMovementCouters, which AddedTestRecord copies into failed records.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDORSPECIFIC_GET_TEMP_COUNTERS);
        }

        public static Global.TestResult ResetCRETAllTablesAndData(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // On success marks the subunit as not calibrated; a matching subunit is required,
            // otherwise the parse throws.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_RESET_ALLTABLE_MARK);
        }

        public static Global.TestResult InitCRETOperationDate(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Handled by the default branch only: success logs Pass and nothing is stored.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_INIT_OPERATION_DATE);
        }

        public static Global.TestResult InitCRETLifeCounters(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Handled by the default branch only. The code is not in CommandNeedSubunitNr, so no
            // motor number is sent.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDORSPECIFIC_INIT_LIFE_COUNTERS);
        }

        public static Global.TestResult RunCRETV2Motor(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Uses the same vendor code as CRETRunMotor. It gets the ten-minute budget from
            // ActionCompleteTimeOut, so SendVendorCommand keeps polling a running motor for up to
            // 600000 ms.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_RUN_MOTOR);
        }

        public static Global.TestResult InitCRETTempCounters(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Handled by the default branch only; no reply data is stored.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_INIT_TEMP_COUNTERS);
        }

        public static Global.TestResult SetCRETAntennaHeader(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // The header octets are taken from DeliveryParam; success logs Pass.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_SET_ANTENNA_HEADER);
        }

        public static Global.TestResult SetCRETAisgSN(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // The serial octets are taken from DeliveryParam; success logs Pass.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_SET_AISG_SN);
        }
        /***************************************
         * SET_CRE_ANTENNA_DATA
         * This command is for CRET 2C only
         * it is to put SUbunit Information
         * 1   0xA3
         * 1   Drive Motor 1
         * 1   Connector Number
         * 1   Sensor Length
         * 1   Number of Data Pairs
         * 1   Overshoot Direction
         * 1   Overshoot Amount
         * 2   Min Tilt
         * 2   Max Tilt
         * 2   Operation_Band1
         * 2   Operation_Band2
         * 2   Operation_Band3
         * 2   Beamwidth_Value1
         * 2   Beamwidth_Value2
         * 2   Beamwidth_Value3
         * 2   Beamwidth_Value4
         * 1   Gain_Value1
         * 1   Gain_Value2
         * 1   Gain_Value3
         * 1   Gain_Value4 
         * ****************************************************/
        public static Global.TestResult SetCREAntennaData(List<object> args)
        {
            // Listed in CommandNeedSubunitNr but excluded from the motor-number append.
            // paramLength therefore grows by one with no octet added, the motor echo check is
            // skipped, and SendVendorCommand labels the command with the device ID.
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_SET_ANTENNA_DATA);
        }

        public static Global.TestResult SetCREAntennaTable(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Handled like SetCREAntennaData: no motor octet is appended, but the return code is
            // read one octet later and the echo check is skipped.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_SET_ANTENNA_TABLE);

        }

        public static Global.TestResult SetCRETPCBSN(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // The serial octets are taken from DeliveryParam; success logs Pass.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_SET_PCBSN);
        }

        public static Global.TestResult GetCRETMotorStatistics(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Sends the motor number. The reply fills the subunit's ActualTilt and CurrentTilt,
            // StoredTilt, ActualCounts and CurrentSensorPosition, both range ends,
            // OverallSensorRange and ThreeGPPReleaseID.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_MOTOR_STATISTICS);
        }

        public static Global.TestResult GetCRETSubunitAntennaData(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Sends GET_ANTENNA_INFO through the vendor path with the motor number. The parser
            // fills subunit.Information.AntennaData, adding array and rod IDs only for the product
            // numbers checked there.
            return SendVendorCommand(scriptArgs, AISGComm.EP.GET_ANTENNA_INFO);
        }
        /********************************************
         * GET_CRET_HEADER
         * led to GET_CRE_ANTENNA_HEADER
         * read part of C_ANTENNA_HEADER
         * CRET 2C Only
         * 
         * 1    0xA0
         * 1    Drive Motor Num
         * 1    AISG Connector Number
         * 2    Drive Motor Power Level
         * 15   0x00  Antenna Model
         * ************************************/
        public static Global.TestResult GetCRETAntennaHeader(List<object> args)
        {
           
            // Parses the motor number, connector, power level and a 15-octet model name into
            // dut.Information.Device_Header. Boost and position-sensing fields are added when the
            // reply is long enough.
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_ANTENNA_HEADER);
        }

        public static Global.TestResult GetCRETAntennaConfigData(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Rebuilds the DUT's AntennaConfigData model name and AISG bus map from the
            // kind-length records in the reply.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GETANTENNA_CONFIGDATA);
        }

        public static Global.TestResult SetCRETAntennaConfigData(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // The config octets are taken from DeliveryParam; success is handled by the default
            // branch.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_SET_ANTENNA_CONFIGDATA);
        }

        public static Global.TestResult GetCRETMotorBoost(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // The boost-mode branch reads nothing, so only the return code is checked.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_BOOST_MODE);
        }

        public static Global.TestResult SetCRETMotorBoost(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // The mode octet is taken from DeliveryParam; success logs Pass.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_SET_BOOST_MODE);
        }

        public static Global.TestResult GetCRETProtocolMode(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Stores the active AISG port and the protocol modes of ports 1 and 2 in
            // dut.Information.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_PROTOCOL_MODE);
        }

        public static Global.TestResult SetCRETProtocolMode(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // The mode octets are taken from DeliveryParam; success logs Pass.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_SET_PROTOCOL_MODE);
        }

        public static Global.TestResult CalCRETEncoder(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Uses the default two-second busy budget, because this code is not in
            // ActionCompleteTimeOut's long list.
            return SendVendorCommand(scriptArgs, AISGComm.EP.CRETCalibrateEncoderFromLocationInFlash);
        }

        public static Global.TestResult CRETRunMotor(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Uses the same vendor code as RunCRETV2Motor; any motor parameters are taken from
            // DeliveryParam.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_RUN_MOTOR);
        }

        public static Global.TestResult GetCRETDriveIndex(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Reads the one octet after the return code and logs it as the current drive index.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_INDEX_INDEX);
        }

        public static Global.TestResult SetCRETDriveIndex(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Listed in ActionCompleteTimeOut's long group, so the busy poll can run for up to ten
            // minutes.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_SET_INDEX_INDEX);
        }

        public static Global.TestResult SetCRETJamRetires(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // SendVendorCommandScript reads DeliveryParam[0] to choose enable (1) or disable (any
            // other value), so DeliveryParam must hold at least one octet. Both a success reply
            // and a FAIL reply update the jam-retry flags on the device and the DUT.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_SET_JAM_RETRIES);
        }

        public static Global.TestResult AccelerometerCalibrateMount(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Gets the ten-minute busy budget, like the movement commands.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_ACCELROMETER_CALIBRATE);
        }

        public static Global.TestResult CRETPingAcceleromter(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            // Only the return code is checked.
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_PING_ACCELEROMETER);
        }
        #endregion

        #region AISG2.0 Commands

        /// <summary>
        /// Combines the octets little-endian, first octet lowest, then subtracts 65536 from any
        /// result above 32767. For two octets this is a signed 16-bit read: {0x10, 0x27} gives
        /// 10000, and {0xFE, 0xFF} gives 65534, returned as -2. A null array throws inside the try,
        /// the error is written to Output, and 0 is returned.
        /// </summary>
        public static int ConvertBytesToInt(byte[] byteArr)
        {
            int iCalValue = 0;

            try
            {
                for (int index = 0; index < byteArr.Length; index++)
                {
                    // Each index shifts by 8 bits more: index 0 is the low byte, and index 1 is
                    // multiplied by 256.
                    iCalValue = iCalValue + (byteArr[index] << (8 * index));
                }

            }
            catch (Exception e)
            {
                Output.WriteLine(e.Message);
            }

            // The subtraction applies to any input length, so the result is a correct signed value
            // only for two-octet input.
            if (iCalValue > 32767)
                iCalValue = iCalValue - 65536;

            return iCalValue;
        }

        /// <summary>
        /// Little-endian unsigned combine. A fourth octet of 0x80 or more makes the shifted int
        /// negative, so Convert.ToUInt32 throws OverflowException and the catch returns the sum of
        /// the first three octets. A null array returns 0.
        /// </summary>
        public static uint ConvertBytesToUInt(byte[] byteArr)
        {
            uint iCalValue = 0;

            try
            {
                for (int index = 0; index < byteArr.Length; index++)
                {
                    iCalValue = iCalValue + Convert.ToUInt32((byteArr[index] << (8 * index)));
                }

            }
            catch (Exception e)
            {
                Output.WriteLine(e.Message);
            }

            return iCalValue;
        }


        /// <summary>
        /// Turns each octet into the char with the same code value and joins them. No terminator is
        /// removed, so zero octets become NUL characters. A null array returns an empty string
        /// after the error is written to Output.
        /// </summary>
        public static string ConvertBytesToString(byte[] byteArr)
        {
            string sAscii = String.Empty;

            try
            {
                for (int index = 0; index < byteArr.Length; index++)
                {
                    sAscii = sAscii + Convert.ToChar(byteArr[index]).ToString();
                }

            }
            catch (Exception e)
            {
                Output.WriteLine(e.Message);
            }

            return sAscii;
        }

        /// <summary>
        /// Sends SET_POSITION, then reads motor statistics into the subunit. The target octets must
        /// already be in DeliveryParam; the first command consumes them, so the statistics command
        /// is sent without parameters. Both outcomes end up in the returned result and in
        /// scriptArgs.Result.
        /// </summary>
        public static Global.TestResult SetPositionNormal(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            Global.TestResult testResult = SendVendorCommand(scriptArgs, AISGComm.EP.SET_POSITION);

            testResult.UpdateResult(SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_MOTOR_STATISTICS));

            return testResult;
        }

        /// <summary>
        /// Like SetPositionNormal but with FAST_SET_TILT. Only the move gets the long busy budget;
        /// the statistics read uses the default two seconds.
        /// </summary>
        public static Global.TestResult FastSetTiltNormal(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            Global.TestResult testResult = SendVendorCommand(scriptArgs, AISGComm.EP.FAST_SET_TILT);

            testResult.UpdateResult(SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_MOTOR_STATISTICS));

            return testResult;
        }

        /// <summary>
        /// Sends the motor number; the two octets after the return code become
        /// subunit.Information.CurrentSensorPosition.
        /// </summary>
        public static Global.TestResult GetCRETPhysicalPosition(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            return SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_SENSOR_POSITION);
        }

        /// <summary>
        /// Gets a 4000 ms busy budget and a 1200 ms wait per frame. The parser also sets
        /// subunit.MotorJamRetries, using 0 when the reply has no jam-retry field.
        /// </summary>
        public static Global.TestResult GetCRETLifeCounters(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            Global.TestResult testResult = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_LIVE_COUNTERS);
            return testResult;
        }

        #endregion
        #region InProcessing Commands

        /// <summary>
        /// Sends a vendor command to a device in the middle of a move, without a prerequisite
        /// check, and polls until the device is no longer busy or the timeout passes. Callers clear
        /// device.Busy beforehand so the first frame is a new information frame. They set Busy
        /// again afterwards so the running move keeps being polled. Only a failing result from the
        /// last frame is merged into the returned result.
        /// </summary>
        public static Global.TestResult InsertVendorCommandInProcessing(AISG.Device device, DUT dut, Subunit subunitundertest, byte ep)
        {
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            long elapsedTime = 0;
            // 1500 ms by default; the four movement and calibration codes below get 240000 ms,
            // which is four minutes.
            long timeout = 1500;
            string msgAndParam = string.Empty;

            switch (ep)
            {
                case AISGComm.EP.FAST_SET_TILT:
                case AISGComm.EP.VENDOR_DOFACTORYCALIBRATION:
                case AISGComm.EP.SET_POSITION:
                case AISGComm.EP.FIND_RANGE:
                    timeout = 240000;
                    break;
            }

            if (testResult.status == Global.TestResult.enumTestStatus.Pass)
            {
                if (subunitundertest == null)
                {
                    msgAndParam = dut.Information.DeviceID + " ";
                }
                else
                {
                    msgAndParam = subunitundertest.Information.SubunitID + " ";
                }

                msgAndParam += AISGComm.EP.ConvertFacotryEpToString(ep);

                try
                {
                    string rx = string.Empty;
                    Global.TestResult r = new Global.TestResult();

                    // Starts a new shared stopwatch for this loop.
                    stopwatch = new PollStopwatchTimer();
                    stopwatch.Start();

                    elapsedTime = 0;
                    do
                    {
                        // Multi is false, so msg_out is rebuilt for this command and not saved on
                        // the subunit. The move's frame stays in subunit.Msg_Out for the next poll
                        // made with Multi true.
                        r = SendVendorCommandScript(device, dut, subunitundertest, ep, ref rx, false);

                        if (testResult.status == Global.TestResult.enumTestStatus.Fail || !device.Busy)
                            break;

                        // Waits 50 ms between polls while the device stays busy.
                        Utils.sleep(50);
                        elapsedTime = stopwatch.ElapsedMilliseconds;

                    } while (elapsedTime < timeout);

                    // Replaces the last reply's result with a timeout error when the loop ran past
                    // the limit.
                    if (elapsedTime > timeout)
                    {
                        r = new Global.TestResult(Output.LogTest.Error("Response Timeout"));
                    }

                    // A passing reply adds nothing, so only failures change testResult.
                    if (r.status == Global.TestResult.enumTestStatus.Fail)
                    {
                        testResult.UpdateResult(r);
                    }
                }
                catch (Exception e)
                {
                    testResult.UpdateResult(Output.LogTest.Error(e.Message));
                }
            }

            return testResult;
        }

        /// <summary>
        /// Performs one vendor-specific exchange and decodes the reply into the device, DUT and
        /// subunit. When the device is idle it builds a new information frame: the vendor-specific
        /// command byte, the two octets of "AN", Command, the motor number where required, then
        /// dut.DeliveryParam. When busy it sends a supervisory frame. With Multi true the frame is
        /// saved on subunitundertest.Msg_Out and restored for busy polls. The hex text of each
        /// reply payload is appended to rx.
        /// </summary>
        public static Global.TestResult SendVendorCommandScript(AISG.Device device, DUT dut, Subunit subunitundertest, byte Command, ref string rx, bool Multi = false)
        {
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            // A Disconnected device fails at once: nothing is sent, and DeliveryParam is not
            // cleared on this path.
            if (device.Disconnected)
            {
                testResult.UpdateResult(Output.LogTest.Error("Device Disconnected (DM)."));
                return testResult;
            }

            // Set from DeliveryParam[0] only for VENDOR_SET_JAM_RETRIES; it is read again once the
            // reply reports success or FAIL.
            bool jamRetries = false;
            byte[] anByte = Utils.stringToBytes("AN");
            byte[] cpByte = Utils.stringToBytes("CP");
            // Index of the reply's return code. Octets 0 and 1 hold the prefix and octet 2 echoes
            // Command, so a plain reply "A N cmd 00" has its return code at 3. Commands that need
            // a motor number raise it to 4, with the echoed motor number at 3.
            int paramLength = 3;


            if (!device.Busy)
            {
                // Only a new information frame advances SeqNo, wrapping from 7 to 0; busy polls
                // reuse the current number.
                device.SeqNo++;
                device.SeqNo &= 0x07;

                AISGComm.msg_out.frameType = AISGComm.FRAME_INFORMATION;


                // The frame's command byte is the vendor-specific code. Command itself is sent as
                // the third payload octet, after the prefix.
                AISGComm.aisgMsgOutAddEp(AISGComm.EP.MTP_VENDORSPECIFIC, device.AISGVersion);

                for (int i = 0; i < anByte.Length; i++)
                    AISGComm.aisgMsgOutAddOctet(anByte[i]);

                AISGComm.aisgMsgOutAddOctet(Command);

                if (Command == AISGComm.EP.VENDOR_SET_JAM_RETRIES)
                {
                    // DeliveryParam[0] equal to 1 means enable. This line comes before the null
                    // check below, so DeliveryParam must be set for this command, otherwise it
                    // throws.
                    jamRetries = (dut.DeliveryParam[0] == 1);
                }

                if (CommandNeedSubunitNr(Command))
                {
                    // paramLength grows for every command in CommandNeedSubunitNr. That includes
                    // the two set-antenna commands, which get no motor octet here.
                    paramLength++;

                    if (Command != AISGComm.EP.VENDOR_SET_ANTENNA_DATA && Command != AISGComm.EP.VENDOR_SET_ANTENNA_TABLE)
                    {
                        // Sends the motor number as a single octet taken from the subunit. A null
                        // subunitundertest throws here, and SendVendorCommand's catch turns that
                        // into a failed result.
                        AISGComm.aisgMsgOutAddOctet((byte)subunitundertest.Information.MotoNum);
                    }
                }

                // Parameter octets follow the command and motor number in array order; for
                // example, SetPosition sends a target of 3800 as {0xD8, 0x0E}.
                if (dut.DeliveryParam != null)
                {

                    if (dut.DeliveryParam.Length != 0)
                    {
                        for (int i = 0; i < dut.DeliveryParam.Length; i++)
                            AISGComm.aisgMsgOutAddOctet(dut.DeliveryParam[i]);
                    }
                 }

                 // Keeps this frame on the subunit, so later busy polls with Multi true can put it
                 // back into msg_out after another command has overwritten it.
                 if (Multi)
                  subunitundertest.Msg_Out = AISGComm.msg_out;
            }
            else
            {
                // The busy path sends nothing new, but it must compute the same paramLength so a
                // completion reply is parsed at the right offsets.
                if (CommandNeedSubunitNr(Command))
                {
                    paramLength++;
                }

                // Restores the frame saved when the command was first sent; without Multi, the
                // current msg_out is reused as it is.
                if (Multi)
                    AISGComm.msg_out = subunitundertest.Msg_Out;

                AISGComm.msg_out.frameType = AISGComm.FRAME_SUPERVISORY; //Device in busy state.                 
            }

            // Header fields come from the device object on both paths, so a busy poll carries the
            // same SeqNo as the command it polls.
            AISGComm.msg_out.address = device.Address;
            AISGComm.msg_out.seqNo = device.SeqNo;
            AISGComm.msg_out.ackNo = device.AckNo;
            AISGComm.msg_out.pf = 1;

            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            // Per-frame wait from GetCommandResponseTimeOut: 1200 ms for the life-counter read and
            // 500 ms for everything else.
            AISGComm.SendMsgWithTimeOut(GetCommandResponseTimeOut(Command));

            // Cleared after every send, busy polls included, so parameters go out only with a
            // newly built frame. Each command needs DeliveryParam set just before it is sent.
            dut.DeliveryParam = null;

            //did we get a reply?
            if (AISGComm.aisg_no_reply == false)
            {
                if (AISGComm.messageGarbled == false)
                {
                    //Get sub-unit response
                    for (int octetNr = 0; octetNr < AISGComm.msg_in.payload.Length; octetNr++)
                    {
                        // Appends every reply octet as upper-case hex followed by a space. The
                        // movement scripts add this text to FailedAISGTrace when a move stops.
                        string str = Utils.GetHexString(AISGComm.msg_in.payload[octetNr]);
                        rx += (str.ToUpper() + " ");
                    }

                    // Information replies carry data or a completion; supervisory and unnumbered
                    // replies are handled after this block.
                    if (AISGComm.msg_in.frameType == AISGComm.FRAME_INFORMATION)
                    {
                        int msgInDecodeCode = AISGComm.decodeMsgIn(device);

                        // Only an information reply whose ep is 0x90 is decoded as a vendor reply.
                        // Any other information reply skips to the busy handling below, which
                        // advances AckNo, sets Busy and returns Pass, so the caller polls again.
                        if (AISGComm.msg_in.ep == 0x90)
                        {
                            //process factory command
                            if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, 0x20))
                            {
                                //factory command
                                device.AckNo++;
                                // Completion path: AckNo wraps at 8, Busy is cleared and the
                                // device's poll stopwatch restarts.
                                device.AckNo &= 0x07;
                                device.Busy = false;
                                device.PollStopWatch.Restart();

                                // Fewer than four octets cannot hold the prefix, the echoed
                                // command and a return code.
                                if (AISGComm.msg_in.payload.Length < 4)
                                {
                                    //Invalid Number of factory commands
                                    testResult.UpdateResult(Output.LogTest.Error("Invalid Payload Number of factory commands"));
                                    return testResult;
                                }

                                // Both the "AN" and "CP" prefixes are accepted, but the echoed
                                // command must match the one sent. A mismatched reply is
                                // reported as an error.
                                if ((AISGComm.msg_in.payload[0] == anByte[0] && AISGComm.msg_in.payload[1] == anByte[1]
                                    || AISGComm.msg_in.payload[0] == cpByte[0] && AISGComm.msg_in.payload[1] == cpByte[1])
                                    && AISGComm.msg_in.payload[2] == Command)
                                {
                                    if (CommandNeedSubunitNr(Command))
                                    {
                                        if (Command != AISGComm.EP.VENDOR_SET_ANTENNA_DATA && Command != AISGComm.EP.VENDOR_SET_ANTENNA_TABLE)
                                        {
                                            // The echoed motor number sits just before the return
                                            // code. A mismatch fails the command before any field
                                            // is read.
                                            if (AISGComm.msg_in.payload[paramLength - 1] != (byte)subunitundertest.Information.MotoNum)
                                            {
                                                testResult.UpdateResult(Output.LogTest.Error("Invalid Motor Num in response."));
                                                return testResult;
                                            }
                                        }
                                    }

                                    // Text built while parsing the reply; only the
                                    // temperature-counter branch stores it, on the subunit.
                                    string deviceMsgIn = string.Empty;
                                    //Factory command pass
                                    if (AISGComm.msg_in.payload[paramLength] == 0x00)
                                    {

                                        // From here on, paramLength is a read cursor: each
                                        // payload[++paramLength] takes the next octet after the
                                        // return code. Two-octet fields come out low octet first
                                        // because C# evaluates array-initializer elements from
                                        // left to right.
                                        byte[] byteArr = null;
                                        int ascciiLength = 0;

                                        // Any parse error, such as an index past the end of a
                                        // short reply, is caught below and turns the result into a
                                        // failure carrying the exception text.
                                        try
                                        {
                                            switch (Command)
                                            {
                                                #region AISGComm.EP.VENDOR_GET_LIVE_COUNTERS
                                                // The request carries a motor number, so the return
                                                // code is at 4. Run minutes are octets 5 to 8.
                                                // Two-octet counts follow: successful moves 9-10,
                                                // failed moves 11-12, successful calibrations 13-14,
                                                // failed calibrations 15-16, permanent jams 17-18.
                                                // paramLength ends at 18.
                                                case AISGComm.EP.VENDOR_GET_LIVE_COUNTERS:

                                                    #region payload *
                                                    //1 AN
                                                    //2 Lifetime Run Minutes 
                                                    //4 Lifetime Successful Moves 
                                                    //6 Lifetime Failed Moves 
                                                    //8 Lifetime Successful Calibrations 
                                                    //10 Lifetime Failed Calibrations 
                                                    //12 Lifetime Permanent Jams  
                                                    //14 Max Temp Drive Motor
                                                    //16 Min Temp Drive Motor
                                                    #endregion

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    // A four-octet unsigned value; see
                                                    // ConvertBytesToUInt for what happens when the top
                                                    // octet is 0x80 or more.
                                                    deviceMsgIn += "Lifetime Run Minutes: " + ConvertBytesToUInt(byteArr).ToString() + "\r\n";
                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    deviceMsgIn += "Lifetime Successful Moves: " + ConvertBytesToUInt(byteArr).ToString() + "\r\n";
                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    deviceMsgIn += "Lifetime Failed Moves: " + ConvertBytesToUInt(byteArr).ToString() + "\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    deviceMsgIn += "Lifetime Successful Calibrations: " + ConvertBytesToUInt(byteArr).ToString() + "\r\n";
                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    deviceMsgIn += "Lifetime Failed Calibrations: " + ConvertBytesToUInt(byteArr).ToString() + "\r\n";
                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    deviceMsgIn += "Lifetime Permanent Jams:  " + ConvertBytesToUInt(byteArr).ToString() + "\r\n";

                                                    // The jam-retry count is read only when at least two
                                                    // octets remain after paramLength, which means 21 or
                                                    // more octets when the permanent-jam field ends at
                                                    // 18.
                                                    if (AISGComm.msg_in.payload.Length > paramLength + 2)
                                                    {
                                                        byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                        int jamRetriesLifetime = ConvertBytesToInt(byteArr);
                                                        // Read as signed 16-bit and kept on the subunit; the
                                                        // movement scripts copy it into
                                                        // MotorJamRetriesBefore or MotorJamRetriesAfter.
                                                        subunitundertest.MotorJamRetries = jamRetriesLifetime;
                                                        deviceMsgIn += "Lifetime Motor Jam Retries:  " + jamRetriesLifetime.ToString() + "\r\n";
                                                    }
                                                    else
                                                    {
                                                        // A reply without the field resets the count to 0
                                                        // instead of keeping the old value.
                                                        subunitundertest.MotorJamRetries = 0;
                                                    }
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_GET_BOOST_MODE
                                                // Nothing is parsed here; a success return code is
                                                // all this branch checks.
                                                case AISGComm.EP.VENDOR_GET_BOOST_MODE:
                                                    #region payload *
                                                    //    2       00 SUCCESS(or 0B FAIL)
                                                    //if Payload length > 4,
                                                    //    2       0x00 SUCCESS
                                                    //    2       0x00 Off or 0x01 On
                                                    #endregion
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_GET_INDEX_INDEX
                                                case AISGComm.EP.VENDOR_GET_INDEX_INDEX:
                                                    // The single octet after the return code, logged in
                                                    // decimal.
                                                    deviceMsgIn += "Current Drive Index: " + AISGComm.msg_in.payload[++paramLength].ToString() + "\r\n";
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_GET_PROTOCOL_MODE
                                                case AISGComm.EP.VENDOR_GET_PROTOCOL_MODE:
                                                    // Three single octets in order: the active port, the
                                                    // port 1 mode and the port 2 mode. The modes are
                                                    // cast directly to enumProtocolMode.
                                                    dut.Information.AISGPort = AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "Current AISG Port: " + dut.Information.AISGPort.ToString() + "\r\n";
                                                    dut.Information.AISGPort1Protocol = (enumProtocolMode)AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "AISG Port1 Protocol Mode: " + dut.ConvertProtocolMode2String(dut.Information.AISGPort1Protocol) + "\r\n";
                                                    dut.Information.AISGPort2Protocol = (enumProtocolMode)AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "AISG Port2 Protocol Mode: " + dut.ConvertProtocolMode2String(dut.Information.AISGPort2Protocol) + "\r\n";
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_PING_ACCELEROMETER
                                                case AISGComm.EP.VENDOR_PING_ACCELEROMETER:
                                                    #region payload *
                                                    //2       MMA8653FC PING      0x20  to proceed, accelerometer must be connected and return MMA8653FC PING (0x20)
                                                    #endregion
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_RUN_MOTOR
                                                case AISGComm.EP.VENDOR_RUN_MOTOR:
                                                    #region payload *
                                                    //    1   AN
                                                    //    2       00 SUCCESS(or 0B FAIL)
                                                    #endregion
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.SET_POSITION
                                                // The logged position is the TargetPosition set by
                                                // the caller; no position is read from the reply.
                                                case AISGComm.EP.SET_POSITION:
                                                    #region payload *
                                                    //2 0x00 success
                                                    //or
                                                    //2 0x0B                          0x0A FAIL Position_Not_Found
                                                    #endregion
                                                    deviceMsgIn += "Set to Position " + subunitundertest.TargetPosition.ToString() + ": Pass\r\n";
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.FAST_SET_TILT
                                                case AISGComm.EP.FAST_SET_TILT:
                                                    #region payload *
                                                    //2 0x00 success
                                                    //or
                                                    //2 0x0B                          0x0A FAIL Position_Not_Found
                                                    #endregion
                                                    deviceMsgIn += "Fast Set Tilt to " + subunitundertest.TargetPosition.ToString() + ": Pass\r\n";
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_SET_JAM_RETRIES
                                                // Success sets the support flags on both the device
                                                // and the DUT, and the enabled flags copy the value
                                                // sent in DeliveryParam[0].
                                                case AISGComm.EP.VENDOR_SET_JAM_RETRIES:
                                                    device.SupportJamRetries = true;// indicates enabled/disabled jam retries feature is supported   
                                                    dut.Information.SupportedJamRetries = true;
                                                    device.JamRetriesEnabled = jamRetries;// indicates enabled/disabled jam retries is enabled/disabled
                                                    dut.Information.JamRetriesEnable = jamRetries;
                                                    if (jamRetries)
                                                        deviceMsgIn += "Jam Retries Enabled\r\n";
                                                    else
                                                        deviceMsgIn += "Jam Retries Disabled\r\n";
                                                    break;
                                                #endregion

                                                #region AISGComm.EP.VENDOR_GET_PRODUCTION_DATE
                                                case AISGComm.EP.VENDOR_GET_PRODUCTION_DATE:
                                                    #region payload *
                                                    //1        0x97         SW_Build_Date[41] ascii(max 40bytes, line termiated zero at end and rest zero’s)
                                                    //                                          Coded in yyyy-mm-ddThh:mm:ssZ format
                                                    //1       0x98         SW_Build_Date[31] ascii(max 30bytes, line termiated zero at end and rest zero’s)
                                                    #endregion
                                                    ascciiLength = AISGComm.msg_in.payload[++paramLength];
                                                    // Cleared before reading, so a reply whose second
                                                    // string has length zero leaves it empty.
                                                    dut.Information.SWBuildDate = string.Empty;

                                                    if (ascciiLength > 0)
                                                    {
                                                        // The first length is at 4 and the first string
                                                        // starts at 5. With a first length of 10 the string
                                                        // spans 5 to 14, the += below makes paramLength 15,
                                                        // and the second length is read at 15.
                                                        deviceMsgIn += "Production Date: " + Utils.bytesToString(AISGComm.msg_in.payload, ++paramLength, ascciiLength) + "\r\n";
                                                    }

                                                    // When the first length is 0 no pre-increment
                                                    // happened, so paramLength stays at 4. The second
                                                    // length is then read from that same zero octet, and
                                                    // the build date stays empty.
                                                    paramLength += ascciiLength;

                                                    ascciiLength = AISGComm.msg_in.payload[paramLength];
                                                    if (ascciiLength > 0)
                                                    {
                                                        // The second string starts one past its length
                                                        // octet, at 16 in the example above.
                                                        dut.Information.SWBuildDate = Utils.bytesToString(AISGComm.msg_in.payload, ++paramLength, ascciiLength);
                                                        deviceMsgIn += "SW Build Date: " + dut.Information.SWBuildDate + "\r\n";
                                                    }
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_GET_PCBSN
                                                case AISGComm.EP.VENDOR_GET_PCBSN:
                                                    #region payload *
                                                    //2       00 SUCCESS(or 0B FAIL)
                                                    #endregion
                                                    ascciiLength = AISGComm.msg_in.payload[++paramLength];
                                                    // A zero length stores nothing and leaves the
                                                    // previous PCBSN values in place.
                                                    if (ascciiLength > 0)
                                                    {
                                                        string pcbs = Utils.bytesToString(AISGComm.msg_in.payload, ++paramLength, ascciiLength);
                                                        dut.Information.PCBSN = pcbs;
                                                        device.PcbSn = pcbs;

                                                        // Assigns rather than appends, replacing any text
                                                        // collected earlier for this reply.
                                                        deviceMsgIn = "PCB Serial: " + pcbs + "\r\n";
                                                    }
                                                    break;
                                                #endregion

                                                #region AISGComm.EP.FIND_RANGE
                                                case AISGComm.EP.FIND_RANGE:
                                                    #region payload *
                                                    //2       00    SUCCESS(or 0B FAIL)
                                                    //if Success 
                                                    //2 Max Retracted Sensor Position
                                                    //2 Max Extended Sensor Position

                                                    #endregion
                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    // The motor number moves the return code to 4, so
                                                    // the retracted end is octets 5-6 and the extended
                                                    // end is octets 7-8, both unsigned little-endian.
                                                    subunitundertest.Information.MaxRetractedSensorPosition = ConvertBytesToUInt(byteArr);
                                                    deviceMsgIn += "MaxRetractedPosition: " + subunitundertest.Information.MaxRetractedSensorPosition.ToString() + "\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    subunitundertest.Information.MaxExtendedSensorPosition = ConvertBytesToUInt(byteArr);

                                                    deviceMsgIn += "MaxExtendedSensorPosition: " + subunitundertest.Information.MaxExtendedSensorPosition.ToString() + "\r\n";
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_GETANTENNA_CONFIGDATA
                                                case AISGComm.EP.VENDOR_GETANTENNA_CONFIGDATA:
                                                    #region payload *                                                    
                                                    //    1       AN
                                                    //    2       00 SUCCESS(or 0B FAIL)
                                                    //    1       Data Length
                                                    //    1       Data 1
                                                    //    1       Data 2
                                                    //    1       ……..  n
                                                    #endregion

                                                    #region Data format
                                                    // length
                                                    // data_identifier 1
                                                    // data_value 1
                                                    // data_value 2
                                                    // length
                                                    // data_identifier 2
                                                    // data_value 1
                                                    // data_value 2
                                                    //
                                                    // length
                                                    // data_identifier 1
                                                    // data_value 1

                                                    // data_identifier [1] = “Model Name”    
                                                    // data_identifier [2] = “AISG Bus map”
                                                    //    Data 1 [2] =AISG Port Number 
                                                    //    Data 2 [2] =Protocol Mode 
                                                    //    Data 3- ……n: ASCII  Drive Rod ID list   
                                                    #endregion

                                                    dut.Information.AntennaConfigData.AntModel = string.Empty;
                                                    // Both are reset first, so the DUT's config reflects
                                                    // only this reply.
                                                    dut.Information.AntennaConfigData.AISGBusMap.Clear();

                                                    // Walks records until paramLength reaches the last
                                                    // octet. The octet read into length selects the
                                                    // record kind: 1 is a model name, 2 is a bus-map
                                                    // entry, and any other value ends the walk.
                                                    do
                                                    {
                                                        int length = AISGComm.msg_in.payload[++paramLength];
                                                        if (length == 0x01)
                                                        {
                                                            //antenna model name
                                                            int nameLength = AISGComm.msg_in.payload[++paramLength];
                                                            dut.Information.AntennaConfigData.AntModel = Utils.bytesToString(AISGComm.msg_in.payload, ++paramLength, nameLength);
                                                            deviceMsgIn += "Antenna Model: " + dut.Information.AntennaConfigData.AntModel + "\r\n";
                                                            // Leaves paramLength on the last name octet, so the
                                                            // next pre-increment lands on the following record.
                                                            // With the kind at 4, a name length of 6 at 5 and
                                                            // the name at 6 to 11, paramLength ends at 11 and
                                                            // the next record starts at 12.
                                                            paramLength += (nameLength - 1);
                                                        }
                                                        else if (length == 0x02)
                                                        {
                                                            BusMap busMap = new BusMap();
                                                            // Length of this entry's data. Port and mode take
                                                            // two octets; anything beyond two is a list of
                                                            // single-character rod IDs.
                                                            int lenAisgPort = AISGComm.msg_in.payload[++paramLength];

                                                            busMap.AISGPortNum = AISGComm.msg_in.payload[++paramLength];
                                                            deviceMsgIn += "AISG Port Num: " + busMap.AISGPortNum.ToString() + "\r\n";

                                                            busMap.ProtocolMode = (enumProtocolMode)AISGComm.msg_in.payload[++paramLength];
                                                            deviceMsgIn += "AISG Port" + busMap.AISGPortNum.ToString() + " Protocol Mode: " + dut.ConvertProtocolMode2String(busMap.ProtocolMode) + "\r\n";

                                                            //DriveRodID
                                                            if (lenAisgPort > 0x02)
                                                            {
                                                                deviceMsgIn += "Assigned Rod ID: ";
                                                                // Reads lenAisgPort - 2 rod IDs; a length of 5, for
                                                                // example, gives three characters.
                                                                for (int i = 0; i < lenAisgPort - 2; i++)
                                                                {
                                                                    char rodId = Convert.ToChar(AISGComm.msg_in.payload[++paramLength]);
                                                                    busMap.DriveRodID.Add(rodId);
                                                                    deviceMsgIn += rodId.ToString() + ",";
                                                                }
                                                                deviceMsgIn += "\r\n";
                                                            }

                                                            dut.Information.AntennaConfigData.AISGBusMap.Add(busMap);

                                                        }
                                                        else
                                                        {
                                                            // This break leaves the do-while, not the switch;
                                                            // the break after the loop then ends the case.
                                                            break;
                                                        }

                                                    } while (paramLength < AISGComm.msg_in.payload.Length - 1);
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_GET_DRIVECONFIG
                                                case AISGComm.EP.VENDOR_GET_DRIVECONFIG:
                                                    #region payload *
                                                    //1       AN
                                                    //2       00 SUCCESS(or 0B FAIL)
                                                    //1       Num of Band
                                                    //if Num of Band != 0x00:
                                                    //    1       Band_Num
                                                    //    1       Rod ID
                                                    //    2       Array ID
                                                    //    1       Band_Num
                                                    //    1       Rod ID
                                                    //    2       Array ID
                                                    //    1     Band_Num
                                                    //    1       Rod ID
                                                    //    2     Array ID
                                                    //    1       Band_Num
                                                    //    1       Rod ID
                                                    //    2       Array ID
                                                    #endregion

                                                    dut.Information.AntDriveConfigs.Clear();

                                                    // The number of bands, followed by four octets per
                                                    // band: band number, a one-character rod ID and a
                                                    // two-character array ID. A count of 0 leaves the
                                                    // list empty.
                                                    int antB = AISGComm.msg_in.payload[++paramLength];

                                                    for (int i = 0; i < antB; i++)
                                                    {
                                                        AntDriveConfig config = new AntDriveConfig();
                                                        config.Band_Num = AISGComm.msg_in.payload[++paramLength];
                                                        deviceMsgIn += "[Band" + config.Band_Num.ToString() + "] \r\n";

                                                        byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength] };
                                                        config.DriveRodID = Utils.bytesToString(byteArr);
                                                        deviceMsgIn += "Drive Rod ID: " + config.DriveRodID + " \r\n";

                                                        byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                        config.Array_ID = Utils.bytesToString(byteArr);
                                                        deviceMsgIn += "Array ID: " + config.Array_ID + " \r\n";

                                                        dut.Information.AntDriveConfigs.Add(config);
                                                        deviceMsgIn += " \r\n";
                                                    }
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.GET_ANTENNA_INFO
                                                case AISGComm.EP.GET_ANTENNA_INFO:
                                                    #region payload *
                                                    //2       00 SUCCESS(or 0B FAIL)
                                                    //1       Connector_Num
                                                    //1       Sensor_Length
                                                    //1       Number_Of_Points
                                                    //1       Overshoot Direction
                                                    //1       Overshoot Amount
                                                    //2       Min_Tilt
                                                    //2       Max_Tilt
                                                    //2       Operation_Band1
                                                    //2       Operation_Band2
                                                    //2       Operation_Band3
                                                    //2       Beamwidth_Value1
                                                    //2       Beamwidth_Value2
                                                    //2       Beamwidth_Value3
                                                    //2       Beamwidth_Value4
                                                    //1       Gain_Value1
                                                    //1       Gain_Value2
                                                    //1       Gain_Value3
                                                    //1       Gain_Value4 
                                                    //if Num of Band != 0x00:
                                                    //    2       Array ID        //CRET 3C and 2C
                                                    //    1       Rod ID          //CRET 3C and 2C
                                                    #endregion

                                                    subunitundertest.Information.AntennaData.MotoNum = subunitundertest.Information.MotoNum;

                                                    // Because the motor number was sent, fields start at
                                                    // octet 5. The AntennaData motor number is copied
                                                    // from the subunit, not read from the reply.
                                                    subunitundertest.Information.AntennaData.Connector_Num = AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "Connector_Num: " + subunitundertest.Information.AntennaData.Connector_Num.ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Sensor_Length = AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "Sensor_Length: " + subunitundertest.Information.AntennaData.Sensor_Length.ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Data_Pairs_Num = AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "Number_Of_Points: " + subunitundertest.Information.AntennaData.Data_Pairs_Num.ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Overshoot_Direction = AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "Overshoot_Direction: " + subunitundertest.Information.AntennaData.Overshoot_Direction.ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Overshoot_Amount = AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "Overshoot_Amount: " + subunitundertest.Information.AntennaData.Overshoot_Amount.ToString() + "; \r\n";

                                                    // Two octets combined low first. The log shows
                                                    // tenths: 0x64 0x00 is 100 and is shown as 10.
                                                    subunitundertest.Information.AntennaData.Min_Tilt = (AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8));
                                                    deviceMsgIn += "Min_Tilt: " + ((Double)(subunitundertest.Information.AntennaData.Min_Tilt) / 10.0).ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Max_Tilt = (AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8));
                                                    deviceMsgIn += "Max_Tilt: " + ((Double)(subunitundertest.Information.AntennaData.Max_Tilt) / 10.0).ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Operation_Band1 = AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8);
                                                    deviceMsgIn += "Operation_Band1: " + subunitundertest.Information.AntennaData.Operation_Band1.ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Operation_Band2 = AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8);
                                                    deviceMsgIn += "Operation_Band2: " + subunitundertest.Information.AntennaData.Operation_Band2.ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Operation_Band3 = AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8);
                                                    deviceMsgIn += "Operation_Band3: " + subunitundertest.Information.AntennaData.Operation_Band3.ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Beamwidth_Value1 = AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8);
                                                    deviceMsgIn += "Beamwidth_Value1: " + subunitundertest.Information.AntennaData.Beamwidth_Value1.ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Beamwidth_Value2 = AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8);
                                                    deviceMsgIn += "Beamwidth_Value2: " + subunitundertest.Information.AntennaData.Beamwidth_Value2.ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Beamwidth_Value3 = AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8);
                                                    deviceMsgIn += "Beamwidth_Value3: " + subunitundertest.Information.AntennaData.Beamwidth_Value3.ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Beamwidth_Value4 = AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8);
                                                    deviceMsgIn += "Beamwidth_Value4: " + subunitundertest.Information.AntennaData.Beamwidth_Value4.ToString() + "; \r\n";

                                                    // Gains are single octets, shown divided by 10.
                                                    subunitundertest.Information.AntennaData.Gain_Value1 = AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "Gain_Value1: " + ((Double)(subunitundertest.Information.AntennaData.Gain_Value1) / 10.0).ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Gain_Value2 = AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "Gain_Value2: " + ((Double)(subunitundertest.Information.AntennaData.Gain_Value2) / 10.0).ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Gain_Value3 = AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "Gain_Value3: " + ((Double)(subunitundertest.Information.AntennaData.Gain_Value3) / 10.0).ToString() + "; \r\n";

                                                    subunitundertest.Information.AntennaData.Gain_Value4 = AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "Gain_Value4: " + ((Double)(subunitundertest.Information.AntennaData.Gain_Value4) / 10.0).ToString() + "; \r\n";

                                                    // The more specific product-number match is tested
                                                    // first, because those numbers also contain the
                                                    // broader family match below. For that model the
                                                    // reply ends after the gains.
                                                    if (device.ProdNr.ToUpper().ToUpper().Contains("COMMRET2S"))
                                                        break;
                                                    if (device.ProdNr.ToUpper().Contains("COMMRET2") || device.ProdNr.ToUpper().Contains("COMMRET3"))
                                                    {
                                                        // Family members carry a two-character array ID and
                                                        // a one-character drive rod ID after the gains;
                                                        // other product numbers skip both.
                                                        byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                        subunitundertest.Information.AntennaData.Array_ID = Utils.bytesToString(byteArr);
                                                        deviceMsgIn += "Array ID: " + subunitundertest.Information.AntennaData.Array_ID + "; \r\n";

                                                        byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength] };
                                                        subunitundertest.Information.AntennaData.Drive_Rod_ID = Utils.bytesToString(byteArr);
                                                        deviceMsgIn += "Drive Rod ID: " + subunitundertest.Information.AntennaData.Drive_Rod_ID + "; \r\n";
                                                    }

                                                    break;
                                                #endregion

                                                #region AISGComm.EP.VENDOR_GET_ANTENNA_HEADER
                                                case AISGComm.EP.VENDOR_GET_ANTENNA_HEADER:
                                                    // No motor number is sent for this command, so the
                                                    // return code is at 3. The motor number is at 4, the
                                                    // connector at 5, the drive power at 6-7, and the
                                                    // model name at 8 to 22 with NUL octets removed.
                                                    dut.Information.Device_Header.MotoNum = AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "Device Moto Number: " + dut.Information.Device_Header.MotoNum.ToString() + "\r\n";

                                                    dut.Information.Device_Header.AISG_Connector_Num = AISGComm.msg_in.payload[++paramLength];
                                                    deviceMsgIn += "AISG_Connector_Num: " + dut.Information.Device_Header.AISG_Connector_Num.ToString() + "\r\n";

                                                    dut.Information.Device_Header.Drive_Moto_Power_Level = (AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8));
                                                    deviceMsgIn += "Drive_Moto_Power_Level: " + dut.Information.Device_Header.Drive_Moto_Power_Level.ToString() + "\r\n";

                                                    dut.Information.Device_Header.Antenna_Model = Utils.bytesToString(AISGComm.msg_in.payload, ++paramLength, 15).Replace("\0", "");
                                                    deviceMsgIn += "Antenna_Model: " + dut.Information.Device_Header.Antenna_Model + "\r\n";

                                                    // Models matching the more specific product number
                                                    // end here, with boost reported as unsupported.
                                                    if (device.ProdNr.ToUpper().ToUpper().Contains("COMMRET2S"))
                                                    {
                                                        dut.Information.SupportedBoost = false;
                                                        break;
                                                    }

                                                    if (device.ProdNr.ToUpper().Contains("COMMRET2") || device.ProdNr.ToUpper().Contains("COMMRET3"))
                                                    {
                                                        //DRIVE MOTOR
                                                        paramLength = paramLength + 14;
                                                        // The bytesToString call left paramLength at 8, the
                                                        // model's first octet. Adding 14 moves it to 22, the
                                                        // last model octet, so the index motor power is read
                                                        // from 23-24.
                                                        dut.Information.Device_Header.Index_Moto_Power_Level = (AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8));
                                                        deviceMsgIn += "Index_Moto_Power_Level: " + dut.Information.Device_Header.Index_Moto_Power_Level.ToString() + "\r\n";

                                                        // Boost fields are read only when the reply goes
                                                        // past octet 24, which means at least 26 octets;
                                                        // shorter replies report boost as unsupported.
                                                        if ((paramLength + 1) < AISGComm.msg_in.payload.Length)
                                                        {
                                                            //Boost mode
                                                            byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                            // Signed tenths: 0x2C 0x01 is 300 and is stored as
                                                            // 30.0.
                                                            dut.Information.Device_Header.Boost_Temperature = (decimal)(((Single)ConvertBytesToInt(byteArr)) / 10.0f);
                                                            deviceMsgIn += "Boost Temperature: " + dut.Information.Device_Header.Boost_Temperature.ToString() + "; \r\n";

                                                            dut.Information.Device_Header.Drive_Moto_Boost_Power_Level = (AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8));
                                                            deviceMsgIn += "Drive_Moto_Boost_Power_Level: " + dut.Information.Device_Header.Drive_Moto_Boost_Power_Level.ToString() + "\r\n";

                                                            dut.Information.Device_Header.Index_Moto_Boost_Power_Level = (AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8));
                                                            deviceMsgIn += "Index_Moto_Boost_Power_Level: " + dut.Information.Device_Header.Index_Moto_Boost_Power_Level.ToString() + "\r\n";

                                                            // After the index boost level paramLength is 30, so
                                                            // position sensing is read from octet 31 only when
                                                            // the reply has at least 32 octets.
                                                            if ((AISGComm.msg_in.payload.Length - paramLength) > 1)
                                                            {
                                                                //position sensing exist
                                                                dut.Information.Device_Header.PositionSensing = AISGComm.msg_in.payload[++paramLength];
                                                                deviceMsgIn += "Position_Sensing: " + dut.Information.Device_Header.PositionSensing.ToString() + "\r\n";
                                                            }

                                                            dut.Information.SupportedBoost = true;
                                                        }
                                                        else
                                                        {
                                                            dut.Information.SupportedBoost = false;
                                                        }
                                                    }
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_GET_ANTENNA_TABLE
                                                // Records are read from fixed offset 5, right after
                                                // the prefix, echoed command, motor number and
                                                // return code, not from paramLength.
                                                case AISGComm.EP.VENDOR_GET_ANTENNA_TABLE:
                                                    #region payload *
                                                    //1 *       AN
                                                    //2       00 SUCCESS(or 0B FAIL)
                                                    //1 *       Num of Band
                                                    //1 *       Range Low* BW1
                                                    //1 *       Range High* BW1
                                                    //1 *       Range Low* BW2
                                                    //1 *       Range High* BW2
                                                    //1 *       Range Low* BW3
                                                    //1 *       Range High* BW3
                                                    //2 *       …..
                                                    //if Num of Band =04
                                                    //    1       Range Low* BW4
                                                    //    1       Range High* BW4 
                                                    #endregion

                                                    if ((AISGComm.msg_in.payload.Length - 5) % 4 != 0)
                                                    {
                                                        // Everything after octet 4 must split into
                                                        // four-octet records. A 13-octet reply gives two
                                                        // records, at 5-8 and 9-12; a 14-octet reply fails
                                                        // here.
                                                        testResult.UpdateResult(Output.LogTest.Error("Invalid Tilt_Values or Sensor_Values length."));
                                                    }
                                                    else
                                                    {
                                                        // Cleared only when the length check passes, so a
                                                        // rejected reply keeps the old table.
                                                        subunitundertest.Information.AntennaTable.Clear();

                                                        deviceMsgIn += "Tilt\t Position\t\r\n";

                                                        for (int index = 0; index < (AISGComm.msg_in.payload.Length - 5) / 4; index++)
                                                        {
                                                            SubunitAntennaTableMember tableMember = new SubunitAntennaTableMember();
                                                            tableMember.MotoNum = subunitundertest.Information.MotoNum;

                                                            // Each record is tilt low, tilt high, sensor low,
                                                            // sensor high; the log shows tilt in tenths.
                                                            int tilt = AISGComm.msg_in.payload[5 + index * 4] | (AISGComm.msg_in.payload[5 + (index * 4) + 1] << 8);
                                                            tableMember.Tilt.Add(tilt);

                                                            int sensor = AISGComm.msg_in.payload[5 + (index * 4) + 2] | (AISGComm.msg_in.payload[5 + (index * 4) + 3] << 8);
                                                            tableMember.Sensor_Position.Add(sensor);

                                                            deviceMsgIn += ((Single)tilt / 10.0f).ToString() + "\t " + sensor.ToString() + "\t\r\n";
                                                            subunitundertest.Information.AntennaTable.Add(tableMember);
                                                        }
                                                    }


                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_GET_TEMPERATURE
                                                case AISGComm.EP.VENDOR_GET_TEMPERATURE:
                                                    #region payload *
                                                    //1 AN
                                                    //2 Temp_Low
                                                    //4 Temp_High
                                                    #endregion
                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };

                                                    // Signed hundredths: 0x9C 0x09 is 2460 and is stored
                                                    // as 24.6.
                                                    subunitundertest.Information.Temperature = ((Single)ConvertBytesToInt(byteArr) / 100.0f);
                                                    deviceMsgIn += "Temp: " + subunitundertest.Information.Temperature.ToString() + "; \r\n";
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDORSPECIFIC_GET_TEMP_COUNTERS
                                                case AISGComm.EP.VENDORSPECIFIC_GET_TEMP_COUNTERS:
                                                    #region payload *
                                                    //1 AN
                                                    //2 00 SUCCESS (or 0B FAIL)
                                                    //2 Last_Start_Count
                                                    //2 Last_End_Count
                                                    //2 Last_Start_Deg
                                                    //2 Last_End_Deg
                                                    //2 Last_Cmd_Count
                                                    //2 Last_Cmd_Deg
                                                    //2 Fail_Move_Count
                                                    //2 Fail_Start_Count
                                                    //2 Fail_Start_Deg
                                                    //2 Fail_Temp
                                                    //2 Fail_V
                                                    //2 Fail_I
                                                    #endregion
                                                    deviceMsgIn += "Last_Start_Count:" + (AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8)).ToString() + ";\r\n";
                                                    // Counts are shown as read. Last_End_Deg,
                                                    // Last_Cmd_Deg and Fail_Start_Deg are shown in
                                                    // tenths, while Last_Start_Deg is shown raw. With
                                                    // the motor number, the first field starts at octet
                                                    // 5.
                                                    deviceMsgIn += "Last_End_Count:" + (AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8)).ToString() + ";\r\n";
                                                    deviceMsgIn += "Last_Start_Deg:" + (AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8)).ToString() + ";\r\n";
                                                    deviceMsgIn += "Last_End_Deg:" + ((Single)(AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8)) / 10.0f).ToString() + ";\r\n";
                                                    deviceMsgIn += "Last_Cmd_Count:" + (AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8)).ToString() + ";\r\n";
                                                    deviceMsgIn += "Last_Cmd_Deg:" + ((Single)(AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8)) / 10.0f).ToString() + ";\r\n";
                                                    deviceMsgIn += "Fail_Move_Count:" + (AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8)).ToString() + ";\r\n";
                                                    deviceMsgIn += "Fail_Start_Count:" + (AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8)).ToString() + ";\r\n";
                                                    deviceMsgIn += "Fail_Start_Deg:" + ((Single)(AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8)) / 10.0f).ToString() + ";\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    // The failure temperature is signed hundredths, as
                                                    // in the temperature reply.
                                                    deviceMsgIn += "Fai_Temp:" + ((Single)ConvertBytesToInt(byteArr) / 100.0f).ToString() + ";\r\n";

                                                    // Voltage and current are shown divided by 1000.
                                                    deviceMsgIn += "Fail_V:" + ((Single)(AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8)) / 1000.0f).ToString() + ";\r\n";
                                                    deviceMsgIn += "Fail_I:" + ((Single)(AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8)) / 1000.0f).ToString() + ";\r\n";

                                                    // An extra motor current field is read when at least
                                                    // two octets remain.
                                                    if (AISGComm.msg_in.payload.Length > paramLength + 2)
                                                    {
                                                        //CRET_3C enhance to indicate which motor fail in log file
                                                        deviceMsgIn += "Fail_Moto_I: " + ((Single)(AISGComm.msg_in.payload[++paramLength] | (AISGComm.msg_in.payload[++paramLength] << 8)) / 1000.0f).ToString() + "\r\n";
                                                    }
                                                    // Stored with its line breaks removed, so the
                                                    // counters fit in one field of the test record.
                                                    subunitundertest.TemporaryMovementCouters = deviceMsgIn.Replace("\r\n", "");
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_GET_TELEMETRY
                                                case AISGComm.EP.VENDOR_GET_TELEMETRY:
                                                    // Without a motor number the fields start at octet
                                                    // 4: Temp at 4-5, OrdVolt at 6-7, AISG1Volt at 8-9
                                                    // and Current at 10-11, all signed 16-bit.
                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    dut.Information.Telemetry.Temp = ConvertBytesToInt(byteArr);
                                                    // Temp is stored raw and shown divided by 100; 2460
                                                    // is shown as 24.6C.
                                                    deviceMsgIn += "TEMP: " + ((Single)dut.Information.Telemetry.Temp / 100.0f).ToString() + "C\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    dut.Information.Telemetry.OrdVolt = ConvertBytesToInt(byteArr);
                                                    // Voltages are shown divided by 1000; 12000 is shown
                                                    // as 12V.
                                                    deviceMsgIn += "OrdVolt: " + ((Single)dut.Information.Telemetry.OrdVolt / 1000.0f).ToString() + "V\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    dut.Information.Telemetry.AISG1Volt = ConvertBytesToInt(byteArr);
                                                    deviceMsgIn += "AISG1Volt: " + ((Single)dut.Information.Telemetry.AISG1Volt / 1000.0f).ToString() + "V\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    dut.Information.Telemetry.Current = ConvertBytesToInt(byteArr);
                                                    // Current is shown divided by 10000; 5000 is shown
                                                    // as 0.5A.
                                                    deviceMsgIn += "Current: " + ((Single)dut.Information.Telemetry.Current / 10000.0f).ToString() + "A\r\n";

                                                    // The start index is pre-incremented to 12 before
                                                    // the count is evaluated, so the count is Length -
                                                    // 12, exactly the octets left. An 18-octet reply
                                                    // gives a 6-character mode string.
                                                    dut.Information.Telemetry.ProtocolMode = Utils.bytesToString(AISGComm.msg_in.payload, ++paramLength, AISGComm.msg_in.payload.Length - paramLength);
                                                    deviceMsgIn += "ProtocolMode: " + dut.Information.Telemetry.ProtocolMode.ToString() + "\r\n";
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_GET_SENSOR_POSITION
                                                case AISGComm.EP.VENDOR_GET_SENSOR_POSITION:
                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    // The motor number was sent, so the position is
                                                    // octets 5-6, read unsigned.
                                                    subunitundertest.Information.CurrentSensorPosition = ConvertBytesToUInt(byteArr);
                                                    deviceMsgIn += "Current Position: " + subunitundertest.Information.CurrentSensorPosition.ToString() + "\r\n";
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_GET_ENCODER_STATISTICS
                                                case AISGComm.EP.VENDOR_GET_ENCODER_STATISTICS:
                                                    // No motor number: five unsigned pairs at 4-5, 6-7,
                                                    // 8-9, 10-11 and 12-13. The last is Status, which
                                                    // CheckEncoderStatisticsStatus tests.
                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    dut.Information.Encoder.AbsolutePosition = ConvertBytesToUInt(byteArr);
                                                    deviceMsgIn += "AbsolutePosition:" + dut.Information.Encoder.AbsolutePosition.ToString() + "\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    dut.Information.Encoder.RelativePosition = ConvertBytesToUInt(byteArr);
                                                    deviceMsgIn += "RelativePosition:" + dut.Information.Encoder.RelativePosition.ToString() + "\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    dut.Information.Encoder.ZeroPositionReading = ConvertBytesToUInt(byteArr);
                                                    deviceMsgIn += "ZeroPositionReading:" + dut.Information.Encoder.ZeroPositionReading.ToString() + "\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    dut.Information.Encoder.DirectionSetting = ConvertBytesToUInt(byteArr);
                                                    deviceMsgIn += "DirectionSetting:" + dut.Information.Encoder.DirectionSetting.ToString() + "\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    dut.Information.Encoder.Status = ConvertBytesToUInt(byteArr);
                                                    deviceMsgIn += "Status:" + dut.Information.Encoder.Status.ToString() + "\r\n";
                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_GET_MOTOR_STATISTICS
                                                case AISGComm.EP.VENDOR_GET_MOTOR_STATISTICS:
                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    // ActualTilt is also copied to CurrentTilt, the
                                                    // value FastSetTilt's STEP mode steps from.
                                                    subunitundertest.Information.ActualTilt = ConvertBytesToUInt(byteArr);
                                                    subunitundertest.Information.CurrentTilt = subunitundertest.Information.ActualTilt;
                                                    deviceMsgIn += "ActualTilt: " + subunitundertest.Information.ActualTilt.ToString() + "\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    subunitundertest.Information.StoredTilt = ConvertBytesToUInt(byteArr);
                                                    deviceMsgIn += "StoredTilt: " + subunitundertest.Information.StoredTilt.ToString() + "\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    subunitundertest.Information.ActualCounts = ConvertBytesToUInt(byteArr);
                                                    // ActualCounts is also copied to
                                                    // CurrentSensorPosition, the value SetPosition's
                                                    // STEP mode steps from.
                                                    subunitundertest.Information.CurrentSensorPosition = subunitundertest.Information.ActualCounts;
                                                    deviceMsgIn += "ActualCounts: " + subunitundertest.Information.ActualCounts.ToString() + "\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    // This reply also overwrites both range ends, so
                                                    // after a move they hold the values from this reply
                                                    // rather than those from the last find-range reply.
                                                    subunitundertest.Information.MaxRetractedSensorPosition = ConvertBytesToUInt(byteArr);
                                                    deviceMsgIn += "MaxRetractedSensorPosition: " + subunitundertest.Information.MaxRetractedSensorPosition.ToString() + "\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    subunitundertest.Information.MaxExtendedSensorPosition = ConvertBytesToUInt(byteArr);
                                                    deviceMsgIn += "MaxExtendedSensorPosition: " + subunitundertest.Information.MaxExtendedSensorPosition.ToString() + "\r\n";

                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                    subunitundertest.Information.OverallSensorRange = ConvertBytesToUInt(byteArr);
                                                    deviceMsgIn += "OverallSensorRange: " + subunitundertest.Information.OverallSensorRange.ToString() + "\r\n";

                                                    // A single octet, the last field read.
                                                    byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength] };
                                                    subunitundertest.Information.ThreeGPPReleaseID = ConvertBytesToUInt(byteArr);
                                                    deviceMsgIn += "3GPPReleaseID: " + subunitundertest.Information.ThreeGPPReleaseID.ToString() + "\r\n";
                                                    break;
                                                #endregion

                                                #region VENDOR_CRET_GET_POSITION_SENSING
                                                case AISGComm.EP.VENDOR_GET_POSITION_SENSING:
                                                    #region payload
                                                    //2       00 SUCCESS(or 0B FAIL)
                                                    //2       Tilt
                                                    //2       Roll
                                                    //2       Azimuth
                                                    //2       XSense
                                                    //2       YSense
                                                    //2       ZSense
                                                    //2       Tilt Reference
                                                    //2       Roll Reference
                                                    //2       Azimuth Reference
                                                    #endregion
                                                    try
                                                    {
                                                        // Skips octet 4, the one after the return code, so
                                                        // tilt is read from 5-6.
                                                        paramLength++;

                                                        byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                        // Tilt, roll and azimuth are signed tenths: 0xF6
                                                        // 0xFF is -10 and is stored as -1.0.
                                                        dut.Information.Position_Sensing.Tilt = (Single)ConvertBytesToInt(byteArr) / 10.0f;
                                                        deviceMsgIn += "Position_Sensing_Tilt: " + dut.Information.Position_Sensing.Tilt.ToString() + "\r\n";

                                                        byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                        dut.Information.Position_Sensing.Roll = (Single)ConvertBytesToInt(byteArr) / 10.0f;
                                                        deviceMsgIn += "Position_Sensing_Roll: " + dut.Information.Position_Sensing.Roll.ToString() + "\r\n";

                                                        byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                        dut.Information.Position_Sensing.Azimuth = (Single)ConvertBytesToInt(byteArr) / 10.0f;
                                                        deviceMsgIn += "Position_Sensing_Azimuth: " + dut.Information.Position_Sensing.Azimuth.ToString() + "\r\n";

                                                        byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                        // The three sense values are signed and stored
                                                        // unscaled.
                                                        dut.Information.Position_Sensing.XSense = ConvertBytesToInt(byteArr);
                                                        deviceMsgIn += "Position_Sensing_XSense: " + dut.Information.Position_Sensing.XSense.ToString() + "\r\n";

                                                        byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                        dut.Information.Position_Sensing.YSense = ConvertBytesToInt(byteArr);
                                                        deviceMsgIn += "Position_Sensing_YSense: " + dut.Information.Position_Sensing.YSense.ToString() + "\r\n";

                                                        byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                        dut.Information.Position_Sensing.ZSense = ConvertBytesToInt(byteArr);
                                                        deviceMsgIn += "Position_Sensing_ZSense: " + dut.Information.Position_Sensing.ZSense.ToString() + "\r\n";

                                                    }
                                                    catch (Exception e)
                                                    {
                                                        // A short reply stops the reads here. The exception
                                                        // text is added to the message, the command still
                                                        // passes, and the fields already set are kept.
                                                        deviceMsgIn += e.Message + "\r\n";
                                                    }
                                                    break;
                                                #endregion

                                                #region GET_CRE_ANTENNA_CALIBRATION_TABLE
                                                case AISGComm.EP.VENDOR_GET_CALIBRAIONTABLE:
                                                    // Same length rule as the antenna table: Length - 5
                                                    // must be divisible by 4.
                                                    if ((AISGComm.msg_in.payload.Length - 5) % 4 != 0)
                                                    {
                                                        testResult.UpdateResult(Output.LogTest.Error("Invalid Tilt_Values or Sensor_Values length."));
                                                    }
                                                    else
                                                    {
                                                        subunitundertest.Information.CalibrationTable.Clear();
                                                        deviceMsgIn += "Tilt\t Position\t\r\n";

                                                        for (int index = 0; index < (AISGComm.msg_in.payload.Length - 5) / 4; index++)
                                                        {
                                                            SubunitCalibrationTableMember tableMember = new SubunitCalibrationTableMember();
                                                            tableMember.MotoNum = subunitundertest.Information.MotoNum;

                                                            // Records here are sensor low, sensor high, tilt
                                                            // low, tilt high, the reverse of the antenna table's
                                                            // order.
                                                            int sensor = AISGComm.msg_in.payload[5 + (index * 4)] | (AISGComm.msg_in.payload[5 + (index * 4) + 1] << 8);
                                                            tableMember.Sensor_Position.Add(sensor);

                                                            int tilt = AISGComm.msg_in.payload[5 + (index * 4) + 2] | (AISGComm.msg_in.payload[5 + (index * 4) + 3] << 8);
                                                            tableMember.Tilt.Add(tilt);

                                                            deviceMsgIn += ((Single)tilt / 10.0f).ToString() + "\t " + sensor.ToString() + "\t\r\n";
                                                            subunitundertest.Information.CalibrationTable.Add(tableMember);
                                                        }
                                                    }

                                                    break;
                                                #endregion
                                                #region AISGComm.EP.VENDOR_DOFACTORYCALIBRATION
                                                case AISGComm.EP.VENDOR_DOFACTORYCALIBRATION:
                                                    #region payload *
                                                    //1 AN
                                                    //2 0x00 Calibration successful (or 0x0B FAIL)
                                                    #endregion
                                                    deviceMsgIn += "Pass\r\n";
                                                    // A successful factory calibration marks the subunit
                                                    // as calibrated; the reset-all-tables branch below
                                                    // marks it as not calibrated.
                                                    subunitundertest.Information.Calibrated = true;
                                                    break;
                                                #endregion

                                                #region AISGComm.EP.VENDOR_RESET_ALLTABLE_MARK
                                                case AISGComm.EP.VENDOR_RESET_ALLTABLE_MARK:
                                                    #region payload *
                                                    //2 SUCCESS BUSY (or 0x0B FAIL)
                                                    #endregion
                                                    deviceMsgIn += "Pass\r\n";
                                                    subunitundertest.Information.Calibrated = false;
                                                    break;
                                                #endregion

                                                // Commands without their own branch only log Pass on
                                                // a success return code.
                                                default:
                                                    deviceMsgIn += "Pass\r\n";
                                                    break;
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // A parse exception fails the command with its
                                            // message, and any fields already written stay as they
                                            // are.
                                            deviceMsgIn = deviceMsgIn + "Error: " + e.Message;
                                            Output.WriteLine("Error: " + e.Message);
                                            testResult.UpdateResult(new Global.TestResult(Global.TestResult.enumTestStatus.Fail, "Error: " + e.Message));
                                        }
                                    }
                                    else if (AISGComm.msg_in.payload[paramLength] == 0x0B) //FAIL
                                    {
                                        for (int i = paramLength + 1; i < AISGComm.msg_in.payload.Length; i++)
                                        {
                                            // Each octet after the FAIL code is checked against
                                            // the codes allowed for Command. A disallowed octet
                                            // logs an invalid-code error and stops the loop. Each
                                            // allowed one logs its text from
                                            // RETCODE.ConvertToString.
                                            if (!AISGComm.RETCODE.FAIL_Retcode.validFailRetCodeWithProcedure(AISGComm.msg_in.payload[i], Command))
                                            {
                                                testResult.UpdateResult(Output.LogTest.Error("Invalid FAIL Retcode: 0x" + Utils.GetHexString(AISGComm.msg_in.payload[i])));
                                                break;
                                            }

                                            testResult.UpdateResult(Output.LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr)));
                                        }

                                        // A FAIL reply to the jam-retry command clears all four
                                        // support and enabled flags on the device and the DUT.
                                        if (Command == AISGComm.EP.VENDOR_SET_JAM_RETRIES)
                                        {
                                            device.SupportJamRetries = false;// indicates enabled/disabled jam retries feature is supported          
                                            dut.Information.SupportedJamRetries = false;
                                            device.JamRetriesEnabled = false; // indicates enabled/disabled jam retries is enabled/disabled 
                                            dut.Information.JamRetriesEnable = false;
                                        }
                                        return testResult;
                                    }
                                    else
                                    {
                                        // The return code is neither 0 nor 0x0B, so it is logged
                                        // in hex.
                                        testResult.UpdateResult(Output.LogTest.Error("Invalid Retcode: 0x" + Utils.GetHexString(AISGComm.msg_in.payload[paramLength])));
                                    }
                                }
                                else
                                {
                                    // A wrong prefix or echoed command still leaves AckNo advanced
                                    // and Busy cleared by the completion lines above.
                                    testResult.UpdateResult(Output.LogTest.Error("Invalid prefix or command in response."));
                                }
                            }

                            // Runs after every 0x90 reply, including one whose fields were stored,
                            // so a sequence or acknowledge mismatch can fail a reply that was
                            // otherwise parsed.
                            if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, AISGComm.BIT_FLAG_ACK_NO))
                            {
                                testResult.UpdateResult(Output.LogTest.Error("Invalid ACK Number."));
                            }

                            if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, AISGComm.BIT_FLAG_SEQ_NO))
                            {
                                testResult.UpdateResult(Output.LogTest.Error("Invalid SEQ Number."));
                            }

                            if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, AISGComm.BIT_FLAG_EP))
                            {
                                testResult.UpdateResult(Output.LogTest.Error("Invalid EP."));
                            }
                            return testResult;
                        }
                        else if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, AISGComm.BIT_FLAG_ALARM))
                        {
                            // device down for calibration     
                            Output.WriteLine("Device Alarm Indication");
                        }

                        //device in busy state
                        device.AckNo++;
                        // An information reply with any other ep, with or without the alarm flag,
                        // is taken as the device still working. AckNo advances and Busy is set, so
                        // the caller polls again.
                        device.AckNo &= 0x07;
                        device.Busy = true;
                        return testResult;
                    }
                    else if (AISGComm.msg_in.frameType == AISGComm.FRAME_SUPERVISORY)
                    {
                        //device busy? Respond with a receiver ready
                        if (((device.SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
                        {
                            // A supervisory reply that acknowledges SeqNo + 1 modulo 8 means the
                            // device is still working. A supervisory reply with any other ackNo
                            // falls through to the final return and passes with Busy unchanged.
                            device.Busy = true;
                            return testResult;
                        }
                    }
                    else if (AISGComm.msg_in.frameType == AISGComm.FRAME_UNUMBERED)
                    {
                        // An unnumbered reply marks the device Disconnected, so later calls fail
                        // at the first check.
                        device.Disconnected = true;
                        testResult.UpdateResult(Output.LogTest.Error("Device disconnected."));
                        return testResult;
                    }
                }
                else
                {
                    //messageGarbled = TRUE
                    if (AISGComm.aisg_no_reply)
                    {
                        testResult.UpdateResult(Output.LogTest.Error("Device No Reply."));
                    }

                    if (AISGComm.messageGarbled)
                    {
                        testResult.UpdateResult(Output.LogTest.Error("Device Message Garbled."));
                    }
                }

            }
            else
            {
                //aisg_no_reply = TRUE
                if (AISGComm.aisg_no_reply)
                {
                    // No reply arrived within the per-frame wait. This failure ends the busy-retry
                    // loop in the caller.
                    testResult.UpdateResult(Output.LogTest.Error("Device No Reply."));
                }

                if (AISGComm.messageGarbled)
                {
                    testResult.UpdateResult(Output.LogTest.Error("Device Message Garbled."));
                }
            }

            return testResult;
        }

        /// <summary>
        /// Full vendor-command run for one script. It checks prerequisites, which polls the device,
        /// then finds the DUT and subunit. It calls SendVendorCommandScript every 50 ms while the
        /// device stays busy, up to ActionCompleteTimeOut(ep). The outcome is merged into
        /// scriptArgs.Result and returned.
        /// </summary>
        public static Global.TestResult SendVendorCommand(ShareScriptArgs scriptArgs, byte ep)
        {
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            //Init
            AISG.Device device = null;
            DUT dut = null;
            Subunit subunitundertest = null;
            long elapsedTime = 0;
            // Busy budget for the whole command: ten minutes for the movement and calibration
            // codes, 4000 ms for the life-counter read, and 2000 ms otherwise.
            long timeout = ActionCompleteTimeOut(ep);
            string msgAndParam = string.Empty;

            //verify prerequisite - this will make sure all objects are valid and that the device is in a good state
            testResult.AddResult(testPrerequisites(ref device, scriptArgs.DeviceID));
            // The DUT lookup runs even when the prerequisite check failed. If no DUT matches, dut
            // stays null and the subunit loop below throws NullReferenceException, which leaves
            // this method because it is outside the try.
            foreach (DUT d in scriptArgs.system.DUTs)
            {
                if (d.Information.DeviceID == scriptArgs.DeviceID)
                {
                    dut = d;
                    break;
                }
            }

            if (scriptArgs.SubunitNr != null || scriptArgs.SubunitNr != string.Empty)
            {
                // Picks the first subunit whose SubunitNr equals the argument. No match leaves
                // subunitundertest null, so commands that need a motor number or store subunit
                // fields fail inside the send with a caught exception.
                foreach (Subunit s in dut.Subunits)
                {
                    if (s.Information.SubunitNr == scriptArgs.SubunitNr)
                    {
                        subunitundertest = s;
                        break;
                    }
                }
            }

            //check test result
            if (testResult.status == Global.TestResult.enumTestStatus.Pass)
            {
                // The label uses the device ID when no subunit was found and for the two
                // set-antenna commands; otherwise it uses the subunit ID.
                if (subunitundertest == null || ep == AISGComm.EP.VENDOR_SET_ANTENNA_DATA || ep == AISGComm.EP.VENDOR_SET_ANTENNA_TABLE)
                {
                    msgAndParam = dut.Information.DeviceID + " ";
                }
                else
                {
                    msgAndParam = subunitundertest.Information.SubunitID + " ";
                }


                msgAndParam += AISGComm.EP.ConvertFacotryEpToString(ep) + ":";

                try
                {
                    string rx = string.Empty;
                    Global.TestResult r = new Global.TestResult();

                    // A new started stopwatch for each command; the loop compares its elapsed
                    // milliseconds with timeout.
                    stopwatch = new PollStopwatchTimer();
                    stopwatch.Start();

                    elapsedTime = 0;
                    // The first pass sends the command, and each later pass sends a supervisory
                    // poll while the reply leaves the device Busy. FIND_RANGE, for example, is
                    // polled every 50 ms plus the reply wait until the device finishes or 600000
                    // ms have passed.
                    do
                    {
                        r = SendVendorCommandScript(device, dut, subunitundertest, ep, ref rx, false);

                        if (r.status == Global.TestResult.enumTestStatus.Fail || !device.Busy)
                            break;

                        Utils.sleep(50);
                        elapsedTime = stopwatch.ElapsedMilliseconds;

                    } while (elapsedTime < timeout);

                    // Strict comparison: the error replaces the last reply's result only when the
                    // elapsed time is past the budget.
                    if (elapsedTime > timeout)
                    {
                        r = new Global.TestResult(Output.LogTest.Error("Response Timeout"));
                    }

                    // Only a failing result is merged, so messages from a passing reply are
                    // dropped here.
                    if (r.status == Global.TestResult.enumTestStatus.Fail)
                    {
                        testResult.UpdateResult(r);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the send, such as a null subunit during the motor-number
                    // append, become a logged error.
                    testResult.UpdateResult(Output.LogTest.Error(e.Message));
                }
            }

            // Merged into the caller's shared result even when prerequisites failed and nothing
            // was sent.
            scriptArgs.Result.UpdateResult(testResult);
            return testResult;
        }

        #endregion
        #region AISG20 Commands
        /// <summary>
        /// Same flow as SendVendorCommand for standard AISG commands, using SendAISGCommandScript
        /// and the AISG 2.0 command names. It differs in what it keeps from the last reply: a
        /// result with any text is merged even when it passes. This carries the alarm text from the
        /// alarm commands into the caller's result.
        /// </summary>
        public static Global.TestResult SendAISGCommand(ShareScriptArgs scriptArgs, byte ep)
        {
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            //Init
            AISG.Device device = null;
            DUT dut = null;
            Subunit subunitundertest = null;
            long elapsedTime = 0;
            long timeout = ActionCompleteTimeOut(ep);
            string msgAndParam = string.Empty;

            //verify prerequisite - this will make sure all objects are valid and that the device is in a good state
            testResult.AddResult(testPrerequisites(ref device, scriptArgs.DeviceID));
            foreach (DUT d in scriptArgs.system.DUTs)
            {
                if (d.Information.DeviceID == scriptArgs.DeviceID)
                {
                    dut = d;
                    break;
                }
            }

            if (scriptArgs.SubunitNr != null || scriptArgs.SubunitNr != string.Empty)
            {
                foreach (Subunit s in dut.Subunits)
                {
                    if (s.Information.SubunitNr == scriptArgs.SubunitNr)
                    {
                        subunitundertest = s;
                        break;
                    }
                }
            }

            //check test result
            if (testResult.status == Global.TestResult.enumTestStatus.Pass)
            {

                // Labels by subunit ID when a subunit was found, otherwise by device ID.
                if (subunitundertest != null)
                {
                    msgAndParam = subunitundertest.Information.SubunitID + " ";
                }
                else
                {
                    msgAndParam = dut.Information.DeviceID + " ";//MRET
                }

                msgAndParam += AISGComm.EP.ConvertAISG20EpToString(ep) + ":";

                try
                {
                    Global.TestResult r = new Global.TestResult();
                    stopwatch = new PollStopwatchTimer();
                    stopwatch.Start();

                    elapsedTime = 0;

                    string rx = string.Empty;
                    do
                    {
                        r = SendAISGCommandScript(device, dut, subunitundertest, ep, ref rx, false);

                        if (r.status == Global.TestResult.enumTestStatus.Fail || !device.Busy)
                            break;

                        Utils.sleep(50);
                        elapsedTime = stopwatch.ElapsedMilliseconds;

                    } while (elapsedTime < timeout);

                    if (elapsedTime > timeout)
                    {
                        r = new Global.TestResult(Output.LogTest.Error("Response Timeout"));
                    }

                    // Non-empty text from a passing reply is merged too, such as the alarm list
                    // that the alarm branch writes into results.
                    if (r.status == Global.TestResult.enumTestStatus.Fail || !string.IsNullOrEmpty(r.results))
                    {
                        testResult.UpdateResult(r);
                    }
                }
                catch (Exception e)
                {
                    testResult.UpdateResult(Output.LogTest.Error(e.Message));
                }
            }

            scriptArgs.Result.UpdateResult(testResult);
            return testResult;
        }

        /// <summary>
        /// Performs one standard AISG exchange and decodes the reply. When idle it builds an
        /// information frame from Command, the subunit number (MRET devices only, where required),
        /// a field number for the set-and-get device-data commands, then dut.DeliveryParam. When
        /// busy it sends a supervisory poll. The wait per frame is fixed at 500 ms. The return code
        /// is at payload[0], or at payload[1] after the subunit number on MRET devices.
        /// </summary>
        public static Global.TestResult SendAISGCommandScript(AISG.Device device, DUT dut, Subunit subunitundertest, byte Command, ref string rx, bool Multi = false)
        {
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            // A Disconnected device fails at once and nothing is sent.
            if (device.Disconnected)
            {
                testResult.UpdateResult(Output.LogTest.Error("Device Disconnected (DM)."));
                return testResult;
            }

            //constructing the packets
            int paramLength = 0;

            if (!device.Busy) //send new command instead
            {
                device.SeqNo++;
                device.SeqNo &= 0x07;

                AISGComm.msg_out.frameType = AISGComm.FRAME_INFORMATION;

                AISGComm.aisgMsgOutAddEp(Command, device.AISGVersion);

                //compose our message
                if (CommandNeedSubunitNr(Command))
                {
                    //CRET 3C and 2C MDR-MRET combines two commands, GetXXXDataRequest and GenericSetAndGetDeviceData/GenericSetAndGetDeviceDataResponse. 
                    //Subunit number must be appended to GenericSetAndGetDeviceData/GenericSetAndGetDeviceDataResponse.
                    //Subunit number has been included in GetXXXDataRequest payload, no need to append here.
                    if (device.DeviceType == AISG.enumDeviceType.enumMRETDevice)
                    {
                        // Only MRET devices get the subunit number. For them paramLength becomes
                        // 1, so the return code is expected right after the echoed number.
                        paramLength++;
                        // Every 't' is removed and the rest is parsed, so "t3" sends 3. A value
                        // with other letters throws FormatException, which SendAISGCommand
                        // catches.
                        AISGComm.aisgMsgOutAddOctet((byte)Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t","")));
                    }
                }

                if (IsSetAndGetDeviceDataCommand(Command))
                {
                    // The subunit's TargetFieldNo goes after any subunit number and selects which
                    // device-data field is read or written.
                    AISGComm.aisgMsgOutAddOctet((byte)subunitundertest.TargetFieldNo);
                }

                // Any parameter octets come last.
                if (dut.DeliveryParam != null)
                {
                    for (int i = 0; i < dut.DeliveryParam.Length; i++)
                        AISGComm.aisgMsgOutAddOctet(dut.DeliveryParam[i]);
                }

                if (Multi)
                    subunitundertest.Msg_Out = AISGComm.msg_out;

            }
            else
            {
                // The busy path computes the same offset, so a completion reply is read at the
                // same position.
                if (CommandNeedSubunitNr(Command) && device.DeviceType == AISG.enumDeviceType.enumMRETDevice)
                {
                    paramLength++;
                }

                if (Multi)
                    AISGComm.msg_out = subunitundertest.Msg_Out;

                AISGComm.msg_out.frameType = AISGComm.FRAME_SUPERVISORY; //Device in busy state.                 
            }

            // Header fields come from the device, so a poll repeats the SeqNo of the command it
            // follows.
            AISGComm.msg_out.address = device.Address;
            AISGComm.msg_out.seqNo = device.SeqNo;
            AISGComm.msg_out.ackNo = device.AckNo;
            AISGComm.msg_out.pf = 1;

            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            // Fixed 500 ms wait per frame, unlike the per-command value used in the vendor path.
            AISGComm.SendMsgWithTimeOut(500);

            // Cleared after each send, as in the vendor path.
            dut.DeliveryParam = null;

            //did we get a reply?
            if (AISGComm.aisg_no_reply == false)
            {
                if (AISGComm.messageGarbled == false)
                {
                    //Get sub-unit response
                    for (int octetNr = 0; octetNr < AISGComm.msg_in.payload.Length; octetNr++)
                    {
                        // Appends each reply octet as upper-case hex followed by a space.
                        string str = Utils.GetHexString(AISGComm.msg_in.payload[octetNr]);
                        rx += (str.ToUpper() + " ");
                    }

                    if (AISGComm.msg_in.frameType == AISGComm.FRAME_INFORMATION)
                    {
                        int msgInDecodeCode = AISGComm.decodeMsgIn(device);

                        // The alarm flag is tested before completion here, the reverse of the
                        // vendor path. An alarm reply advances AckNo, sets Busy and passes, so the
                        // caller polls again.
                        if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, AISGComm.BIT_FLAG_ALARM))
                        {
                            Output.LogTest.Warning("device alarm indication");
                            device.AckNo++;
                            device.AckNo &= 0x07;
                            device.Busy = true;
                            return testResult;
                        }
                        else
                        {
                            if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, 0x20))
                            {
                                // Completion: AckNo wraps at 8, Busy is cleared and the device's
                                // poll stopwatch restarts.
                                device.AckNo++;
                                device.AckNo &= 0x07;
                                device.Busy = false;
                                device.PollStopWatch.Restart();

                                // An empty payload has no return code to read.
                                if (AISGComm.msg_in.payload.Length < 1)
                                {
                                    //Invalid Payload Number of commands              
                                    testResult.UpdateResult(Output.LogTest.Error("Invalid Payload Number of commands"));
                                    return testResult;
                                }

                                //CRET 3C and 2C MDR-MRET combines two commands, GetXXXDataRequest and GenericSetAndGetDeviceData/GenericSetAndGetDeviceDataResponse. 
                                //Subunit number must be appended to GenericSetAndGetDeviceData/GenericSetAndGetDeviceDataResponse.
                                //Subunit number has been included in GetXXXDataRequest payload.
                                if (CommandNeedSubunitNr(Command))
                                {
                                    // The reply's first octet must equal the numeric part of
                                    // SubunitNr; this check runs for every command in
                                    // CommandNeedSubunitNr.
                                    if (AISGComm.msg_in.payload[0] != (byte)Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t","")))
                                    {
                                        testResult.UpdateResult(Output.LogTest.Error("Invalid SubunitNr in response."));
                                        return testResult;
                                    }
                                }

                                // Text built while parsing; only the alarm branch stores it, by
                                // appending it to results.
                                string deviceMsgIn = string.Empty;
                                // The return code is at paramLength: 0 means success, 0x0B means
                                // FAIL, and any other value goes to the final else.
                                if (AISGComm.msg_in.payload[paramLength] == 0x00)
                                {
                                    byte[] byteArr = null;
                                    int ascciiLength = 0;
                                    try
                                    {
                                        switch (Command)
                                        {
                                            #region GetEquipmentData
                                            // Reads four length-prefixed strings starting at octet
                                            // 1: product type, serial number, hardware version and
                                            // firmware version; the remaining fields are not
                                            // parsed. Each is stored on both the device and the
                                            // DUT. device.ProdNr is the value the product-number
                                            // checks in the vendor parser and the movement scripts
                                            // test.
                                            case AISGComm.EP.GetEquipmentData:
                                                {
                                                    //1 *       SubunitNr

                                                    //1 Len(N)                    ProductType Len
                                                    //N*       ProductType[]               ProductType
                                                    //1 Len(M)                    SerialNumber Len
                                                    //M*       SerialNumber[]              SerialNumber
                                                    //1 Len(P)                    Hardware Len
                                                    //P*       HardwareVersion[]           HardwareVersion
                                                    //1 Len(Q)                    Firmware Len

                                                    //Q*       FirmwareVersion[]           FirmwareVersion
                                                    //1 Len(R)                    ASCII Text Len
                                                    //R*       ASCIIText[]                 ASCII Text
                                                    //1 Len(S)                    Unique ID Len
                                                    //S*       Unique ID[]                 Unique ID	//maximum total of 41
                                                    //optional fields
                                                    //1 Len(T)                    AISG Version Len
                                                    //T *       AISG Version[]              AISG Version
                                                    //1 Len(U)                    Automatic Reply Value Len
                                                    //U *       Automatic Reply Value[]     Automatic Reply Value                                                   
                                                    //1 Nx2                       Num Data Pairs
                                                    //Len
                                                    //1 0x00, 0x01, or            FieldNo
                                                    //0x03-FF
                                                    //0 or                        FieldNo Length
                                                    //1-32
                                                    //0xFx             255, no length or data

                                                    int localLength;
                                                    int fieldIndex = 1;
                                                    byteArr = AISGComm.msg_in.payload;
                                                    localLength = byteArr[fieldIndex];
                                                    device.ProdNr = Utils.bytesToString(byteArr, fieldIndex + 1, localLength);
                                                    dut.Information.ProductType = device.ProdNr;       
                                                    deviceMsgIn += "Product Type: " + dut.Information.ProductType + "; \r\n";
                                                    // Skips the length octet and the string. With a
                                                    // 4-character product type at 2-5, fieldIndex moves
                                                    // from 1 to 6, where the serial number's length is.
                                                    fieldIndex += localLength + 1;

                                                    localLength = byteArr[fieldIndex];
                                                    device.SerialNr = Utils.bytesToString(byteArr, fieldIndex + 1, localLength);
                                                    dut.Information.SerialNumber = device.SerialNr ;
                                                    deviceMsgIn += "Serial Number: " + dut.Information.SerialNumber + "; \r\n";
                                                    fieldIndex += localLength + 1;

                                                    localLength = byteArr[fieldIndex];
                                                    device.HwVer = Utils.bytesToString(byteArr, fieldIndex + 1, localLength);
                                                    dut.Information.HW = device.HwVer;
                                                    deviceMsgIn += "Hadware Versionr: " + dut.Information.HW + "; \r\n";
                                                    fieldIndex += localLength + 1;

                                                    localLength = byteArr[fieldIndex];
                                                    device.SwVer  = Utils.bytesToString(byteArr, fieldIndex + 1, localLength);
                                                    dut.Information.SW = device.SwVer;
                                                    deviceMsgIn += "Firmware Versionr: " + dut.Information.SW + "; \r\n";

                                                    break;
                                                }
                                            #endregion
                                            #region GetTilt
                                            // Shared by both tilt-read codes. The two octets after
                                            // the return code become CurrentTilt, and a successful
                                            // read marks the subunit as calibrated.
                                            case 52:
                                            case 130:
                                                #region payload *
                                                //1 *       SubunitNr
                                                //2 0x00                      Operation Mode Code
                                                //0xXXXX Current Tilt Value		
                                                #endregion
                                                byteArr = new byte[] { AISGComm.msg_in.payload[++paramLength], AISGComm.msg_in.payload[++paramLength] };
                                                subunitundertest.Information.CurrentTilt = ConvertBytesToUInt(byteArr);
                                                subunitundertest.Information.Calibrated = true;
                                                deviceMsgIn += "Current Tilt: " + subunitundertest.Information.CurrentTilt.ToString() + "; \r\n";
                                                break;
                                            #endregion
                                            #region SetAndDeviceData
                                            // Device-data reply for the two set-and-get codes. The
                                            // raw value is copied into the device's stored field
                                            // object and checked against the field's expected
                                            // length. Only then is it converted and kept on the
                                            // subunit.
                                            case 15:
                                            case 132:
                                                {
                                                    //store fetched device data in object
                                                    Fields field = null;
                                                    if (Command == 132)
                                                    {
                                                        // Code 132 uses the MRET device's subunit list,
                                                        // indexed by SubunitNr minus 1, so "t2" is index 1.
                                                        // The other code uses the single subunit of an SRET
                                                        // device. The cast throws for any other device
                                                        // class, and the catch fails the command.
                                                        field = ((MRETDevice)device).Subunits[Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t","")) - 1].getField(subunitundertest.TargetFieldNo);
                                                    }
                                                    else
                                                    {
                                                        field = ((SRETDevice)device).Subunits[0].getField(subunitundertest.TargetFieldNo);
                                                    }

                                                    //f will be null if device reported the field as uninitialized
                                                    //in this case we create a Field object and set the field no
                                                    if(field ==null)
                                                    {
                                                        // getField returns null for a field the device has
                                                        // never set. A new object with the requested number
                                                        // lets the copy and the checks below proceed.
                                                        field = new Fields();
                                                        field.FieldNo = subunitundertest.TargetFieldNo;
                                                    }

                                                    // AISG 1.1 replies may echo the field number after
                                                    // the return code. When it matches, paramLength
                                                    // steps over it; otherwise a note is added and the
                                                    // value is read from the same position.
                                                    if(device.AISGVersion == enumAISGVersion.enumAISG11)
                                                    {
                                                        //this is AISG 1.1, if we see the field number in our payload show it.
                                                        if(AISGComm.msg_in.payload[paramLength+1] == (byte)field.FieldNo)
                                                        {
                                                            paramLength++;
                                                        }
                                                        else
                                                        {
                                                            deviceMsgIn += "Wrong feild No in AISG1.1 response.\r\n";
                                                        }

                                                    }
                                                    // Copies from the octet after paramLength to the
                                                    // end. paramLength is incremented before the count
                                                    // is computed, so the count is the exact number of
                                                    // octets left.
                                                    field.CopyRawValue(AISGComm.msg_in.payload, ++paramLength, AISGComm.msg_in.payload.Length - paramLength);                                                  
                                                    
                                                    //need to identify if this field was marked 00 which means the field is not initialized
                                                    Global.TestResult deviceResponse = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                                                    int checkLength = 0;
                                                    // The expected total length is the field's defined
                                                    // length plus paramLength. For an MRET on AISG 2.0,
                                                    // paramLength is 2 here, so a field of length 4
                                                    // needs a 6-octet reply.
                                                    checkLength = Fields.getFieldLength(subunitundertest.TargetFieldNo, device.AISGVersion) + paramLength;                                          
                                                    

                                                    if (AISGComm.msg_in.payload.Length != checkLength)
                                                    {
                                                        // A length mismatch on an ASCII field whose value is
                                                        // null is reported as uninitialized; any other
                                                        // mismatch is reported as an invalid octet count.
                                                        // Both set deviceResponse to Fail, which skips the
                                                        // storing switch below.
                                                        if (field.IsFieldValueNull() && field.IsASCIIField())
                                                        {
                                                            deviceMsgIn += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": Uninitialized Data.\r\n";
                                                            deviceResponse = new Global.TestResult(Global.TestResult.enumTestStatus.Fail);
                                                        }
                                                        else { 
                                                        deviceMsgIn += "Get "+ Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": Invalid number octets in payload for uninitialized data.\r\n";
                                                        deviceResponse = new Global.TestResult(Global.TestResult.enumTestStatus.Fail);
                                                        }
                                                    }

                                                  

                                                    // With a valid length, the subunit is marked as
                                                    // calibrated and the value is converted according to
                                                    // the field number.
                                                    if (deviceResponse.status == Global.TestResult.enumTestStatus.Pass)
                                                    {
                                                        subunitundertest.Information.Calibrated = true;
                                                        switch (field.FieldNo)
                                                        {
                                                            case Fields.enumFieldNo.enumAntennaBeamWidth:
                                                                subunitundertest.Information.AntennaBeamWidth = field.ConverBeamWidthToString().ToString();
                                                                deviceMsgIn += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.AntennaBeamWidth + "\r\n";
                                                                break;
                                                            case Fields.enumFieldNo.enumAntennaBearing:
                                                                subunitundertest.Information.AntennaBearing = field.ConvertRawValueToInt();
                                                                deviceMsgIn += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.AntennaBearing.ToString() + "\r\n";
                                                                break;

                                                            case Fields.enumFieldNo.enumAntennaFreqBands0x03:
                                                                subunitundertest.Information.AntennaFreqBands3 = field.ConvertRawValueToInt().ToString();
                                                                deviceMsgIn += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.AntennaFreqBands3 + "\r\n";
                                                                break;
                                                            case Fields.enumFieldNo.enumAntennaModel:
                                                                // The model is also copied to the device object.
                                                                subunitundertest.Information.AntennaModel = field.ConvertRawValueTostring();
                                                                device.AntModel = subunitundertest.Information.AntennaModel;
                                                                deviceMsgIn += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.AntennaModel + "\r\n";
                                                                break;

                                                            case Fields.enumFieldNo.enumAntennaSerial:
                                                                // The serial is also copied to the device object.
                                                                subunitundertest.Information.AntennaSerial = field.ConvertRawValueTostring();
                                                                device.AntSerial = subunitundertest.Information.AntennaSerial;
                                                                deviceMsgIn += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.AntennaSerial + "\r\n";
                                                                break;

                                                            case Fields.enumFieldNo.enumBaseStationID:
                                                                subunitundertest.Information.BaseStationID = field.ConvertRawValueTostring();
                                                                deviceMsgIn += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.BaseStationID + "\r\n";
                                                                break;

                                                            case Fields.enumFieldNo.enumInstallDate:
                                                                subunitundertest.Information.InstallDate = field.ConvertRawValueTostring();
                                                                deviceMsgIn += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.InstallDate + "\r\n";
                                                                break;

                                                            case Fields.enumFieldNo.enumMaxSupportedTilt:
                                                                // The minimum and maximum supported tilt are
                                                                // converted unsigned; the mechanical tilt and
                                                                // bearing are converted signed.
                                                                subunitundertest.Information.MaxTilt = field.ConvertRawValueToUInt();
                                                                deviceMsgIn += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.MaxTilt.ToString() + "\r\n";
                                                                break;

                                                            case Fields.enumFieldNo.enumMechTilt:
                                                                subunitundertest.Information.MechTilt = field.ConvertRawValueToInt();
                                                                deviceMsgIn += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.MechTilt.ToString() + "\r\n";
                                                                break;

                                                            case Fields.enumFieldNo.enumMinSupportedTilt:
                                                                subunitundertest.Information.MinTilt = field.ConvertRawValueToUInt();
                                                                deviceMsgIn += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.MinTilt.ToString() + "\r\n";
                                                                break;

                                                            case Fields.enumFieldNo.enumSectorID:
                                                                subunitundertest.Information.SectorID = field.ConvertRawValueTostring();
                                                                deviceMsgIn += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.SectorID + "\r\n";
                                                                break;

                                                            // Gain and installer ID are accepted without being
                                                            // stored.
                                                            case Fields.enumFieldNo.enumAntennaGain:
                                                                //no handling for this
                                                                break;
                                                            case Fields.enumFieldNo.enumInstallerID:
                                                                //no handling for this
                                                                break;
                                                        }
                                                    }
                                                    break;
                                                }
                                            #endregion
                                            #region Get/ClearAlarms
                                            case 4:
                                            case 135:
                                                // Every octet after the return code is an alarm code
                                                // and is converted to text; codes 14 and 0x0F also
                                                // mark the subunit as not calibrated. A reply that
                                                // ends at the return code logs "No Alarm".
                                                if (AISGComm.msg_in.payload.Length > (paramLength+1))
                                                {
                                                    string failCode = string.Empty;
                                                    for(int i = paramLength+1; i<AISGComm.msg_in.payload.Length ; i++)
                                                    {
                                                        failCode += AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr);
                                                        if (AISGComm.msg_in.payload[i] == 14 || AISGComm.msg_in.payload[i] == 0x0f)
                                                        {
                                                            subunitundertest.Information.Calibrated = false;
                                                        }
                                                    }
                                                    deviceMsgIn += failCode + "\r\n";
                                                }
                                                else
                                                    deviceMsgIn += "No Alarm\r\n";
                                                // Written straight into testResult.results while the
                                                // status stays Pass. SendAISGCommand merges any
                                                // result that has text, so the alarm list reaches
                                                // the caller.
                                                testResult.results += deviceMsgIn;
                                                break;
                                            #endregion
                                            #region ClearAlarmresponse
                                            case 6:
                                            case 134:
                                                // Both clear-alarm codes only log success.
                                                deviceMsgIn += "Alarms cleared\r\n";
                                                break;
                                            #endregion
                                            #region SetTiltCalibration
                                            case 49:
                                            case 128:
                                                // Both calibration codes mark the subunit as
                                                // calibrated on success.
                                                deviceMsgIn += "Pass\r\n";
                                                subunitundertest.Information.Calibrated = true;
                                                break;
                                            #endregion

                                            default:
                                                //leave blank -- we're mainly interested in support for the FAIL code.
                                                deviceMsgIn += "Pass\r\n";
                                                break;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        deviceMsgIn = deviceMsgIn + "Error: " + e.Message;
                                        Output.WriteLine("Error: " + e.Message);
                                        testResult.UpdateResult(new Global.TestResult(Global.TestResult.enumTestStatus.Fail, "Error: " + e.Message));
                                    }
                                }
                                else if (AISGComm.msg_in.payload[paramLength] == 0x0B)
                                {
                                    //FAIL
                                    for (int i = paramLength + 1; i < AISGComm.msg_in.payload.Length; i++)
                                    {
                                        // Same FAIL handling as the vendor path, plus codes 14 and
                                        // 0x0F, which clear Calibrated.
                                        if (!AISGComm.RETCODE.FAIL_Retcode.validFailRetCodeWithProcedure(AISGComm.msg_in.payload[i], Command))
                                        {
                                            testResult.UpdateResult(Output.LogTest.Error("Invalid FAIL Retcode: 0x" + Utils.GetHexString(AISGComm.msg_in.payload[i])));
                                            break;
                                        }

                                        testResult.UpdateResult(Output.LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr)));
                                        if (AISGComm.msg_in.payload[i] == 14 || AISGComm.msg_in.payload[i]==0x0f)
                                        {
                                            subunitundertest.Information.Calibrated = false;
                                        }
                                    }
                                    return testResult;
                                }
                                else
                                {
                                    //this can also be true in the case of a v0.2.1 ET200 which responds to ClearAlarms with
                                    //an emtpy payload.
                                    if(paramLength > 0)
                                    {
                                        // When paramLength is 1 and octet 0 is 0x0B, the octets
                                        // from 1 onward are handled as FAIL codes. In every other
                                        // case execution falls through to the flag checks.
                                        if (AISGComm.msg_in.payload[paramLength-1]==0x0B)
                                        {
                                            //FAIL
                                            for (int i = paramLength; i < AISGComm.msg_in.payload.Length; i++)
                                            {
                                                if (!AISGComm.RETCODE.FAIL_Retcode.validFailRetCodeWithProcedure(AISGComm.msg_in.payload[i], Command))
                                                {
                                                    testResult.UpdateResult(Output.LogTest.Error("Invalid FAIL Retcode: 0x" + Utils.GetHexString(AISGComm.msg_in.payload[i])));
                                                    break;
                                                }

                                                testResult.UpdateResult(Output.LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr)));
                                                if (AISGComm.msg_in.payload[i] == 14 || AISGComm.msg_in.payload[i] == 0x0f)
                                                {
                                                    subunitundertest.Information.Calibrated = false;
                                                }
                                            }
                                            return testResult;
                                        }
                                    }
                                   

                                }
                            }

                            //No reasonable testResult, check the error bit flag to see whats up
                            if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, AISGComm.BIT_FLAG_ACK_NO))
                            {
                                // Reached by a completed reply whose return code was not
                                // recognized and by any reply that did not pass the completion
                                // check; each mismatch flag adds its own error.
                                testResult.UpdateResult(Output.LogTest.Error("Invalid ACK Number."));
                            }

                            if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, AISGComm.BIT_FLAG_SEQ_NO))
                            {
                                testResult.UpdateResult(Output.LogTest.Error("Invalid SEQ Number."));
                            }

                            if (AISGComm.CheckErrorInDecodeMsgInResult(msgInDecodeCode, AISGComm.BIT_FLAG_EP))
                            {
                                testResult.UpdateResult(Output.LogTest.Error("Invalid EP."));
                            }

                            return testResult;
                        }
                    }
                    else if (AISGComm.msg_in.frameType == AISGComm.FRAME_SUPERVISORY)
                    {
                        //device busy? Respond with a receiver ready
                        if (((device.SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
                        {
                            // A supervisory acknowledgement of SeqNo + 1 means the device is still
                            // working. Any other ackNo falls through and passes with Busy
                            // unchanged.
                            device.Busy = true;
                            return testResult;
                        }
                    }
                    else if (AISGComm.msg_in.frameType == AISGComm.FRAME_UNUMBERED)
                    {
                        // An unnumbered reply marks the device Disconnected.
                        device.Disconnected = true;
                        testResult.UpdateResult(Output.LogTest.Error("Device disconnected."));
                        return testResult;
                    }
                }
                else
                {
                    //messageGarbled = TRUE
                    if (AISGComm.aisg_no_reply)
                    {
                        testResult.UpdateResult(Output.LogTest.Error("Device No Reply."));
                    }

                    if (AISGComm.messageGarbled)
                    {
                        testResult.UpdateResult(Output.LogTest.Error("Device Message Garbled."));
                    }
                }

            }
            else
            {
                //aisg_no_reply = TRUE
                if (AISGComm.aisg_no_reply)
                {
                    // No reply arrived within the 500 ms wait.
                    testResult.UpdateResult(Output.LogTest.Error("Device No Reply."));
                }

                if (AISGComm.messageGarbled)
                {
                    testResult.UpdateResult(Output.LogTest.Error("Device Message Garbled."));
                }
            }

            return testResult;

        }
        #endregion
        #region AISG20&factory Private Common Functions 

        /// <summary>
        /// Maps a command code to the busy-polling budget, in milliseconds, that SendVendorCommand
        /// and SendAISGCommand use.
        /// </summary>
        private static long ActionCompleteTimeOut(byte ep)
        {
            switch (ep)
            {
                case 10:
                case 49:
                case 51:
                case 128:
                case 129:
                case AISGComm.EP.FAST_SET_TILT:
                case AISGComm.EP.VENDOR_DOFACTORYCALIBRATION:
                case AISGComm.EP.SET_POSITION:
                case AISGComm.EP.FIND_RANGE:
                case AISGComm.EP.VENDOR_RUN_MOTOR:
                case AISGComm.EP.VENDOR_SET_INDEX_INDEX:
                case AISGComm.EP.VENDOR_ACCELROMETER_CALIBRATE:
                    //calibration and motor movement commands
                    return 600000; //10 minutes
                // The life-counter read gets 4000 ms, twice the default.
                case AISGComm.EP.VENDOR_GET_LIVE_COUNTERS:
                    //multi-motor requires a longer timeout
                    return 4000;
                default:
                    return 2000; //2 seconds
            }
        }

        /// <summary>
        /// Per-frame reply wait, used only by SendVendorCommandScript; SendAISGCommandScript uses a
        /// fixed 500 ms.
        /// </summary>
        private static int GetCommandResponseTimeOut(byte ep)
        {
            switch (ep)
            {
                //Special handling for Lifetime counter creates long responses, requires longer timeout wait for response on the 
                // CRET 3c2 MRET device.
                case AISGComm.EP.VENDOR_GET_LIVE_COUNTERS:
                    // 1200 ms for the life-counter read and 500 ms for every other code.
                    return 1200;
                default:
                    return 500;
            }
        }

        /// <summary>
        /// True for the four codes whose request carries subunit.TargetFieldNo after any subunit
        /// number; only used when a new frame is built.
        /// </summary>
        private static bool IsSetAndGetDeviceDataCommand(byte ep)
        {
            switch (ep)
            {
                case 14:
                case 15:
                case 131:
                case 132:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Lists the codes that address one motor or subunit. In the vendor path, a listed code
        /// appends the motor number (except for the two set-antenna codes), moves the return code
        /// from octet 3 to 4 and enables the motor echo check. In the AISG path, it appends the
        /// subunit number for MRET devices and checks the echo in octet 0.
        /// </summary>
        private static bool CommandNeedSubunitNr(byte ep)
        {
            bool bRet = false;

            switch (ep)
            {
                case AISGComm.EP.VENDOR_GET_LIVE_COUNTERS:
                case AISGComm.EP.VENDORSPECIFIC_GET_TEMP_COUNTERS:
                case 128:
                case 129:
                case 130:
                case 131:
                case 132:
                case 134:
                case 135:
                case AISGComm.EP.GET_ANTENNA_INFO:
                case AISGComm.EP.VENDOR_SET_ANTENNA_DATA:
                case AISGComm.EP.VENDOR_GET_ANTENNA_TABLE:
                case AISGComm.EP.VENDOR_SET_ANTENNA_TABLE:
                case AISGComm.EP.FAST_SET_TILT:
                case AISGComm.EP.VENDOR_DOFACTORYCALIBRATION:
                case AISGComm.EP.VENDOR_GET_CALIBRAIONTABLE:
                case 210:
                case AISGComm.EP.VENDOR_GET_SENSOR_POSITION:
                case AISGComm.EP.SET_POSITION:
                case AISGComm.EP.FIND_RANGE:
                case AISGComm.EP.VENDOR_GET_MOTOR_STATISTICS:
                    bRet = true;
                    break;
                default:
                    bRet = false;
                    break;
            }

            return bRet;
        }
        #endregion

        #region Common AISG 2.0 and RET_Tool Command Scripts
        /// <summary>
        /// Reads equipment data through SendAISGCommand. This sets device.ProdNr and
        /// dut.Information.ProductType, which the later product-number checks depend on.
        /// </summary>
        public static Global.TestResult getInfo(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            Global.TestResult testResult = SendAISGCommand(scriptArgs, AISGComm.EP.GetEquipmentData);
            return testResult;
        }


        /// <summary>
        /// SetPosition for CRET and MRET
        /// </summary>
        public static Global.TestResult SetPosition(List<object> args)
        {
            // Runs one step of a sensor-position move per call, driven by dut.ProcessingStatus.
            // ReadyForTesting reads temperature and life counters, picks the next target from
            // MovingRange, takes idle telemetry and encoder snapshots, and sends SET_POSITION.
            // Moving polls the running move, takes active telemetry once after 15 s and enforces
            // dut.TimeoutSec. Stop reads life counters, motor statistics and the encoder again.
            // The finally block records the move and increments TestedMovements whenever the
            // status ends at Stop.
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];

            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            // After the range setup these hold the upper and lower sensor targets used by the
            // modes below.
            uint maxExtendedSensor = 0;
            uint maxRetractedSensor = 0;
            uint randomPosition = 0;

            Device device = null;
            DUT dut = null;
            Subunit subunit = null;

            try
            {
                // If no DUT matches, the subunit loop throws inside the try. The catch logs it,
                // and the finally finds subunit still null and does nothing else.
                foreach (DUT d in scriptArgs.system.DUTs)
                {
                    if (d.Information.DeviceID == scriptArgs.DeviceID)
                    {
                        dut = d;
                        break;
                    }
                }

                foreach (Subunit s in dut.Subunits)
                {
                    if (s.Information.SubunitNr == scriptArgs.SubunitNr)
                    {
                        subunit = s;
                        // Reset on every call, so after a stop it holds only the trace gathered by
                        // the call that stopped.
                        subunit.FailedAISGTrace = string.Empty;
                        break;
                    }
                }

                // A missing subunit is logged and the method returns; the finally block skips its
                // subunit steps.
                if (subunit == null)
                {
                    testResult.AddResult(Output.LogTest.Error("Subunit " + scriptArgs.SubunitNr + " is null"));
                    return testResult;
                }

                string traceInfo = string.Empty;
                // The Ready branch starts a new move. A call made while the status is already Stop
                // skips both branches and runs the Stop block and the finally again.
                if (dut.ProcessingStatus == enumProcessingStatus.ReadyForTesting)
                {
                    testResult.UpdateResult(testPrerequisites(ref device, scriptArgs.DeviceID));
                    if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                    {
                        Global.TestResult result = new Global.TestResult();
                       

                        if (device != null && dut != null && subunit != null)
                        {
                            // The parser stores the temperature reply on the subunit; its result
                            // is not merged here.
                            SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_TEMPERATURE);
                            if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                            {
                                // The life-counter read fills subunit.MotorJamRetries; if it
                                // fails, the device is polled again through the shared poller.
                                result = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_LIVE_COUNTERS);
                                if (result.status != Global.TestResult.enumTestStatus.Pass)
                                {
                                    AISGPoller.getSharedInstance().pollDevice(device);//restore the poll if get lifecounter failed.
                                }
                            }

                            //set moto jam retries
                            subunit.Information.MotorJamRetriesBefore = subunit.MotorJamRetries;
                        }

                        //------------------------------------------------------

                        subunit.TargetPosition = 0;
                        // Snapshots and end flags are cleared so the records of this move hold
                        // only values gathered during it.
                        dut.ActiveTelemetry.Clear();
                        dut.IdleTelemetry.Clear();
                        dut.EncoderBefore.Clear();
                        dut.EncoderAfter.Clear();
                        subunit.MovedToEndPosition = false;
                        dut.MovedToEndPosition = false;

                        //Init variables to calculate the test value
                        Random ran = new Random();
                        // Random sensor target between the two ends, whichever is lower.
                        // Random.Next excludes the upper bound, so ends of 200 and 3800 give 200
                        // to 3799; equal ends give that value.
                        randomPosition = (uint)ran.Next((int)Math.Min(subunit.Information.MaxExtendedSensorPosition, subunit.Information.MaxRetractedSensorPosition), (int)Math.Max(subunit.Information.MaxExtendedSensorPosition, subunit.Information.MaxRetractedSensorPosition));

                        if (subunit.TestParam.MovingRange.ToUpper() == "CUSTOM")
                        {
                            // TempNum1 is the higher end and TempNum2 the lower. CustomMax is used
                            // only when it lies above the lower end and at or below the higher;
                            // CustomMin only when it lies at or above the lower and below the
                            // higher. With ends of 200 and 3800, a CustomMax of 5000 becomes 3800
                            // and a CustomMin of 500 stays 500.
                            uint TempNum1 = subunit.Information.MaxExtendedSensorPosition > subunit.Information.MaxRetractedSensorPosition ? subunit.Information.MaxExtendedSensorPosition : subunit.Information.MaxRetractedSensorPosition;
                            uint TempNum2 = (subunit.Information.MaxExtendedSensorPosition > subunit.Information.MaxRetractedSensorPosition ? subunit.Information.MaxRetractedSensorPosition : subunit.Information.MaxExtendedSensorPosition);

                            maxExtendedSensor = (subunit.TestParam.CustomMax <= TempNum1 && subunit.TestParam.CustomMax > TempNum2) ? subunit.TestParam.CustomMax : TempNum1;
                            maxRetractedSensor = (subunit.TestParam.CustomMin < TempNum1 && subunit.TestParam.CustomMin >= TempNum2) ? subunit.TestParam.CustomMin : TempNum2;
                        }
                        else
                        {
                            // Without CUSTOM, the device ends are used in whatever order the
                            // device reported them.
                            maxExtendedSensor = subunit.Information.MaxExtendedSensorPosition;
                            maxRetractedSensor = subunit.Information.MaxRetractedSensorPosition;
                        }



                        switch (subunit.TestParam.MovingRange.ToUpper())
                        {
                            case "RANDOM":
                                // RANDOM uses the random target when TestedMovements is even. When
                                // it is odd, it goes to the end named by EndOfPosition (MIN, MAX
                                // or SPECIFIED) and flags the end as reached. Any other
                                // EndOfPosition keeps the random target but still sets the flags.
                                subunit.TargetPosition = randomPosition;

                                if ((subunit.TestedMovements) % 2 == 1)
                                {
                                    switch (subunit.TestParam.EndOfPosition.ToUpper())
                                    {
                                        case "MIN":
                                            //the end target should be the same with the after find range position
                                            subunit.TargetPosition = maxRetractedSensor;
                                            break;
                                        case "MAX":
                                            //the end target should be the same with the after find range position
                                            subunit.TargetPosition = maxExtendedSensor;
                                            break;
                                        case "SPECIFIED":
                                            subunit.TargetPosition = subunit.TestParam.EndValue;
                                            break;
                                        default:
                                            break;
                                    }

                                    subunit.MovedToEndPosition = true;
                                    dut.MovedToEndPosition = true;
                                }

                                break;
                            case "STEP":
                                uint temp = 0;

                                // Sensor counts per step, scaled by 10 over the tilt range. With
                                // ends of 200 and 3800 and tilts of 0 and 120, step is 3600 * 10 /
                                // 120 = 300. Equal MaxTilt and MinTilt divide by zero; the
                                // exception is caught and the move fails.
                                uint step = ((maxExtendedSensor - maxRetractedSensor) * 10) / (subunit.Information.MaxTilt - subunit.Information.MinTilt);
                                if (subunit.MoveToMax == true)
                                {
                                    // Moving up: if one more step reaches or passes the upper end,
                                    // the target is that end and the direction reverses. At 3600
                                    // with a step of 300, 3900 >= 3800, so the target is 3800 and
                                    // MoveToMax becomes false.
                                    if (((subunit.Information.CurrentSensorPosition + step) >= maxExtendedSensor))
                                    {
                                        temp = maxExtendedSensor;
                                        subunit.MoveToMax = false;

                                        // The end flags are set at the top end unless
                                        // EndOfPosition asks for MIN, in which case the walk
                                        // carries on back down.
                                        if (!subunit.TestParam.EndOfPosition.ToUpper().Contains("MIN"))
                                        {
                                            subunit.MovedToEndPosition = true;
                                            dut.MovedToEndPosition = true;
                                        }
                                    }
                                    else
                                        temp = subunit.Information.CurrentSensorPosition + step;
                                }
                                else
                                {
                                    // The unsigned subtraction wraps when the position is below
                                    // the step, and the int cast turns the wrapped value negative,
                                    // so the clamp still applies. At 100 with a step of 300 the
                                    // result is -200, which is <= the lower end.
                                    if (((int)(subunit.Information.CurrentSensorPosition - step) <= maxRetractedSensor))
                                    {
                                        temp = maxRetractedSensor;
                                        subunit.MoveToMax = true;

                                        // At the bottom end the flags are set unless EndOfPosition
                                        // asks for MAX.
                                        if (!subunit.TestParam.EndOfPosition.ToUpper().Contains("MAX"))
                                        {
                                            subunit.MovedToEndPosition = true;
                                            dut.MovedToEndPosition = true;
                                        }
                                    }
                                    else
                                        temp = subunit.Information.CurrentSensorPosition - step;
                                }

                                subunit.TargetPosition = temp;

                                break;
                            case "CUSTOM":
                            default:

                                // CUSTOM and any other mode alternate between the ends: odd
                                // TestedMovements goes to the upper target, even to the lower. At
                                // the upper end the end flags are set when EndOfPosition contains
                                // MAX or NONE; SPECIFIED replaces the target with EndValue and
                                // also sets them.
                                if ((subunit.TestedMovements) % 2 == 1)
                                {
                                    subunit.TargetPosition = maxExtendedSensor;
                                    if (subunit.TestParam.EndOfPosition.ToUpper().Contains("MAX") || subunit.TestParam.EndOfPosition.ToUpper().Contains("NONE"))
                                    {
                                        subunit.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                    else if (subunit.TestParam.EndOfPosition.ToUpper().Contains("SPECIFIED"))
                                    {
                                        subunit.TargetPosition = subunit.TestParam.EndValue;
                                        subunit.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                }
                                else
                                {
                                    subunit.TargetPosition = maxRetractedSensor;
                                    // At the lower end the flags are set for MIN or NONE.
                                    if (subunit.TestParam.EndOfPosition.ToUpper().Contains("MIN") || subunit.TestParam.EndOfPosition.ToUpper().Contains("NONE"))
                                    {
                                        subunit.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                }
                                break;
                        }

                        //get idle voltages etc...
                        result = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_TELEMETRY);
                        // Idle telemetry is captured before the move starts. A failed read leaves
                        // the cleared snapshot and does not fail the move.
                        if (result.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            dut.IdleTelemetry.AISG1Volt = dut.Information.Telemetry.AISG1Volt;
                            dut.IdleTelemetry.Current = dut.Information.Telemetry.Current;
                            dut.IdleTelemetry.OrdVolt = dut.Information.Telemetry.OrdVolt;
                            dut.IdleTelemetry.ProtocolMode = dut.Information.Telemetry.ProtocolMode;
                            dut.IdleTelemetry.Temp = dut.Information.Telemetry.Temp;
                        }

                        // Arms the one-time active telemetry read that the Moving branch takes 15
                        // s after the start.
                        dut.MeasActiveTelemetry = true;

                        // Encoder statistics are read only for the product family with encoder
                        // support, and not for the excluded model. A bad encoder status fails the
                        // move before any command is sent.
                        if (!device.ProdNr.ToUpper().ToUpper().Contains("COMMRET2S"))
                        {
                            if ((device.ProdNr.ToUpper().Contains("COMMRET2") || device.ProdNr.ToUpper().Contains("COMMRET3")) && device.SupportedEncoder())
                            {
                                result = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_ENCODER_STATISTICS);
                                if (result.status == Global.TestResult.enumTestStatus.Fail)
                                    testResult.UpdateResult(result);
                                else
                                {

                                    dut.EncoderBefore.AbsolutePosition = dut.Information.Encoder.AbsolutePosition;
                                    dut.EncoderBefore.DirectionSetting = dut.Information.Encoder.DirectionSetting;
                                    dut.EncoderBefore.RelativePosition = dut.Information.Encoder.RelativePosition;
                                    dut.EncoderBefore.Status = dut.Information.Encoder.Status;
                                    dut.EncoderBefore.ZeroPositionReading = dut.Information.Encoder.ZeroPositionReading;
                                    result = CheckEncoderStatisticsStatus(dut.EncoderBefore);
                                    if (result.status == Global.TestResult.enumTestStatus.Fail)
                                        testResult.UpdateResult(result);

                                }
                            }
                        }

                        //-------------------------------------------------------


                        if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            Global.TestResult r = new Global.TestResult();
                          
                            // Start time for the 15 s telemetry delay and for the dut.TimeoutSec
                            // limit.
                            dut.MoveStartTime = DateTime.Now;

                          

                            // The target as two little-endian octets: 3800 (0x0ED8) becomes {0xD8,
                            // 0x0E}. Bits above 16 are dropped.
                            dut.DeliveryParam = new List<byte>()
                            { (byte)((subunit.TargetPosition)&255),(byte)(((subunit.TargetPosition)>>8)&255)
                        }.ToArray();

                          
                            // Multi true saves this frame on the subunit, so the Moving branch can
                            // keep polling it after other commands have been sent.
                            testResult.UpdateResult(SendVendorCommandScript(device, dut, subunit, AISGComm.EP.SET_POSITION, ref traceInfo, true));


                        }

                        // A failure, or a device that is not busy after the first reply, stops at
                        // once; otherwise the next call enters the Moving branch.
                        if (testResult.status == Global.TestResult.enumTestStatus.Fail || !device.Busy)
                        {
                            if (traceInfo != null && traceInfo != string.Empty)
                                subunit.FailedAISGTrace += traceInfo;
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
                    // The prerequisite check sends no poll and no reconnect here, so only the
                    // frames below are sent.
                    testResult.UpdateResult(testPrerequisitesNoPolling(ref device, scriptArgs.DeviceID));

                    if (testResult.status == Global.TestResult.enumTestStatus.Pass && ((DateTime.Now - dut.MoveStartTime).TotalSeconds >= 15 && dut.MeasActiveTelemetry))
                    {
                        // Busy is cleared so InsertVendorCommandInProcessing sends a new telemetry
                        // frame instead of a poll. It is set again afterwards so the next
                        // SET_POSITION call polls the running move. MeasActiveTelemetry is cleared
                        // after the read, so this happens once per move.
                        device.Busy = false;
                        //get Active voltages etc...
                        Global.TestResult r = InsertVendorCommandInProcessing(device, dut, subunit, AISGComm.EP.VENDOR_GET_TELEMETRY);
                        if (r.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            dut.ActiveTelemetry.AISG1Volt = dut.Information.Telemetry.AISG1Volt;
                            dut.ActiveTelemetry.Current = dut.Information.Telemetry.Current;
                            dut.ActiveTelemetry.OrdVolt = dut.Information.Telemetry.OrdVolt;
                            dut.ActiveTelemetry.ProtocolMode = dut.Information.Telemetry.ProtocolMode;
                            dut.ActiveTelemetry.Temp = dut.Information.Telemetry.Temp;
                        }
                        device.Busy = true;

                        dut.MeasActiveTelemetry = false;
                    }

                    if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                    {
                        Global.TestResult r = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                        // Up to three polls: the first two "Device No Reply" failures are replaced
                        // by Pass and retried at once. A third such failure, or any other result,
                        // is kept.
                        for (int i = 0; i < 3; i++)
                        {
                            r = SendVendorCommandScript(device, dut, subunit, AISGComm.EP.SET_POSITION, ref traceInfo, true);
                            if (r.status == Global.TestResult.enumTestStatus.Fail && r.results.Contains("Device No Reply") && i < 2)
                                r = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                            else
                                break;
                        }

                        testResult.UpdateResult(r);

                        // Regardless of the busy replies, the move fails once it has run longer
                        // than dut.TimeoutSec seconds.
                        if ((DateTime.Now - dut.MoveStartTime).TotalSeconds > dut.TimeoutSec)
                        {
                            Global.TestResult temp = new Global.TestResult(Global.TestResult.enumTestStatus.Fail, "Response Time Out.");
                            testResult.UpdateResult(temp);
                        }
                    }

                    // A finished move (the device is no longer busy) or a failure stops; otherwise
                    // the status stays Moving for the next call.
                    if (testResult.status == Global.TestResult.enumTestStatus.Fail || !device.Busy)
                    {
                        if (traceInfo != null && traceInfo != string.Empty)
                            subunit.FailedAISGTrace += traceInfo;
                        dut.ProcessingStatus = enumProcessingStatus.Stop;
                    }
                    else
                    {
                        dut.ProcessingStatus = enumProcessingStatus.Moving;
                    }

                }

                if (dut.ProcessingStatus == enumProcessingStatus.Stop)
                {
                    // After a stop, the post-move reads run for every model except the one
                    // excluded by product number.
                    if (!device.ProdNr.ToUpper().ToUpper().Contains("COMMRET2S"))
                    {
                        Global.TestResult r;

                        // This check uses dut.Information.ProductType while the others use
                        // device.ProdNr; getInfo sets both to the same text.
                        if (dut.Information.ProductType.ToUpper().Contains("COMMRET2") || dut.Information.ProductType.ToUpper().Contains("COMMRET3"))
                        {
                            if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                            {
                                // Read only after a passing move; it updates MotorJamRetries for
                                // the After value.
                                r = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_LIVE_COUNTERS);
                                if (r.status != Global.TestResult.enumTestStatus.Pass)
                                {
                                    AISGPoller.getSharedInstance().pollDevice(device);//restore the poll if get lifecounter failed.
                                }
                            }
                            //set moto jam retries
                            subunit.Information.MotorJamRetriesAfter = subunit.MotorJamRetries;
                        }

                        // Motor statistics refresh CurrentTilt, CurrentSensorPosition and both
                        // range ends, which the next STEP move starts from.
                        r = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_MOTOR_STATISTICS);
                        if (r.status == Global.TestResult.enumTestStatus.Fail)
                            testResult.UpdateResult(r);

                        if ((device.ProdNr.ToUpper().Contains("COMMRET2") || device.ProdNr.ToUpper().Contains("COMMRET3")) && device.SupportedEncoder())
                        {
                            r = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_ENCODER_STATISTICS);
                            if (r.status == Global.TestResult.enumTestStatus.Fail)
                                testResult.UpdateResult(r);
                            else
                            {
                                dut.EncoderAfter.AbsolutePosition = dut.Information.Encoder.AbsolutePosition;
                                dut.EncoderAfter.DirectionSetting = dut.Information.Encoder.DirectionSetting;
                                dut.EncoderAfter.RelativePosition = dut.Information.Encoder.RelativePosition;
                                dut.EncoderAfter.Status = dut.Information.Encoder.Status;
                                dut.EncoderAfter.ZeroPositionReading = dut.Information.Encoder.ZeroPositionReading;
                                r = CheckEncoderStatisticsStatus(dut.EncoderAfter);
                                if (r.status == Global.TestResult.enumTestStatus.Fail)
                                    testResult.UpdateResult(r);

                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception above becomes a logged failure, and the finally block still runs.
                testResult.UpdateResult(Output.LogTest.Error(e.Message));
            }
            finally
            {
                // On failure, STEP mode sets both end flags, the temperature counters are
                // refreshed into TemporaryMovementCouters for the record, the AISG trace is saved,
                // and the status is forced to Stop.
                if (subunit != null && testResult.status == Global.TestResult.enumTestStatus.Fail)
                {
                    if (subunit.TestParam.MovingRange.ToUpper() == "STEP")
                    {
                        subunit.MovedToEndPosition = true;
                        dut.MovedToEndPosition = true;
                    }
                    subunit.TemporaryMovementCouters = string.Empty;
                    if (dut.Information.ProductType.ToUpper().Contains("COMMRET") && !dut.Information.ProductType.ToUpper().Contains("COMMRET2S"))
                    {
                        if (device != null && !device.NotResponding && !device.Disconnected && dut != null && subunit != null)
                        {
                            // Refills the counters just cleared, but only while the device still
                            // answers; AddedTestRecord then copies them into the failed record.
                            SendVendorCommand(scriptArgs, AISGComm.EP.VENDORSPECIFIC_GET_TEMP_COUNTERS);
                        }

                        SaveAISGTrace();
                    }

                    // With FailureLogOnly set, failures are recorded here; the block below records
                    // only when it is not set. Each stopped move therefore gets one record either
                    // way, and passing moves get none under FailureLogOnly.
                    if (Global.globalSettings.FailureLogOnly)
                    {
                        AddedTestRecord(scriptArgs.system, dut, subunit, testResult);
                        AddTelemRecord(scriptArgs.system, dut, subunit, testResult);
                    }
                    dut.ProcessingStatus = enumProcessingStatus.Stop;
                }


                // Every stop, passing or failing, stamps MoveEndTime and advances TestedMovements,
                // which drives the odd/even target choice of the next move.
                if (subunit != null && dut.ProcessingStatus == enumProcessingStatus.Stop)
                {
                    if (!Global.globalSettings.FailureLogOnly)
                    {
                        AddedTestRecord(scriptArgs.system, dut, subunit, testResult);
                        AddTelemRecord(scriptArgs.system, dut, subunit, testResult);
                    }
                    dut.MoveEndTime = DateTime.Now;
                    subunit.TestedMovements += 1;
                }
            }

            return testResult;




        }


        /// <summary>
        /// FastSetTilt for CRET and MRET
        /// Max Step is 10 degree, calculate from min/max rotating angle
        /// </summary>
        public static Global.TestResult FastSetTilt(List<object> args)
        {

            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];

            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);



            uint maxTilt = 0;

            uint minTilt = 0;

            uint randomTilt = 0;


            RETSystem system = null;
            Device device = null;
            DUT dut = null;
            Subunit subunit = null;
            try
            {

                foreach (DUT d in scriptArgs.system.DUTs)
                {
                    if (d.Information.DeviceID == scriptArgs.DeviceID)
                    {
                        dut = d;
                        break;
                    }
                }

                foreach (Subunit s in dut.Subunits)
                {
                    if (s.Information.SubunitNr == scriptArgs.SubunitNr)
                    {
                        subunit = s;
                        subunit.FailedAISGTrace = string.Empty;
                        break;
                    }
                }

                if (subunit == null)
                {
                    testResult.AddResult(Output.LogTest.Error("Subunit " + scriptArgs.SubunitNr + " is null"));
                    return testResult;
                }

                string traceInfo = string.Empty;

                if (dut.ProcessingStatus == enumProcessingStatus.ReadyForTesting)
                {
                    testResult.UpdateResult(testPrerequisites(ref device, scriptArgs.DeviceID));

                    if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                    {
                        Global.TestResult result = new Global.TestResult();
                        if (device != null && dut != null && subunit != null)
                        {
                            SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_TEMPERATURE);
                            if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                            {
                                result = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_LIVE_COUNTERS);
                                if (result.status != Global.TestResult.enumTestStatus.Pass)
                                {
                                    AISGPoller.getSharedInstance().pollDevice(device);//restore the poll if get lifecounter failed.
                                }
                            }

                            //set moto jam retries
                            subunit.Information.MotorJamRetriesBefore = subunit.MotorJamRetries;
                        }

                        //------------------------------------------------------
                        
                        subunit.TargetPosition = 0;
                        dut.ActiveTelemetry.Clear();
                        dut.IdleTelemetry.Clear();
                        dut.EncoderBefore.Clear();
                        dut.EncoderAfter.Clear();
                        subunit.MovedToEndPosition = false;
                        dut.MovedToEndPosition = false;

                        //Init variables to calculate the test value
                        Random ran = new Random();
                        randomTilt = (uint)ran.Next((int)subunit.Information.MinTilt, (int)subunit.Information.MaxTilt);

                        if (subunit.TestParam.MovingRange.ToUpper() == "CUSTOM")
                        {
                            maxTilt = (subunit.TestParam.CustomMax <= subunit.Information.MaxTilt && subunit.TestParam.CustomMax > subunit.Information.MinTilt ? subunit.TestParam.CustomMax : subunit.Information.MaxTilt);
                            minTilt = (subunit.TestParam.CustomMin < subunit.Information.MaxTilt && subunit.TestParam.CustomMin >= subunit.Information.MinTilt ? subunit.TestParam.CustomMin : subunit.Information.MinTilt);
                        }
                        else
                        {
                            maxTilt = subunit.Information.MaxTilt;
                            minTilt = subunit.Information.MinTilt;
                        }


                        switch (subunit.TestParam.MovingRange.ToUpper())
                        {
                            case "RANDOM":
                                subunit.TargetPosition = randomTilt;

                                if ((subunit.TestedMovements) % 2 == 1)
                                {
                                    switch (subunit.TestParam.EndOfPosition.ToUpper())
                                    {
                                        case "MIN":
                                            //the end target should be the same with the after find range position
                                            subunit.TargetPosition = minTilt;
                                            break;
                                        case "MAX":
                                            //the end target should be the same with the after find range position
                                            subunit.TargetPosition = maxTilt;
                                            break;
                                        case "SPECIFIED":
                                            subunit.TargetPosition = subunit.TestParam.EndValue;
                                            break;
                                        default:
                                            break;
                                    }

                                    subunit.MovedToEndPosition = true;
                                    dut.MovedToEndPosition = true;
                                }

                                break;
                            case "STEP":
                                uint temp = 0;

                                //stepTilt is fixed at 10
                                uint stepTilt = 10;


                                if (subunit.MoveToMax == true)
                                {
                                    if (((subunit.Information.CurrentTilt + (UInt32)stepTilt) >= maxTilt))
                                    {
                                        temp = maxTilt;
                                        subunit.MoveToMax = false;

                                        if (!subunit.TestParam.EndOfPosition.ToUpper().Contains("MIN"))
                                        {
                                            subunit.MovedToEndPosition = true;
                                            dut.MovedToEndPosition = true;
                                        }
                                    }
                                    else
                                        temp = subunit.Information.CurrentTilt + (UInt32)stepTilt;
                                }
                                else
                                {
                                    if (((int)(subunit.Information.CurrentTilt - (UInt32)stepTilt) <= minTilt))
                                    {
                                        temp = minTilt;
                                        subunit.MoveToMax = true;

                                        if (!subunit.TestParam.EndOfPosition.ToUpper().Contains("MAX"))
                                        {
                                            subunit.MovedToEndPosition = true;
                                            dut.MovedToEndPosition = true;
                                        }
                                    }
                                    else
                                        temp = subunit.Information.CurrentTilt - (UInt32)stepTilt;
                                }

                                subunit.TargetPosition = temp;

                                break;
                            case "CUSTOM":
                                if ((subunit.TestedMovements) % 2 == 1)
                                {
                                    subunit.TargetPosition = maxTilt;
                                    if (subunit.TestParam.EndOfPosition.ToUpper().Contains("MAX"))
                                    {
                                        subunit.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                }
                                else
                                {
                                    subunit.TargetPosition = minTilt;
                                    if (subunit.TestParam.EndOfPosition.ToUpper().Contains("MIN"))
                                    {
                                        subunit.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                }
                                break;
                            default:

                                if ((subunit.TestedMovements) % 2 == 1)
                                {
                                    subunit.TargetPosition = maxTilt;
                                    if (subunit.TestParam.EndOfPosition.ToUpper().Contains("MAX"))
                                    {
                                        subunit.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                }
                                else
                                {
                                    subunit.TargetPosition = minTilt;
                                    if (subunit.TestParam.EndOfPosition.ToUpper().Contains("MIN"))
                                    {
                                        subunit.MovedToEndPosition = true;
                                        dut.MovedToEndPosition = true;
                                    }
                                }
                                break;
                        }


                        //-------------------------------------------------------
                        //get idle voltages etc...
                        result = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_TELEMETRY);
                        if (result.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            dut.IdleTelemetry.AISG1Volt = dut.Information.Telemetry.AISG1Volt;
                            dut.IdleTelemetry.Current = dut.Information.Telemetry.Current;
                            dut.IdleTelemetry.OrdVolt = dut.Information.Telemetry.OrdVolt;
                            dut.IdleTelemetry.ProtocolMode = dut.Information.Telemetry.ProtocolMode;
                            dut.IdleTelemetry.Temp = dut.Information.Telemetry.Temp;
                        }


                        dut.MeasActiveTelemetry = true;

                        if ((device.ProdNr.ToUpper().Contains("COMMRET2") || device.ProdNr.ToUpper().Contains("COMMRET3")) && device.SupportedEncoder())
                        {
                            result = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_ENCODER_STATISTICS);
                            if (result.status == Global.TestResult.enumTestStatus.Fail)
                                testResult.UpdateResult(result);
                            else
                            {
                                dut.EncoderBefore.AbsolutePosition = dut.Information.Encoder.AbsolutePosition;
                                dut.EncoderBefore.DirectionSetting = dut.Information.Encoder.DirectionSetting;
                                dut.EncoderBefore.RelativePosition = dut.Information.Encoder.RelativePosition;
                                dut.EncoderBefore.Status = dut.Information.Encoder.Status;
                                dut.EncoderBefore.ZeroPositionReading = dut.Information.Encoder.ZeroPositionReading;
                                result = CheckEncoderStatisticsStatus(dut.EncoderBefore);
                                if (result.status == Global.TestResult.enumTestStatus.Fail)
                                    testResult.UpdateResult(result);
                            }

                        }
                        //-------------------------------------------------------


                        if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            Global.TestResult r = new Global.TestResult();
                            dut.MoveStartTime = DateTime.Now;
                            dut.DeliveryParam = new List<byte>()
                                {(byte)(subunit.TestParam.IndexMotorSpeed),   //Index_Motor_Speed
                             (byte)(subunit.TestParam.DriveMotorSpeed),     //Drive_Motor_Speed
                             (byte)((subunit.TargetPosition)&255),   //Tilt_Low                                
                              (byte) (((subunit.TargetPosition)>>8)&255) //Tilt_High
                                }.ToArray();


                            testResult.UpdateResult(SendVendorCommandScript(device, dut, subunit, AISGComm.EP.FAST_SET_TILT, ref traceInfo, true));


                        }

                        if (testResult.status == Global.TestResult.enumTestStatus.Fail || !device.Busy)
                        {
                            if (traceInfo != null && traceInfo != string.Empty)
                                subunit.FailedAISGTrace += traceInfo;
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
                    testResult.UpdateResult(testPrerequisitesNoPolling(ref device, scriptArgs.DeviceID));

                    if (testResult.status == Global.TestResult.enumTestStatus.Pass && ((DateTime.Now - dut.MoveStartTime).TotalSeconds >= 15 && dut.MeasActiveTelemetry))
                    {
                        device.Busy = false;
                        //get Active voltages etc...
                        Global.TestResult r = InsertVendorCommandInProcessing(device, dut, subunit, AISGComm.EP.VENDOR_GET_TELEMETRY);
                        if (r.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            dut.ActiveTelemetry.AISG1Volt = dut.Information.Telemetry.AISG1Volt;
                            dut.ActiveTelemetry.Current = dut.Information.Telemetry.Current;
                            dut.ActiveTelemetry.OrdVolt = dut.Information.Telemetry.OrdVolt;
                            dut.ActiveTelemetry.ProtocolMode = dut.Information.Telemetry.ProtocolMode;
                            dut.ActiveTelemetry.Temp = dut.Information.Telemetry.Temp;
                        }
                        device.Busy = true;

                        dut.MeasActiveTelemetry = false;
                    }

                    if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                    {
                        Global.TestResult r = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                        for (int i = 0; i < 3; i++)
                        {
                            r = SendVendorCommandScript(device, dut, subunit, AISGComm.EP.FAST_SET_TILT, ref traceInfo, true);
                            if (r.status == Global.TestResult.enumTestStatus.Fail && r.results.Contains("Device No Reply") && i < 2)
                                r = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                            else
                                break;
                        }

                        testResult.UpdateResult(r);

                        if ((DateTime.Now - dut.MoveStartTime).TotalSeconds > dut.TimeoutSec)
                        {
                            Global.TestResult temp = new Global.TestResult(Global.TestResult.enumTestStatus.Fail, "Response Time Out.");
                            testResult.UpdateResult(temp);
                        }
                    }

                    if (testResult.status == Global.TestResult.enumTestStatus.Fail || !device.Busy)
                    {
                        if (traceInfo != null && traceInfo != string.Empty)
                            subunit.FailedAISGTrace += traceInfo;
                        dut.ProcessingStatus = enumProcessingStatus.Stop;
                    }
                    else
                    {
                        dut.ProcessingStatus = enumProcessingStatus.Moving;
                    }

                }

                if (dut.ProcessingStatus == enumProcessingStatus.Stop)
                {
                    Global.TestResult r;

                    if (dut.Information.ProductType.ToUpper().Contains("COMMRET2") || dut.Information.ProductType.ToUpper().Contains("COMMRET3"))
                    {
                        if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            r = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_LIVE_COUNTERS);
                            if (r.status != Global.TestResult.enumTestStatus.Pass)
                            {
                                AISGPoller.getSharedInstance().pollDevice(device);//restore the poll if get lifecounter failed.
                            }
                        }

                        //set moto jam retries
                        subunit.Information.MotorJamRetriesAfter = subunit.MotorJamRetries;
                    }

                    r = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_MOTOR_STATISTICS);
                    if (r.status == Global.TestResult.enumTestStatus.Fail)
                        testResult.UpdateResult(r);

                    if ((device.ProdNr.ToUpper().Contains("COMMRET2") || device.ProdNr.ToUpper().Contains("COMMRET3")) && device.SupportedEncoder())
                    {
                        r = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_ENCODER_STATISTICS);
                        if (r.status == Global.TestResult.enumTestStatus.Fail)
                            testResult.UpdateResult(r);
                        else
                        {
                            dut.EncoderAfter.AbsolutePosition = dut.Information.Encoder.AbsolutePosition;
                            dut.EncoderAfter.DirectionSetting = dut.Information.Encoder.DirectionSetting;
                            dut.EncoderAfter.RelativePosition = dut.Information.Encoder.RelativePosition;
                            dut.EncoderAfter.Status = dut.Information.Encoder.Status;
                            dut.EncoderAfter.ZeroPositionReading = dut.Information.Encoder.ZeroPositionReading;
                            r = CheckEncoderStatisticsStatus(dut.EncoderAfter);
                            if (r.status == Global.TestResult.enumTestStatus.Fail)
                                testResult.UpdateResult(r);

                        }
                    }


                }

            }
            catch (Exception e)
            {
                testResult.UpdateResult(Output.LogTest.Error(e.Message));
            }
            finally
            {
                if (subunit != null && testResult.status == Global.TestResult.enumTestStatus.Fail)
                {
                    if (subunit.TestParam.MovingRange.ToUpper() == "STEP")
                    {
                        subunit.MovedToEndPosition = true;
                        dut.MovedToEndPosition = true;
                    }
                    subunit.TemporaryMovementCouters = string.Empty;

                    if (dut.Information.ProductType.ToUpper().Contains("COMMRET") && !dut.Information.ProductType.ToUpper().Contains("COMMRET2S"))
                    {
                        if (device != null && !device.NotResponding && !device.Disconnected && dut != null && subunit != null)
                        {
                            SendVendorCommand(scriptArgs, AISGComm.EP.VENDORSPECIFIC_GET_TEMP_COUNTERS);
                        }

                        SaveAISGTrace();
                    }

                    if (Global.globalSettings.FailureLogOnly)
                        AddedTestRecord(scriptArgs.system, dut, subunit, testResult);
                    dut.ProcessingStatus = enumProcessingStatus.Stop;

                }


                if (subunit != null && dut.ProcessingStatus == enumProcessingStatus.Stop)
                {
                    if (!Global.globalSettings.FailureLogOnly)
                        AddedTestRecord(scriptArgs.system, dut, subunit, testResult);
                    dut.MoveEndTime = DateTime.Now;
                    subunit.TestedMovements += 1;
                }
            }

            return testResult;
        }

        /// <summary>
        /// FindRange for CRET and MRET
        /// </summary>
        public static Global.TestResult FindRange(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];

            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);

            DUT dut = null;
            Subunit subunit = null;

            foreach (DUT d in scriptArgs.system.DUTs)
            {
                if (d.Information.DeviceID == scriptArgs.DeviceID)
                {
                    dut = d;
                    break;
                }
            }

            foreach (Subunit s in dut.Subunits)
            {
                if (s.Information.SubunitNr == scriptArgs.SubunitNr)
                {
                    subunit = s;
                    subunit.FailedAISGTrace = string.Empty;
                    break;
                }
            }
            if (subunit == null)
            {
                testResult.AddResult(Output.LogTest.Error("Subunit " + scriptArgs.SubunitNr + " is null"));
                return testResult;
            }

            if (subunit.MovedToEndPosition && dut.MovedToEndPosition)
            {
                testResult = FindRange1(args);
            }
            else
            {
                testResult = SetEndPositionAfterFindRange(args);//Move to max or to min before FindRange1  
            }


            return testResult;
        }

        public static Global.TestResult SetEndPositionAfterFindRange(List<object> args) //Move to max or to min before FindRange1  
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];

            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            Device device = null;
            DUT dut = null;
            Subunit subunit = null;



            foreach (DUT d in scriptArgs.system.DUTs)
            {
                if (d.Information.DeviceID == scriptArgs.DeviceID)
                {
                    dut = d;
                    break;
                }
            }

            foreach (Subunit s in dut.Subunits)
            {
                if (s.Information.SubunitNr == scriptArgs.SubunitNr)
                {
                    subunit = s;
                    subunit.FailedAISGTrace = string.Empty;
                    break;
                }
            }

            if (subunit == null)
            {
                testResult.AddResult(Output.LogTest.Error("Subunit " + scriptArgs.SubunitNr + " is null"));
                return testResult;
            }

            try
            {
                string traceInfo = string.Empty;
                if (dut.ProcessingStatus == enumProcessingStatus.ReadyForTesting)
                {
                    testResult.UpdateResult(testPrerequisites(ref device, scriptArgs.DeviceID));
                    if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                    {

                        if (subunit.TestParam.EndOfPosition.ToUpper().Contains("MIN"))
                        {
                            if (subunit.TestParam.MovingRange.ToUpper() == "CUSTOM")
                                subunit.TargetPosition = subunit.TestParam.CustomMin;
                            else
                                subunit.TargetPosition = subunit.Information.MaxRetractedSensorPosition;
                        }
                        else if (subunit.TestParam.EndOfPosition.ToUpper().Contains("MAX"))
                        {
                            if (subunit.TestParam.MovingRange.ToUpper() == "CUSTOM")
                                subunit.TargetPosition = subunit.TestParam.CustomMax;
                            else
                                subunit.TargetPosition = subunit.Information.MaxExtendedSensorPosition;
                        }
                        else if (subunit.TestParam.EndOfPosition.ToUpper().Contains("SPECIFIED"))
                        {
                            subunit.TargetPosition = subunit.TestParam.EndValue;
                        }


                        if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            dut.MoveStartTime = DateTime.Now;

                            dut.DeliveryParam = new List<byte>()
                            { (byte)((subunit.TargetPosition)&255),(byte)(((subunit.TargetPosition)>>8)&255)
                        }.ToArray();

                            testResult.UpdateResult(SendVendorCommandScript(device, dut, subunit, AISGComm.EP.SET_POSITION, ref traceInfo, true));

                        }

                        if (testResult.status == Global.TestResult.enumTestStatus.Fail || !device.Busy)
                        {
                            if (traceInfo != null && traceInfo != string.Empty)
                                subunit.FailedAISGTrace += traceInfo;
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
                    testResult.UpdateResult(testPrerequisitesNoPolling(ref device, scriptArgs.DeviceID));

                    if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                    {
                        Global.TestResult r = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                        for (int i = 0; i < 3; i++)
                        {
                            r = SendVendorCommandScript(device, dut, subunit, AISGComm.EP.SET_POSITION, ref traceInfo, true);
                            if (r.status == Global.TestResult.enumTestStatus.Fail && r.results.Contains("Device No Reply") && i < 2)
                                r = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                            else
                                break;
                        }

                        testResult.UpdateResult(r);

                        if ((DateTime.Now - dut.MoveStartTime).TotalSeconds > dut.TimeoutSec)
                        {
                            Global.TestResult temp = new Global.TestResult(Global.TestResult.enumTestStatus.Fail, "Response Time Out.");
                            testResult.UpdateResult(temp);
                        }
                    }

                    if (testResult.status == Global.TestResult.enumTestStatus.Fail || !device.Busy)
                    {
                        if (traceInfo != null && traceInfo != string.Empty)
                            subunit.FailedAISGTrace += traceInfo;

                        dut.ProcessingStatus = enumProcessingStatus.Stop;
                    }
                    else
                    {
                        dut.ProcessingStatus = enumProcessingStatus.Moving;
                    }
                }

            }
            catch (Exception e)
            {
                testResult.UpdateResult(Output.LogTest.Error(e.Message));
            }
            finally
            {
                if (dut.ProcessingStatus == enumProcessingStatus.Stop)
                {
                    if (testResult.status == Global.TestResult.enumTestStatus.Fail)
                    {
                        Output.LogTest.Error(subunit.Information.SubunitID + " move to end postion failed: " + testResult.results);

                    }
                    SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_MOTOR_STATISTICS);

                    subunit.MovedToEndPosition = true;
                    dut.MovedToEndPosition = true;
                    dut.MoveEndTime = DateTime.Now;
                }
            }


            return testResult;
        }

        public static Global.TestResult FindRange1(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];

            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            Device device = null;
            DUT dut = null;
            Subunit subunit = null;

            foreach (DUT d in scriptArgs.system.DUTs)
            {
                if (d.Information.DeviceID == scriptArgs.DeviceID)
                {
                    dut = d;
                    break;
                }
            }

            foreach (Subunit s in dut.Subunits)
            {
                if (s.Information.SubunitNr == scriptArgs.SubunitNr)
                {
                    subunit = s;
                    subunit.FailedAISGTrace = string.Empty;
                    break;
                }
            }

            if (subunit == null)
            {
                testResult.AddResult(Output.LogTest.Error("Subunit " + scriptArgs.SubunitNr + " is null"));
                return testResult;
            }


            try
            {

                string traceInfo = string.Empty;

                if (dut.ProcessingStatus == enumProcessingStatus.ReadyForTesting)
                {
                    Output.LogTest.Info("Performing Find Range on " + subunit.Information.SubunitID);

                    subunit.Information.MaxExtendedSensorPosition = 0;
                    subunit.Information.MaxRetractedSensorPosition = 0;
                    subunit.TargetPosition = 0;
                    subunit.Information.CurrentSensorPosition = 0;

                    dut.ActiveTelemetry.Clear();
                    dut.IdleTelemetry.Clear();
                    dut.EncoderBefore.Clear();
                    dut.EncoderAfter.Clear();

                    testResult.UpdateResult(testPrerequisites(ref device, scriptArgs.DeviceID));
                    if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                    {

                        Global.TestResult result;


                        if (dut.Information.ProductType.ToUpper().Contains("COMMRET2") || dut.Information.ProductType.ToUpper().Contains("COMMRET3"))
                        {
                            if (device != null && dut != null && subunit != null)
                            {
                                SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_TEMPERATURE);
                                if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                                {
                                    result = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_LIVE_COUNTERS);
                                    if (result.status != Global.TestResult.enumTestStatus.Pass)
                                    {
                                        AISGPoller.getSharedInstance().pollDevice(device);//restore the poll if get lifecounter failed.
                                    }
                                }

                                //set moto jam retries
                                subunit.Information.MotorJamRetriesBefore = subunit.MotorJamRetries;
                            }
                        }

       
                        result = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_TELEMETRY);
                        if (result.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            dut.IdleTelemetry.AISG1Volt = dut.Information.Telemetry.AISG1Volt;
                            dut.IdleTelemetry.Current = dut.Information.Telemetry.Current;
                            dut.IdleTelemetry.OrdVolt = dut.Information.Telemetry.OrdVolt;
                            dut.IdleTelemetry.ProtocolMode = dut.Information.Telemetry.ProtocolMode;
                            dut.IdleTelemetry.Temp = dut.Information.Telemetry.Temp;
                        }
                        dut.MeasActiveTelemetry = true;


                        if ((device.ProdNr.ToUpper().Contains("COMMRET2") || device.ProdNr.ToUpper().Contains("COMMRET3")) && device.SupportedEncoder())
                        {
                            result = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_ENCODER_STATISTICS);
                            if (result.status == Global.TestResult.enumTestStatus.Fail)
                                testResult.AddResult(result);
                            else
                            {
                                dut.EncoderBefore.AbsolutePosition = dut.Information.Encoder.AbsolutePosition;
                                dut.EncoderBefore.DirectionSetting = dut.Information.Encoder.DirectionSetting;
                                dut.EncoderBefore.RelativePosition = dut.Information.Encoder.RelativePosition;
                                dut.EncoderBefore.Status = dut.Information.Encoder.Status;
                                dut.EncoderBefore.ZeroPositionReading = dut.Information.Encoder.ZeroPositionReading;
                                result = CheckEncoderStatisticsStatus(dut.Information.Encoder);
                                if (result.status == Global.TestResult.enumTestStatus.Fail)
                                    testResult.UpdateResult(result);
                            }

                        }

                        if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            Global.TestResult r = new Global.TestResult();

                            dut.MoveStartTime = DateTime.Now;

                            testResult.UpdateResult(SendVendorCommandScript(device, dut, subunit, AISGComm.EP.FIND_RANGE, ref traceInfo, true));

                           
                        }

                        if (testResult.status == Global.TestResult.enumTestStatus.Fail || !device.Busy)
                        {
                            if (traceInfo != null && traceInfo != string.Empty)
                                subunit.FailedAISGTrace += traceInfo;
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
                    testResult.AddResult(testPrerequisitesNoPolling(ref device, scriptArgs.DeviceID));

                    if (testResult.status == Global.TestResult.enumTestStatus.Pass && ((DateTime.Now - dut.MoveStartTime).TotalSeconds >= 15 && dut.MeasActiveTelemetry))
                    {
                        device.Busy = false;
                        //get Active voltages etc...
                        Global.TestResult r = InsertVendorCommandInProcessing(device, dut, subunit, AISGComm.EP.VENDOR_GET_TELEMETRY);
                        if (r.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            dut.ActiveTelemetry.AISG1Volt = dut.Information.Telemetry.AISG1Volt;
                            dut.ActiveTelemetry.Current = dut.Information.Telemetry.Current;
                            dut.ActiveTelemetry.OrdVolt = dut.Information.Telemetry.OrdVolt;
                            dut.ActiveTelemetry.ProtocolMode = dut.Information.Telemetry.ProtocolMode;
                            dut.ActiveTelemetry.Temp = dut.Information.Telemetry.Temp;
                        }
                        device.Busy = true;

                        dut.MeasActiveTelemetry = false;
                    }

                    if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                    {
                        Global.TestResult r = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                        for (int i = 0; i < 3; i++)
                        {
                            r = SendVendorCommandScript(device, dut, subunit, AISGComm.EP.FIND_RANGE, ref traceInfo, true);
                            if (r.status == Global.TestResult.enumTestStatus.Fail && r.results.Contains("Device No Reply") && i < 2)
                                r = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                            else
                                break;
                        }

                        testResult.UpdateResult(r);

                        if ((DateTime.Now - dut.MoveStartTime).TotalSeconds > dut.TimeoutSec)
                        {
                            Global.TestResult temp = new Global.TestResult(Global.TestResult.enumTestStatus.Fail, "Response Time Out.");
                            testResult.UpdateResult(temp);
                        }
                    }

                    if (testResult.status == Global.TestResult.enumTestStatus.Fail || !device.Busy)
                    {
                        if (traceInfo != null && traceInfo != string.Empty)
                            subunit.FailedAISGTrace += traceInfo;
                        dut.ProcessingStatus = enumProcessingStatus.Stop;
                    }
                    else
                    {
                        dut.ProcessingStatus = enumProcessingStatus.Moving;
                    }
                }

                if (dut.ProcessingStatus == enumProcessingStatus.Stop)
                {
                    Global.TestResult r;

                    if (dut.Information.ProductType.ToUpper().Contains("COMMRET2") || dut.Information.ProductType.ToUpper().Contains("COMMRET3"))
                    {
                        if (testResult.status == Global.TestResult.enumTestStatus.Pass)
                        {
                            r = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_LIVE_COUNTERS);
                            if (r.status != Global.TestResult.enumTestStatus.Pass)
                            {
                                AISGPoller.getSharedInstance().pollDevice(device);//restore the poll if get lifecounter failed.
                            }
                        }

                        //set moto jam retries
                        subunit.Information.MotorJamRetriesAfter = subunit.MotorJamRetries;
                    }

                    r = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_MOTOR_STATISTICS);
                    if (r.status == Global.TestResult.enumTestStatus.Fail)
                        testResult.UpdateResult(r);

                    if ((device.ProdNr.ToUpper().Contains("COMMRET2") || device.ProdNr.ToUpper().Contains("COMMRET3")) && device.SupportedEncoder())
                    {
                        r = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_ENCODER_STATISTICS);
                        if (r.status == Global.TestResult.enumTestStatus.Fail)
                            testResult.UpdateResult(r);
                        else
                        {
                            dut.EncoderAfter.AbsolutePosition = dut.Information.Encoder.AbsolutePosition;
                            dut.EncoderAfter.DirectionSetting = dut.Information.Encoder.DirectionSetting;
                            dut.EncoderAfter.RelativePosition = dut.Information.Encoder.RelativePosition;
                            dut.EncoderAfter.Status = dut.Information.Encoder.Status;
                            dut.EncoderAfter.ZeroPositionReading = dut.Information.Encoder.ZeroPositionReading;
                            r = CheckEncoderStatisticsStatus(dut.EncoderAfter);
                            if (r.status == Global.TestResult.enumTestStatus.Fail)
                                testResult.UpdateResult(r);

                        }
                    }


                }

            }
            catch (Exception e)
            {
                testResult.UpdateResult(Output.LogTest.Error(e.Message));
            }
            finally
            {
                if (testResult.status == Global.TestResult.enumTestStatus.Fail)
                {

                    subunit.TemporaryMovementCouters = string.Empty;

                   
                    if (dut.Information.ProductType.ToUpper().Contains("COMMRET") && !dut.Information.ProductType.ToUpper().Contains("COMMRET2S"))
                    {
                        if (device != null && !device.NotResponding && !device.Disconnected && dut != null && subunit != null)
                        {
                            SendVendorCommand(scriptArgs, AISGComm.EP.VENDORSPECIFIC_GET_TEMP_COUNTERS);
                        }

                        SaveAISGTrace();
                    }


                    if (Global.globalSettings.FailureLogOnly)
                    {
                        AddedTestRecord(scriptArgs.system, dut, subunit, testResult);
                        AddTelemRecord(scriptArgs.system, dut, subunit, testResult);
                    }
                    dut.ProcessingStatus = enumProcessingStatus.Stop;

                }


                if (dut.ProcessingStatus == enumProcessingStatus.Stop)
                {
                    if (subunit.TestParam.EndOfPosition.ToUpper().Contains("NONE"))
                    {
                        subunit.MovedToEndPosition = true;
                        dut.MovedToEndPosition = true;
                        dut.MoveEndTime = DateTime.Now;
                    }
                    else
                    {
                        subunit.MovedToEndPosition = false;
                        dut.MovedToEndPosition = false;
                        dut.ProcessingStatus = enumProcessingStatus.ReadyForTesting;
                    }

                    if (!Global.globalSettings.FailureLogOnly)
                    {
                        AddedTestRecord(scriptArgs.system, dut, subunit, testResult);
                        AddTelemRecord(scriptArgs.system, dut, subunit, testResult);
                    }

                    subunit.TestedMovements += 1;
                }
            }

            return testResult;
        }

        /// <summary>
        /// FindRange normal
        /// </summary>
        public static Global.TestResult FindRangeNormal(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            Global.TestResult testResult = SendVendorCommand(scriptArgs, AISGComm.EP.FIND_RANGE);
            testResult.UpdateResult(SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_MOTOR_STATISTICS));

            return testResult;
        }

        public static Global.TestResult DoFactoryCalibration(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            Global.TestResult testResult = SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_DOFACTORYCALIBRATION);
            testResult.UpdateResult(SendVendorCommand(scriptArgs, AISGComm.EP.VENDOR_GET_MOTOR_STATISTICS));

            return testResult;
        }
        #endregion

        #region Common for boot and RET_Tool
        public static Global.TestResult vendorScan(List<object> args)
        {
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            Output.WriteLine("Searching devices on the bus ... please wait");
            AISGComm.devicesRemoveAll();
            AISGComm.vendorScan_task();
            AISGComm.deviceScan_task();
            Output.WriteLine("Search completed!");
            return testResult;
        }



        public static Global.TestResult aisg20Reset(List<object> args)
        {
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            AISGComm.aisg20Reset_task();
            return testResult;
        }

        public static Global.TestResult aisg11Revert(List<object> args)
        {
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            Output.WriteLine("Reverting all ATM3 devices to AISG 1.1 ... please wait");
            AISGComm.ATM3aisg11Revert();
            Output.WriteLine("AISG 1.1 Revert on all ATM3 devices completed!");
            return testResult;
        }

        public static Global.TestResult aisg20Revert(List<object> args)
        {
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            Output.WriteLine("Reverting all devices to AISG 2.0 ... please wait");
            AISGComm.aisg20Revert();            
            Output.WriteLine("AISG 2.0 Revert completed!");
            return testResult;
        }

        #endregion

        #region Private Functions for RET_TOOL
        private static Global.TestResult CheckEncoderStatisticsStatus(EncoderStatisticsItems encStati)
        {
            switch (encStati.Status)
            {
                case 0: return new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                case 0x1388: return new Global.TestResult(Output.LogTest.Error("Unexpected Value to Encoder"));
                case 0x1389: return new Global.TestResult(Output.LogTest.Error("Encoder not talking on bus"));
                case 0x138A: return new Global.TestResult(Output.LogTest.Error("Encoder is not calibrated"));
                case 0x1392: return new Global.TestResult(Output.LogTest.Error("Encoder magnet too far"));
                case 0x1393: return new Global.TestResult(Output.LogTest.Error("Encoder magnet too close"));
                default: return new Global.TestResult(Output.LogTest.Error("Econder unknown error"));
            }
        }
        #endregion
    }
}
