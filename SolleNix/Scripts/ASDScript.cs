/*
 * Sends antenna-device commands over the AISG link and turns each reply into a test result and
 * stored subunit values. Every public ASD_ entry point takes the script arguments from args[0] and
 * passes one fixed endpoint byte to SendAsdAISGCommand. That method checks prerequisites, then
 * calls SendAsdAISGCommandScript again every 250 ms while the device reports busy, for up to 5000
 * ms. SendAsdAISGCommandScript builds or repeats the shared outgoing message, keeps the device's
 * 3-bit sequence and acknowledge counters, sends the frame, and decodes the reply payload into the
 * subunit's Information and asdInfo fields. State is shared through the static msg_out and msg_in
 * messages and the Device's Busy, SeqNo, AckNo and Disconnected fields, so two calls running at
 * once would work on the same messages.
 */
using SolleNix.AISG;
using static SolleNix.CSLog.Output;
using System;
using System.Collections.Generic;
using System.Threading;
using static SolleNix.AISG.AISGComm;
using static SolleNix.Scripts.SharedScript;
using static SolleNix.TestResult;

namespace SolleNix.Scripts
{
    /// <summary>
    /// Static holder of the ASD entry points; the wrappers differ only in the endpoint byte they
    /// pass, so a new get command needs both a wrapper and a decoding case in
    /// SendAsdAISGCommandScript.
    /// </summary>
    class ASDScript
    {
        /// <summary>
        /// Each wrapper expects args[0] to be a ShareScriptArgs; any other object makes the cast
        /// throw, and an empty list throws before anything is sent.
        /// </summary>
        public static TestResult ASD_GET_ALARM_STATUS(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_GET_ALARM_STATUS);

            return result;
        }

        /// <summary>
        /// Success here only resets the stored Alarm text to "No Alarm"; no follow-up alarm read is
        /// made to confirm it.
        /// </summary>
        public static TestResult ASD_CLEAR_ACTIVE_ALARMS(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_CLEAR_ACTIVE_ALARMS);

            return result;
        }

        public static TestResult ASD_GET_SUPPORTED_FUNCTIONS(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_GET_SUPPORTED_FUNCTIONS);

            return result;
        }
        /// <summary>
        /// Calibrate has no decoding case, so a zero return code gives the default "Pass" text.
        /// </summary>
        public static TestResult ASD_CALIBRATE(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_CALIBRATE);

            return result;
        }

        /// <summary>
        /// The reply holds four 16-bit values starting at payload index 2; see the matching
        /// decoding case for their scaling.
        /// </summary>
        public static TestResult ASD_GET_MECH_TILT(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_GET_MECH_TILT);

            return result;
        }

        public static TestResult ASD_GET_TARGET_MECH_TILT(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_GET_TARGET_MECH_TILT);

            return result;
        }

        public static TestResult ASD_GET_MECH_TILT_THRESHOLDS(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_GET_MECH_TILT_THRESHOLDS);

            return result;
        }

        public static TestResult ASD_GET_MECH_ROLL(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_GET_MECH_ROLL);

            return result;
        }

        public static TestResult ASD_GET_TARGET_MECH_ROLL(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_GET_TARGET_MECH_ROLL);

            return result;
        }

        public static TestResult ASD_GET_MECH_ROLL_THRESHOLDS(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_GET_MECH_ROLL_THRESHOLDS);

            return result;
        }

        public static TestResult ASD_GET_MECH_AZIMUTH(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_GET_MECH_AZIMUTH);

            return result;
        }

        public static TestResult ASD_GET_TARGET_MECH_AZIMUTH(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_GET_TARGET_MECH_AZIMUTH);

            return result;
        }

        public static TestResult ASD_GET_MECH_AZIMUTH_THRESHOLDS(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_GET_MECH_AZIMUTH_THRESHOLDS);

            return result;
        }

        /// <summary>
        /// No target value is added by this wrapper; the value must already be in
        /// dut.DeliveryParam, which is appended after the subunit octet and cleared after sending.
        /// </summary>
        public static TestResult ASD_SET_TARGET_MECH_AZIMUTH(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_SET_TARGET_MECH_AZIMUTH);

            return result;
        }

        public static TestResult ASD_SET_TARGET_MECH_ROLL(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_SET_TARGET_MECH_ROLL);

            return result;
        }

        public static TestResult ASD_SET_TARGET_MECH_TILT(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_SET_TARGET_MECH_TILT);

            return result;
        }
        
        /// <summary>
        /// Autoset commands send only the endpoint, the subunit octet and any DeliveryParam bytes,
        /// and report "Pass" on a zero return code.
        /// </summary>
        public static TestResult ASD_AUTOSET_MECH_TARGET_TILT(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_AUTOSET_MECH_TARGET_TILT);

            return result;
        }

        public static TestResult ASD_AUTOSET_MECH_TARGET_AZIMUTH(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_AUTOSET_MECH_TARGET_AZIMUTH);

            return result;
        }

        public static TestResult ASD_AUTOSET_MECH_TARGET_ROLL(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAsdAISGCommand(scriptArgs, EP_ASD_AUTOSET_MECH_TARGET_ROLL);

            return result;
        }

        private static bool CommandNeedSubunitNr(byte ep)
        {
            if (ep == EP_GET_DEVICE_DATA ||
                ep == EP_SET_DEVICE_DATA ||
                ep == EP_ASD_CLEAR_ACTIVE_ALARMS ||
                ep == EP_ASD_GET_ALARM_STATUS ||
                ep == EP_ASD_GET_SUPPORTED_FUNCTIONS ||
                ep == 123)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private static bool IsSetGetDeviceDataCommand(byte ep)
        {
            switch (ep)
            {
                case EP_GET_DEVICE_DATA:
                case EP_SET_DEVICE_DATA:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs one command with busy retries, and stores the final result in scriptArgs.Result as
        /// well as returning it.
        /// </summary>
        public static TestResult SendAsdAISGCommand(ShareScriptArgs scriptArgs, byte ep)
        {
            TestResult reportResult = new TestResult(enumTestStatus.Pass);

            SolleNix.AISG.Device device = null;
            DUT dut = scriptArgs.dut;
            // If no subunit matches, null is passed on and SendAsdAISGCommandScript sends subunit
            // octet 0xFF.
            Subunit subunitundertest = GetSubunitByNr(dut, scriptArgs.SubunitNr);
            long totalTimeElapsed = 0;
            // With the 250 ms sleep below, this allows about twenty attempts before the timeout
            // error.
            long responseTimeOut = 5000; //in Milli Seconds

            // testPrerequisites fills device through ref, and the send loop runs only when the
            // merged result is still Pass.
            reportResult.AddResult(testPrerequisites(ref device, scriptArgs.dut));

            {
                if (reportResult.status == enumTestStatus.Pass)
                {
                    try
                    {
                        // Measures the whole retry window from the first send, sleeps included.
                        PollStopwatchTimer localtoggle = new PollStopwatchTimer();
                        localtoggle.Start();
                        totalTimeElapsed = 0;

                        //check if device is busy
                        do
                        {
                            // Each attempt replaces reportResult, so only the last attempt's
                            // result is kept, and the prerequisite messages are dropped.
                            reportResult = SendAsdAISGCommandScript(device, dut, subunitundertest, ep);

                            // Busy is set by SendAsdAISGCommandScript after an alarm indication or
                            // a matching frame type 1 reply; any other outcome ends the loop.
                            if (reportResult.status == enumTestStatus.Fail || !device.Busy)
                            {
                                break;
                            }
                            else
                            {
                                // While busy, the next attempt repeats the previous message with
                                // frame type 1 instead of building a new command.
                                Utils.sleep(250);
                            }

                            totalTimeElapsed = localtoggle.ElapsedMilliseconds;
                        } while (totalTimeElapsed < responseTimeOut);
                        // Because break skips the elapsed update, a loop that ended on a reply
                        // keeps a value below 5000 and gets no timeout; a device busy for the
                        // whole window replaces the last attempt's result with this error.
                        if (totalTimeElapsed > responseTimeOut)//If still busy, it means response timeout
                        {
                            reportResult = LogTest.Error("Response Timeout");
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception thrown outside the decoding try, such as reading the return
                        // code of a one-byte payload, is merged here as an error.
                        reportResult.UpdateResult(LogTest.Error(ex.Message));
                    }
                }
            }

            scriptArgs.Result = reportResult;
            return reportResult;
        }

        /// <summary>
        /// Sends one AISG frame for Command and interprets the reply; with Multi, the built message
        /// is stored on the subunit so that a busy repeat resends that subunit's own frame.
        /// </summary>
        public static TestResult SendAsdAISGCommandScript(SolleNix.AISG.Device device, DUT dut, Subunit subunitundertest, byte Command, bool Multi = false)
        {
            TestResult reportResult = new TestResult(enumTestStatus.Pass);

            // Once a disconnect frame has set Disconnected, every later call fails here without
            // touching the link.
            if (device.Disconnected)
            {
                reportResult.UpdateResult(LogTest.Error("Device Disconnected (DM)."));
                return reportResult;
            }

            // -1 stays when there is no subunit, and the byte cast sends it as 0xFF.
            int subunitnr = -1;
            if (subunitundertest != null)
            {
                // SubunitNr is kept as text; removing every "t" leaves the digits, e.g. "t3"
                // becomes 3, while non-numeric text makes Convert throw.
                subunitnr = Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", ""));
            }

            // Reply payload layout: index 0 echoes the subunit number, index 1 is the return code,
            // and data starts at index 2.
            int returnCodeIndex = 1;

            // A fresh command is built only when the device is not busy; a busy device gets the
            // previous message again.
            if (!device.Busy)
            {
                // The sequence number counts modulo 8, e.g. 7 becomes 0.
                device.SeqNo = (byte)((device.SeqNo + 1) & 0x7);
                msg_out.frameType = 0;
                // The endpoint byte is encoded for device.AISGVersion, and the subunit octet
                // follows it.
                aisgMsgOutAddEp(Command, device.AISGVersion);
                aisgMsgOutAddOctet((byte)subunitnr);

                // DeliveryParam bytes follow the subunit octet as command arguments; set commands
                // get their values only this way.
                if (dut.DeliveryParam != null)
                {
                    for (int i = 0; i < dut.DeliveryParam.Length; i++)
                    {
                        aisgMsgOutAddOctet(dut.DeliveryParam[i]);
                    }
                }

                // Keeps the built message on the subunit so a later busy repeat with Multi can
                // restore it even if msg_out was rebuilt for another subunit in between.
                if (Multi) subunitundertest.Msg_Out = msg_out;

            }
            else
            {
                if (Multi) msg_out = subunitundertest.Msg_Out;
                // Frame type 1 marks this send as a repeat; without Multi, whatever msg_out holds
                // from the previous send is reused as is.
                msg_out.frameType = 1;
            }

            // Address and counters are set on every send, new or repeated, so a repeat carries the
            // current AckNo.
            msg_out.address = device.Address;
            msg_out.seqNo = device.SeqNo;
            msg_out.ackNo = device.AckNo;
            msg_out.pf = 1;
            msg_out.parameters = new Identifier();
            // The reply is read below from msg_in, together with the aisg_no_reply and
            // messageGarbled flags.
            SendMsgWithTimeOut(device.COMPort);
            // Cleared right after sending so that the same parameters are not appended to the next
            // command built for this DUT.
            dut.DeliveryParam = null;
            if (!aisg_no_reply && !messageGarbled)
            {
                // Frame type 0 is the same value this method uses for a newly built command.
                if (msg_in.frameType == 0)
                {
                    // decodeMsgIn works on the device state and the reply; its result is then
                    // tested against several READ_TYPE values in turn.
                    int result = decodeMsgIn(device);
                    // A failure indication advances AckNo modulo 8 and marks the device busy, so
                    // the caller sleeps and repeats the frame, while the result stays Pass.
                    if (CheckErrorInDecodeMsgInResult(result, (int)READ_TYPE.READ_FAILURE_IND))
                    {
                        LogTest.Warning("device alarm indication");
                        device.AckNo = (byte)((1 + device.AckNo) & 0x7);
                        device.Busy = true;
                        return reportResult;
                    }
                    // A reply carrying an AISG message is acknowledged, clears Busy and restarts
                    // the poll stopwatch before the payload is checked.
                    if (CheckErrorInDecodeMsgInResult(result, (int)READ_TYPE.READ_WITH_AIGMMSG_IND))
                    {
                        device.AckNo = (byte)((1 + device.AckNo) & 0x7);
                        device.Busy = false;

                        device.PollStopWatch.Restart();
                        //Check for subunitnr == msg_in.payload[0] 
                        if (msg_in.payload.Length < 1)
                        {
                            // An empty payload fails before any index is read.
                            reportResult.UpdateResult(LogTest.Error("Invalid Payload Number of commands"));
                            return reportResult;
                        }
                        // The reply must echo the subunit octet that was sent; both sides go
                        // through the same byte cast, so a sent -1 matches 255.
                        if (msg_in.payload[0] != (byte)subunitnr)
                        {
                            reportResult.UpdateResult(LogTest.Error("Invalid SubunitNr in response."));
                            return reportResult;
                        }
                        // Return code 0 means success and leads to decoding; a one-byte payload
                        // throws here, outside the decoding try.
                        if (msg_in.payload[0 + 1] == 0)
                        {
                            try
                            {
                                byte[] data1 = new byte[] { };
                                // pos walks the data octets from index 2, two per value; a payload
                                // too short for the command throws and is caught below as Fail.
                                int pos = returnCodeIndex + 1;
                                switch (Command)
                                {
                                    // Each octet after the return code is turned into text by
                                    // RETCODE for this product number and joined; with no such
                                    // octets the stored text is "No Alarm".
                                    case EP_ASD_GET_ALARM_STATUS:
                                        if (msg_in.payload.Length > returnCodeIndex + 1)
                                        {
                                            string allAlarms = string.Empty;
                                            for (int i = returnCodeIndex + 1; i < msg_in.payload.Length; i++)
                                            {
                                                allAlarms += RETCODE.ConvertToString(msg_in.payload[i], device.ProdNr);
                                            }
                                            reportResult.results = "Alarms: " + allAlarms + "\r\n";
                                            subunitundertest.Information.Alarm = allAlarms;
                                        }
                                        else
                                        {
                                            subunitundertest.Information.Alarm = "No Alarm";
                                            reportResult.results = "No Alarm\r\n";
                                        }
                                        break;
                                    case EP_ASD_CLEAR_ACTIVE_ALARMS:
                                        subunitundertest.Information.Alarm = "No Alarm";
                                        reportResult.results = "Alarms cleared\r\n";
                                        break;
                                    case EP_ASD_GET_MECH_TILT:
                                        // BitConverter reads each pair in host byte order, low
                                        // byte first on little-endian hosts; tilt is signed
                                        // tenths, e.g. 0x2C,0x01 is 300, giving 30.0, and
                                        // 0xF6,0xFF is -10, giving -1.0.
                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.CalculatedTilt = (Convert.ToDouble(BitConverter.ToInt16(data1, 0)) / 10);

                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        // Precision is unsigned hundredths, e.g. 0x05,0x00 gives
                                        // 0.05.
                                        subunitundertest.Information.asdInfo.TiltPrecision = (Convert.ToDouble(BitConverter.ToUInt16(data1, 0)) / 100);

                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.LowestCalculatedTilt = (Convert.ToDouble(BitConverter.ToInt16(data1, 0)) / 10);

                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.HighestCalculatedTilt = (Convert.ToDouble(BitConverter.ToInt16(data1, 0)) / 10);

                                        reportResult.results = $"CalculatedTilt: {subunitundertest.Information.asdInfo.CalculatedTilt}\r\n" +
                                                               $"TiltPrecision: {subunitundertest.Information.asdInfo.TiltPrecision}\r\n" +
                                                               $"LowestCalculatedTilt: {subunitundertest.Information.asdInfo.LowestCalculatedTilt}\r\n" +
                                                               $"HighestCalculatedTilt:{ subunitundertest.Information.asdInfo.HighestCalculatedTilt}\r\n";
                                        break;
                                    case EP_ASD_GET_TARGET_MECH_TILT:
                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        // One signed value in tenths, read from indexes 2 and 3.
                                        subunitundertest.Information.asdInfo.TargetMechanicalTilt = (Convert.ToDouble(BitConverter.ToInt16(data1, 0)) / 10);
                                        reportResult.results = $"TargetMechanicalTilt: {subunitundertest.Information.asdInfo.TargetMechanicalTilt}\r\n";
                                        break;
                                    case EP_ASD_GET_MECH_TILT_THRESHOLDS:
                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        // The upper threshold comes first and the lower second,
                                        // both signed tenths.
                                        subunitundertest.Information.asdInfo.MechTiltThresholdsUpper = (Convert.ToDouble(BitConverter.ToInt16(data1, 0)) / 10);

                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.MechTiltThresholdsLower = (Convert.ToDouble(BitConverter.ToInt16(data1, 0)) / 10);

                                        reportResult.results = $"MechTiltThresholdsUpper: {subunitundertest.Information.asdInfo.MechTiltThresholdsUpper}\r\n" +
                                                               $"MechTiltThresholdsLower: {subunitundertest.Information.asdInfo.MechTiltThresholdsLower}\r\n";
                                        break;
                                    case EP_ASD_GET_MECH_ROLL:
                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        // Same layout and scaling as the tilt reply: signed tenths
                                        // for roll and its bounds, unsigned hundredths for
                                        // precision.
                                        subunitundertest.Information.asdInfo.CalculatedRoll = (Convert.ToDouble(BitConverter.ToInt16(data1, 0)) / 10);

                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.RollPrecision = (Convert.ToDouble(BitConverter.ToUInt16(data1, 0)) / 100);

                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.LowestCalculatedRoll = (Convert.ToDouble(BitConverter.ToInt16(data1, 0)) / 10);

                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.HighestCalculatedRoll = (Convert.ToDouble(BitConverter.ToInt16(data1, 0)) / 10);

                                        reportResult.results = $"CalculatedRoll: {subunitundertest.Information.asdInfo.CalculatedRoll}\r\n" +
                                                               $"RollPrecision: {subunitundertest.Information.asdInfo.RollPrecision}\r\n" +
                                                               $"LowestCalculatedRoll: {subunitundertest.Information.asdInfo.LowestCalculatedRoll}\r\n" +
                                                               $"HighestCalculatedRoll: {subunitundertest.Information.asdInfo.HighestCalculatedRoll}\r\n";

                                        break;
                                    case EP_ASD_GET_TARGET_MECH_ROLL:
                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.TargetMechanicalRoll = (Convert.ToDouble(BitConverter.ToInt16(data1, 0)) / 10);
                                        reportResult.results = $"TargetMechanicalRoll: {subunitundertest.Information.asdInfo.TargetMechanicalRoll}\r\n";

                                        break;
                                    case EP_ASD_GET_MECH_ROLL_THRESHOLDS:
                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.MechRollThresholdsUpper = (Convert.ToDouble(BitConverter.ToInt16(data1, 0)) / 10);

                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.MechRollThresholdsLower = (Convert.ToDouble(BitConverter.ToInt16(data1, 0)) / 10);

                                        reportResult.results = $"MechRollThresholdsUpper: {subunitundertest.Information.asdInfo.MechRollThresholdsUpper}\r\n" +
                                                               $"MechRollThresholdsLower: {subunitundertest.Information.asdInfo.MechRollThresholdsLower}\r\n";

                                        break;
                                    case EP_ASD_GET_MECH_AZIMUTH:
                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        // Azimuth values are unsigned tenths, e.g. 0x10,0x0E is
                                        // 3600, giving 360.0, and values above 3276.7 are not read
                                        // as negative.
                                        subunitundertest.Information.asdInfo.CalculatedAzimuth = (Convert.ToDouble(BitConverter.ToUInt16(data1, 0)) / 10);

                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.AzimuthPrecision = (Convert.ToDouble(BitConverter.ToUInt16(data1, 0)) / 100);

                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.LowestCalculatedAzimuth = (Convert.ToDouble(BitConverter.ToUInt16(data1, 0)) / 10);

                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.HighestCalculatedAzimuth = (Convert.ToDouble(BitConverter.ToUInt16(data1, 0)) / 10);

                                        reportResult.results = $"CalculatedAzimuth: {subunitundertest.Information.asdInfo.CalculatedAzimuth}\r\n" +
                                                               $"AzimuthPrecision: {subunitundertest.Information.asdInfo.AzimuthPrecision}\r\n" +
                                                               $"LowestCalculatedAzimuth: {subunitundertest.Information.asdInfo.LowestCalculatedAzimuth}\r\n" +
                                                               $"HighestCalculatedAzimuth: {subunitundertest.Information.asdInfo.HighestCalculatedAzimuth}\r\n";
                                        break;
                                    case EP_ASD_GET_TARGET_MECH_AZIMUTH:
                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.TargetMechanicalAzimuth = (Convert.ToDouble(BitConverter.ToUInt16(data1, 0)) / 10);
                                        reportResult.results = $"TargetMechanicalAzimuth: {subunitundertest.Information.asdInfo.TargetMechanicalAzimuth}\r\n";

                                        break;
                                    case EP_ASD_GET_MECH_AZIMUTH_THRESHOLDS:
                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        // Unsigned tenths, upper threshold before lower.
                                        subunitundertest.Information.asdInfo.MechAzimuthThresholdsUpper = (Convert.ToDouble(BitConverter.ToUInt16(data1, 0)) / 10);

                                        data1 = new byte[] { msg_in.payload[pos++], msg_in.payload[pos++] };
                                        subunitundertest.Information.asdInfo.MechAzimuthThresholdsLower = (Convert.ToDouble(BitConverter.ToUInt16(data1, 0)) / 10);

                                        reportResult.results = $"MechAzimuthThresholdsUpper: {subunitundertest.Information.asdInfo.MechAzimuthThresholdsUpper}\r\n" +
                                                               $"MechAzimuthThresholdsLower: {subunitundertest.Information.asdInfo.MechAzimuthThresholdsLower}\r\n";
                                        break;
                                    // Autoset replies carry nothing to decode; a zero return code
                                    // alone gives Pass.
                                    case EP_ASD_AUTOSET_MECH_TARGET_TILT:
                                    case EP_ASD_AUTOSET_MECH_TARGET_AZIMUTH:
                                    case EP_ASD_AUTOSET_MECH_TARGET_ROLL:
                                        reportResult.results = "Pass\r\n";
                                        break;
                                    // Every other endpoint, set and calibrate commands included,
                                    // also reports Pass.
                                    default:
                                        reportResult.results = "Pass\r\n";
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Index errors from short payloads, and null access when no
                                // subunit was given, end here as Fail with the exception text.
                                reportResult.UpdateResult(new TestResult(enumTestStatus.Fail, "Error: " + ex.Message));
                            }
                        }
                        else
                        {
                            // When the return code is 11, each following octet is logged as its
                            // own error.
                            if (msg_in.payload[returnCodeIndex] == 11)
                            {
                                for (int i = returnCodeIndex + 1; i < msg_in.payload.Length; i++)
                                {
                                    reportResult.UpdateResult(LogTest.Error(RETCODE.ConvertToString(msg_in.payload[i], device.ProdNr)));
                                }
                                return reportResult;
                            }
                            else if (returnCodeIndex > 0) 
                            {
                                // returnCodeIndex is 1, so this tests the octet at index 0; when
                                // it is 11, every octet from the return code on is logged.
                                if (msg_in.payload[returnCodeIndex - 1] == 11)
                                {
                                    for (int i = returnCodeIndex; i < msg_in.payload.Length; i++)
                                    {
                                        reportResult.UpdateResult(LogTest.Error(RETCODE.ConvertToString(msg_in.payload[i], device.ProdNr)));
                                    }
                                    return reportResult;
                                }
                            }
                            // Otherwise only the single return code is logged as the error.
                            reportResult.UpdateResult(LogTest.Error(RETCODE.ConvertToString(msg_in.payload[returnCodeIndex], device.ProdNr)));
                        }
                    }
                    // These checks run after both the success and the error path, so a bad ACK,
                    // SEQ or EP adds an error even when decoding passed.
                    if (CheckErrorInDecodeMsgInResult(result, (int)READ_TYPE.READ_INVALID_ACK))
                    {
                        reportResult.UpdateResult(LogTest.Error("Invalid ACK Number."));
                    }
                    if (CheckErrorInDecodeMsgInResult(result, (int)READ_TYPE.READ_INVALID_SEQ))
                    {
                        reportResult.UpdateResult(LogTest.Error("Invalid SEQ Number."));
                    }
                    if (CheckErrorInDecodeMsgInResult(result, (int)READ_TYPE.READ_INVALID_EP))
                    {
                        reportResult.UpdateResult(LogTest.Error("Invalid EP."));
                    }

                    return reportResult;
                }
                else if (msg_in.frameType == 1 && ((device.SeqNo + 1) & 7) == msg_in.ackNo)
                {
                    // A frame type 1 reply whose ackNo equals SeqNo+1 modulo 8 marks the device
                    // busy, e.g. SeqNo 7 expects ackNo 0; other frame types fall through with the
                    // result still Pass.
                    device.Busy = true;
                    return reportResult;
                }
                else if (msg_in.frameType == 15)//Disconnect 
                {
                    // Disconnected stays set, so every later call stops at the check at the start
                    // of this method.
                    device.Disconnected = true;
                    reportResult.UpdateResult(LogTest.Error("Device disconnected."));
                    return reportResult;
                }
            }
            else
            {
                // Both flags can be set at once, giving two errors.
                if (aisg_no_reply)
                {
                    reportResult.UpdateResult(LogTest.Error("Device No Reply."));
                }

                if (messageGarbled)
                {
                    reportResult.UpdateResult(LogTest.Error("Device Message Garbled."));
                }
            }

            // Also reached for unmatched frame types, with the result still Pass.
            return reportResult;
        }

    }
}
