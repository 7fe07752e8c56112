/*
 * Runs single AISG commands against a RET device under test and turns each reply into a
 * TestResult. Each public entry point takes a ShareScriptArgs from args[0] and hands one
 * elementary procedure code to SendAISGCommand. SendAISGCommand checks prerequisites, then calls
 * SendAISGCommandScript repeatedly, about every 250 ms, until a poll fails, the device stops being
 * busy, or a per-command timeout from ActionCompleteTimeOut runs out. Each poll builds the
 * outgoing frame in the static AISGComm.msg_out, sends it, decodes AISGComm.msg_in, and stores the
 * decoded values on the subunit's Information. State carries over between polls and commands
 * through the device's SeqNo, AckNo, Busy and Disconnected fields, the static stopwatch, and
 * AISGComm's static message buffers.
 */
using SolleNix.AISG;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using LogTest = SolleNix.CSLog.Output.LogTest;

namespace SolleNix.Scripts
{
    using static SharedScript;

    /// <summary>
    /// All members are static. The only mutable static field here is stopwatch; the protocol state
    /// lives on the device object and in AISGComm.
    /// </summary>
    class SRETScript
    {
        /// <summary>
        /// Elementary procedure codes. Each public entry point passes exactly one of these to
        /// SendAISGCommand, and the same constants select the reply parsing in
        /// SendAISGCommandScript and the timeout in ActionCompleteTimeOut.
        /// </summary>
        private const byte EpGetAlarmStatus = 0x04;
        private const byte EpClearActiveAlarms = 0x06;
        private const byte EpSetDeviceData = 0x0E;
        private const byte EpGetDeviceData = 0x0F;
        private const byte EpCalibrate = 0x31;
        private const byte EpSendConfigData = 0x32;
        private const byte EpSetTilt = 0x33;
        private const byte EpGetTilt = 0x34;

        /// <summary>
        /// Compared against msg_out.frameType and msg_in.frameType. FrameTypeSFrame and
        /// FrameTypeRRFrame share the value 1, so any incoming frame of type 1 reaches the RR
        /// acknowledgement check near the end of SendAISGCommandScript.
        /// </summary>
        private const int FrameTypeIFrame = 0;
        private const int FrameTypeSFrame = 1;
        private const int FrameTypeRRFrame = 1;
        private const int FrameTypeDMFrame = 15;

        /// <summary>
        /// Bit masks tested against the value returned by decodeMsgIn, through
        /// CheckErrorInDecodeMsgInResult. The bits are distinct, so one decode can raise several of
        /// them at once. For example, an I-frame reply with a bad sequence number tests true for
        /// both DecodeTypeIFrameBit and DecodeNsValueBit.
        /// </summary>
        private const int DecodeNrValueBit = 1;
        private const int DecodeNsValueBit = 2;
        private const int DecodeEpValueBit = 8;
        private const int DecodeAlarmIndicationBit = 16;
        private const int DecodeTypeIFrameBit = 32;

        /// <summary>
        /// Return code checked in the reject path. When it appears, each octet after it is reported
        /// as its own error through RETCODE.ConvertToString, instead of only the single code being
        /// reported.
        /// </summary>
        private const byte RetCodeFailureInAddressField = 0x0B;

        /// <summary>
        /// Reads the alarm list. The alarm codes after the return code are concatenated into
        /// Information.Alarm, or "No Alarm" is stored if there are none. args must hold a
        /// ShareScriptArgs at index 0. A wrong type or an empty list throws here, outside
        /// SendAISGCommand's try block.
        /// </summary>
        public static TestResult GET_ALARM_STATUS(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, EpGetAlarmStatus);
            return result;
        }

        /// <summary>
        /// On a typical reply, sets Information.Alarm to "No Alarm" without reading any payload
        /// octets after the return code.
        /// </summary>
        public static TestResult CLEAR_ACTIVE_ALARMS(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, EpClearActiveAlarms);
            return result;
        }

        /// <summary>
        /// Reads the one field selected by the subunit's TargetFieldNo. The field number goes out
        /// after the EP, and the matching retInfo value is cleared before it is sent.
        /// </summary>
        public static TestResult GET_DEVICE_DATA(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, EpGetDeviceData);
            return result;
        }

        /// <summary>
        /// Sends the TargetFieldNo octet and then the octets in dut.DeliveryParam. A typical reply
        /// reports only "Pass".
        /// </summary>
        public static TestResult SET_DEVICE_DATA(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, EpSetDeviceData);
            return result;
        }

        /// <summary>
        /// Uses the 600000 ms timeout from ActionCompleteTimeOut, so the poll loop may wait up to
        /// ten minutes while the device reports busy.
        /// </summary>
        public static TestResult CALIBRATE(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, EpCalibrate);
            return result;
        }

        /// <summary>
        /// Reads two octets after the return code as the current tilt, stores them in
        /// retInfo.CurrentTilt, and reports them divided by 10.
        /// </summary>
        public static TestResult GET_TILT(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, EpGetTilt);
            return result;
        }

        /// <summary>
        /// The tilt octets come from dut.DeliveryParam. The command gets the same ten-minute
        /// timeout as CALIBRATE.
        /// </summary>
        public static TestResult SET_TILT(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, EpSetTilt);
            return result;
        }

        /// <summary>
        /// No payload beyond the EP and any DeliveryParam octets. A typical reply falls to the
        /// default "Pass" case.
        /// </summary>
        public static TestResult SEND_CONFIG_DATA(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, EpSendConfigData);
            return result;
        }

        /// <summary>
        /// Drives one command to completion. If the prerequisites pass, it polls
        /// SendAISGCommandScript, which sends the I-frame first and then S-frames while device.Busy
        /// is true. It stops on a Fail result, when Busy clears, or when the elapsed time reaches
        /// the timeout. For example, GET_TILT has a 2000 ms timeout. If the device keeps answering
        /// busy, it is polled roughly every 250 ms plus send time until the stopwatch passes 2000,
        /// and then the result becomes "Response Timeout".
        /// </summary>
        private static TestResult SendAISGCommand(ShareScriptArgs scriptArgs, byte ep)
        {
            // Starts as Pass so that only a failed prerequisite check blocks the poll loop.
            TestResult testResult = new TestResult(TestResult.enumTestStatus.Pass);
            AISG.Device deviceundertest = null;
            DUT dutUnderTest = scriptArgs.dut;

            // Looked up before the prerequisites are checked. The same subunit object receives the
            // decoded values and the retInfo resets on every poll.
            Subunit subunitundertest = GetSubunitByNr(dutUnderTest, scriptArgs.SubunitNr);

            long msElapsed = 0;
            // Milliseconds, compared against stopwatch.ElapsedMilliseconds after each busy poll.
            long timeout = ActionCompleteTimeOut(ep);

            // deviceundertest starts null and is assigned only through this ref argument. The loop
            // below dereferences it, so the loop runs only when the prerequisite result stays
            // Pass.
            testResult.AddResult(testPrerequisites(ref deviceundertest, scriptArgs.dut));

            if (testResult.status == TestResult.enumTestStatus.Pass)
            {
                try
                {
                    // Replaces the shared static timer, so elapsed time counts from this command's
                    // first poll and not from any earlier command.
                    stopwatch = new SolleNix.AISG.PollStopwatchTimer();
                    stopwatch.Start();

                    msElapsed = 0;
                    do
                    {
                        // Each poll replaces testResult outright. Only the last poll's outcome
                        // survives, and any messages added by the prerequisite check are dropped.
                        testResult = SendAISGCommandScript(deviceundertest, dutUnderTest, subunitundertest, ep);

                        // Busy is false after a final I-frame reply. It stays true after an RR
                        // acknowledgement or an alarm indication. Any other reply leaves Busy
                        // unchanged, so after the first poll such a reply ends the loop with the
                        // Pass result.
                        if ((testResult.status == TestResult.enumTestStatus.Fail) || (!deviceundertest.Busy))
                        {
                            break;//when status fail we dont need to wait, jump out while loop here
                        }
                        // Paces the polls so a busy device is asked for its reply about four times
                        // a second.
                        Utils.sleep(250); //wait for 250ms then send again

                        //measure duration
                        msElapsed = stopwatch.ElapsedMilliseconds;
                    }
                    while (msElapsed < timeout);

                    // Only reached once the loop has left. A Fail or a not-busy break leaves
                    // msElapsed at the previous iteration's value, which was still below the
                    // timeout.
                    if (msElapsed > timeout)
                    {
                        testResult = LogTest.Error("Response Timeout");
                    }
                }
                catch (Exception ex)
                {
                    // Merges the exception message into whatever result the last poll produced
                    // rather than replacing it.
                    testResult.UpdateResult(LogTest.Error(ex.Message));
                }
            }
            // Published on scriptArgs as well as returned, so callers holding only the args object
            // can read the outcome.
            scriptArgs.Result = testResult;
            return testResult;
        }

        /// <summary>
        /// Shared by every call. SendAISGCommand assigns a new instance before each command's loop.
        /// </summary>
        private static PollStopwatchTimer stopwatch = new PollStopwatchTimer();
        /// <summary>
        /// Performs one poll. When the device is not busy, it builds and sends a new I-frame
        /// carrying Command. Otherwise it sends an S-frame to collect a pending reply. It then
        /// updates the device's AckNo, Busy and Disconnected flags and parses the reply into
        /// result. With Multi true, the built I-frame is saved on the subunit and restored before
        /// each later poll. The only call in this class leaves Multi false.
        /// </summary>
        private static TestResult SendAISGCommandScript(AISG.Device device,
                                        DUT dut, Subunit subunitundertest,
                                        byte Command, bool Multi = false)
        {
            // Starts as Pass. Every error path merges a logged error into it through UpdateResult,
            // and several errors can accumulate in one poll.
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);


            // Disconnected is set when a DM-type frame arrives. While it stays set, each call
            // returns this error without sending anything.
            if (device.Disconnected)
            {
                result.UpdateResult(LogTest.Error("Device Disconnected (DM)."));
                return result;
            }
            // Offset of the return-code octet in the reply payload. It becomes 1 only in the
            // response-poll branch for MRET devices; the first-poll branch leaves it 0.
            int InHeaderLen = 0;
            if (!device.Busy)
            {
                //First Poll
                device.SeqNo = (byte)((device.SeqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = FrameTypeIFrame;
                // The EP is added together with the device's AISG version, so the encoding of the
                // EP may differ per version.
                AISGComm.aisgMsgOutAddEp(Command, device.AISGVersion);

                // For set and get device data, the data group number octet must come directly
                // after the EP and before any DeliveryParam octets.
                if (IsSetAndGetDeviceDataCommand(Command))
                {
                    //below are for getting Device Data/Set Device Data commands, require specifid filed data to add in message
                    AISGComm.aisgMsgOutAddOctet((byte)subunitundertest.TargetFieldNo); //add data group number, specified according to user selcetion (TargetFieldNo);

                    //here add below reset to prevent our ret is set ok message(payload [0x0B 0x1E 0x00])is considered valid next time poll happen.
                    switch (subunitundertest.TargetFieldNo)
                    {
                        // Only the retInfo value of the selected field is cleared. Numeric fields
                        // go to 0, text fields to empty, and the frequency band fields also clear
                        // their range text. Fields outside this list keep their earlier values.
                        case Fields.enumFieldNo.enumAntennaBeamWidth:
                            subunitundertest.Information.retInfo.AntennaBeamWidth = string.Empty;
                            break;
                        case Fields.enumFieldNo.enumAntennaGain:
                            subunitundertest.Information.retInfo.AntennaGain = string.Empty;
                            break;
                        case Fields.enumFieldNo.enumAntennaBearing:
                            subunitundertest.Information.retInfo.AntennaBearing = 0;
                            break;
                        case Fields.enumFieldNo.enumAntennaFreqBands0x03:
                            subunitundertest.Information.retInfo.AntennaFreqBands3 = string.Empty;
                            subunitundertest.Information.retInfo.AntennaFreqBands3Range = string.Empty;
                            break;
                        case Fields.enumFieldNo.enumAntennaFreqBands0x08:
                            subunitundertest.Information.retInfo.AntennaFreqBands8 = string.Empty;
                            subunitundertest.Information.retInfo.AntennaFreqBands8Range = string.Empty;
                            break;
                        case Fields.enumFieldNo.enumAntennaFreqBands0x09:
                            subunitundertest.Information.retInfo.AntennaFreqBands9 = string.Empty;
                            subunitundertest.Information.retInfo.AntennaFreqBands9Range = string.Empty;
                            break;
                        case Fields.enumFieldNo.enumAntennaFreqBands0x0A:
                            subunitundertest.Information.retInfo.AntennaFreqBandsA = string.Empty;
                            subunitundertest.Information.retInfo.AntennaFreqBandsARange = string.Empty;
                            break;
                        case Fields.enumFieldNo.enumAntennaFreqBands0x0B:
                            subunitundertest.Information.retInfo.AntennaFreqBandsB = string.Empty;
                            subunitundertest.Information.retInfo.AntennaFreqBandsBRange = string.Empty;
                            break;
                        case Fields.enumFieldNo.enumAntennaModel:
                            subunitundertest.Information.retInfo.AntennaModel = string.Empty;
                            break;
                        case Fields.enumFieldNo.enumAntennaSerial:
                            subunitundertest.Information.retInfo.AntennaSerial = string.Empty;
                            break;
                        case Fields.enumFieldNo.enumBaseStationID:
                            subunitundertest.Information.retInfo.BaseStationID = string.Empty;
                            break;
                        case Fields.enumFieldNo.enumInstallDate:
                            subunitundertest.Information.retInfo.InstallDate = string.Empty;
                            break;
                        case Fields.enumFieldNo.enumMaxSupportedTilt:
                            subunitundertest.Information.retInfo.MaxTilt = 0;
                            break;
                        case Fields.enumFieldNo.enumMechTilt:
                            subunitundertest.Information.retInfo.MechTilt = 0;
                            break;
                        case Fields.enumFieldNo.enumMinSupportedTilt:
                            subunitundertest.Information.retInfo.MinTilt = 0;
                            break;
                        case Fields.enumFieldNo.enumSectorID:
                            subunitundertest.Information.retInfo.SectorID = string.Empty;
                            break;
                        case Fields.enumFieldNo.enumInstallerID:
                            subunitundertest.Information.retInfo.InstallerID = string.Empty;
                            break;
                        default:
                            break;
                    }
                }
                if (dut.DeliveryParam != null) //in command 'set tilt', need to add data into msgOut (dut.DeliviryParam) 
                {
                    for (int i = 0; i < dut.DeliveryParam.Length; i++)
                    {
                        AISGComm.aisgMsgOutAddOctet(dut.DeliveryParam[i]);
                    }
                }

                // Keeps a reference to the built I-frame on the subunit, so a later poll with
                // Multi true can put it back into the shared msg_out.
                if (Multi)
                    subunitundertest.Msg_Out = AISGComm.msg_out;
            }
            else
            { //Get response

                // For MRET devices, every reply payload read below is shifted by one octet, so the
                // return code is read at payload[1] instead of payload[0].
                if (device.DeviceType == AISG.enumDeviceType.enumMRETDevice)
                {
                    InHeaderLen++;
                }

                if (Multi)
                    AISGComm.msg_out = subunitundertest.Msg_Out;

                // Response polls only change the frame type. The EP and payload already in msg_out
                // are not rebuilt here.
                AISGComm.msg_out.frameType = FrameTypeSFrame;
            }
            // Address, sequence and ack numbers are refreshed from the device on every poll, so
            // the S-frames carry the counters updated by earlier replies.
            AISGComm.msg_out.address = device.Address;
            AISGComm.msg_out.seqNo = device.SeqNo;
            AISGComm.msg_out.ackNo = device.AckNo;
            AISGComm.msg_out.pf = 1; // change to 0 if you send last I frame with no more reply expected
            // The parameters are reset to a new Identifier before every send.
            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            // The outcome is read back from AISGComm.aisg_no_reply, AISGComm.messageGarbled and
            // AISGComm.msg_in, not from a return value.
            AISGComm.SendMsgWithTimeOut(device.COMPort, 500);
            // Cleared whether or not the send succeeds, so the next command starts without stale
            // data octets.
            dut.DeliveryParam = null;
            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                // Only I-frame replies carry a return code and payload. Other frame types are
                // handled by the RR and DM checks further down.
                if (AISGComm.msg_in.frameType == FrameTypeIFrame)
                {
                    // decodeRes is a bit set. Each Decode*Bit constant tests one condition found
                    // while checking the reply against the device's counters and the sent EP.
                    var decodeRes = AISGComm.decodeMsgIn(device);

                    // An alarm indication is acknowledged by advancing AckNo, and Busy is set so
                    // the loop polls again for the real reply. It returns Pass at once, skipping
                    // the ACK, SEQ and EP checks below.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRes, DecodeAlarmIndicationBit))
                    {
                        LogTest.Warning("device alarm indication");
                        device.AckNo = (byte)((device.AckNo + 1) & 0x07); //cannot check when handing alarm indication.
                        device.Busy = true;
                        return result;
                    }
                    else if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRes, DecodeTypeIFrameBit))
                    { // Check Response type

                        // The reply is acknowledged modulo 8, for example AckNo 7 becomes 0.
                        // Clearing Busy makes SendAISGCommand leave its loop after this poll.
                        device.AckNo = (byte)((device.AckNo + 1) & 0x07);
                        device.Busy = false;

                        // The device's own PollStopWatch restarts on every final I-frame reply,
                        // whatever the parse below finds.
                        device.PollStopWatch.Restart();
                        // An empty payload ends the poll with an error. For get device data the
                        // field name is shown with "enum" removed, so enumAntennaGain is reported
                        // as "Unsupported field: AntennaGain".
                        if (AISGComm.msg_in.payload.Length < 1)
                        {
                            if (Command == EpGetDeviceData)
                            {
                                result.UpdateResult(LogTest.Error("Unsupported field: " + subunitundertest.TargetFieldNo.ToString().Replace("enum", "")));
                            }
                            else
                            {
                                result.UpdateResult(LogTest.Error("Invalid Payload Number of commands"));
                            }
                            return result;
                        }
                        // A return code of 0x00 takes the parse path. Any other value is treated
                        // as a rejection and reported through RETCODE.ConvertToString.
                        if (AISGComm.msg_in.payload[InHeaderLen] == 0x00)
                        {//Typical response
                            byte[] fieldvalue = null;
                            try
                            {
                                switch (Command)
                                {
                                    // The pre-increments step past the return code, so with
                                    // InHeaderLen 0 the tilt comes from payload[1] and payload[2].
                                    // The value is shown in tenths: a raw 45 is reported as "Tilt:
                                    // 4.5". A payload shorter than that throws, and the exception
                                    // is caught below.
                                    case EpGetTilt:
                                        fieldvalue = new byte[] {
                                        AISGComm.msg_in.payload[(++InHeaderLen)],
                                        AISGComm.msg_in.payload[++InHeaderLen],
                                    };
                                        subunitundertest.Information.retInfo.CurrentTilt = Utils.ConvertBytesToUInt(fieldvalue);
                                        result.results = string.Format("Tilt: {0}\r\n", Convert.ToDecimal(subunitundertest.Information.retInfo.CurrentTilt) / 10);
                                        break;
                                    case EpGetDeviceData:
                                        // The field definition is taken from the first subunit of
                                        // the device cast to SRETDevice. If no definition exists,
                                        // a bare Fields object holding only the field number is
                                        // used.
                                        Fields tempField = ((SRETDevice)device).Subunits[0].getField(subunitundertest.TargetFieldNo);

                                        if (tempField == null)
                                        {
                                            tempField = new Fields();
                                            tempField.FieldNo = subunitundertest.TargetFieldNo;
                                        }

                                        // AISG 1.1 replies repeat the field number after the
                                        // return code. When it matches, the offset skips it. A
                                        // mismatch records an error, but the value is still copied
                                        // below.
                                        if (device.AISGVersion == enumAISGVersion.enumAISG11)
                                        {
                                            if (AISGComm.msg_in.payload[InHeaderLen + 1] == (byte)tempField.FieldNo)
                                            {
                                                InHeaderLen++;

                                            }
                                            else
                                            {
                                                result.UpdateResult(LogTest.Error("Wrong feild No in AISG1.1 response.\r\n"));
                                            }
                                        }

                                        // The raw value starts one octet past the current offset
                                        // and runs to the end of the payload. For an AISG 1.1
                                        // reply on a non-MRET device, the offset goes 0, then 1
                                        // after the echoed field number, then 2, so the copy
                                        // starts at payload[2] with Length minus 2 octets.
                                        tempField.CopyRawValue(AISGComm.msg_in.payload, ++InHeaderLen, AISGComm.msg_in.payload.Length - InHeaderLen);

                                        // endIndex is the exact payload length expected for this
                                        // field and version. For example, a field length of 2 with
                                        // offset 2 expects a 4-octet payload.
                                        int endIndex = Fields.getFieldLength(subunitundertest.TargetFieldNo,device.AISGVersion) + InHeaderLen;

                                        if (AISGComm.msg_in.payload.Length != endIndex)
                                        {
                                            // A wrong length on an ASCII field whose value is null
                                            // is reported as uninitialized data. Every other
                                            // mismatch is reported as a wrong octet count.
                                            if (tempField.IsFieldValueNull() && tempField.IsASCIIField())
                                            {
                                                result.UpdateResult(LogTest.Error(Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": Uninitialized Data.\r\n"));
                                            }
                                            else
                                            {
                                                result.UpdateResult(LogTest.Error("Get " + Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": Invalid number octets in payload for uninitialized data.\r\n"));
                                            }
                                        }
                                        if (result.status == TestResult.enumTestStatus.Pass) //because within this if condition, result.update may make result = failed
                                        { //payload length==endIndex, go extract data from message

                                            // Each case stores the decoded value on retInfo and
                                            // writes a display line into result.results.
                                            switch (tempField.FieldNo)
                                            {
                                                case Fields.enumFieldNo.enumAntennaBeamWidth:
                                                    subunitundertest.Information.retInfo.AntennaBeamWidth = tempField.ConverBeamWidthToString().ToString();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.AntennaBeamWidth + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaGain:
                                                    subunitundertest.Information.retInfo.AntennaGain = tempField.ConverAntennaGainToString().ToString();
                                                    result.results = "enumAntennaGain: " + subunitundertest.Information.retInfo.AntennaGain + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaBearing:
                                                    subunitundertest.Information.retInfo.AntennaBearing = tempField.ConvertRawValueToInt();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.AntennaBearing.ToString() + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaFreqBands0x03:
                                                    // The band value is shown as four hex digits, for
                                                    // example a raw 300 becomes "012C". That string
                                                    // selects the operating bands, and their frequency
                                                    // ranges are joined with "; ".
                                                    subunitundertest.Information.retInfo.AntennaFreqBands3 = tempField.ConvertRawValueToInt().ToString("X4");
                                                    subunitundertest.Information.retInfo.AntennaFreqBands3Range = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(tempField.FieldNo,subunitundertest.Information.retInfo.AntennaFreqBands3).Select(o=>o.Freq_Range));
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.AntennaFreqBands3 + "\r\n";
                                                    result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.retInfo.AntennaFreqBands3Range + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaFreqBands0x08:
                                                    subunitundertest.Information.retInfo.AntennaFreqBands8 = tempField.ConvertRawValueToInt().ToString("X4");
                                                    subunitundertest.Information.retInfo.AntennaFreqBands8Range = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(tempField.FieldNo, subunitundertest.Information.retInfo.AntennaFreqBands8).Select(o => o.Freq_Range));
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.AntennaFreqBands8 + "\r\n";
                                                    result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.retInfo.AntennaFreqBands8Range + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaFreqBands0x09:
                                                    subunitundertest.Information.retInfo.AntennaFreqBands9 = tempField.ConvertRawValueToInt().ToString("X4");
                                                    subunitundertest.Information.retInfo.AntennaFreqBands9Range = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(tempField.FieldNo, subunitundertest.Information.retInfo.AntennaFreqBands9).Select(o => o.Freq_Range));
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.AntennaFreqBands9 + "\r\n";
                                                    result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.retInfo.AntennaFreqBands9Range + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaFreqBands0x0A:
                                                    subunitundertest.Information.retInfo.AntennaFreqBandsA = tempField.ConvertRawValueToInt().ToString("X4");
                                                    subunitundertest.Information.retInfo.AntennaFreqBandsARange = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(tempField.FieldNo, subunitundertest.Information.retInfo.AntennaFreqBandsA).Select(o => o.Freq_Range));
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.AntennaFreqBandsA + "\r\n";
                                                    result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.retInfo.AntennaFreqBandsARange + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaFreqBands0x0B:
                                                    subunitundertest.Information.retInfo.AntennaFreqBandsB = tempField.ConvertRawValueToInt().ToString("X4");
                                                    subunitundertest.Information.retInfo.AntennaFreqBandsBRange = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(tempField.FieldNo, subunitundertest.Information.retInfo.AntennaFreqBandsB).Select(o => o.Freq_Range));
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.AntennaFreqBandsB + "\r\n";
                                                    result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.retInfo.AntennaFreqBandsBRange + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaModel:
                                                    subunitundertest.Information.retInfo.AntennaModel = tempField.ConvertRawValueTostring();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.AntennaModel + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaSerial:
                                                    subunitundertest.Information.retInfo.AntennaSerial = tempField.ConvertRawValueTostring();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.AntennaSerial + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumBaseStationID:
                                                    subunitundertest.Information.retInfo.BaseStationID = tempField.ConvertRawValueTostring();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.BaseStationID + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumInstallDate:
                                                    subunitundertest.Information.retInfo.InstallDate = tempField.ConvertRawValueTostring();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.InstallDate + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumMaxSupportedTilt:
                                                    subunitundertest.Information.retInfo.MaxTilt = tempField.ConvertRawValueToUInt();
                                                    // Tilt limits are shown in tenths, for example a raw
                                                    // 120 is reported as 12.
                                                    result.results = String.Format("{0}: {1}\r\n", Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo), Convert.ToDecimal(subunitundertest.Information.retInfo.MaxTilt) / 10);
                                                    break;
                                                case Fields.enumFieldNo.enumMechTilt:
                                                    // Mechanical tilt goes through its own conversion
                                                    // before being shown in tenths like the other tilt
                                                    // fields.
                                                    subunitundertest.Information.retInfo.MechTilt = tempField.ConvertRawValueToMechTilt();
                                                    result.results = String.Format("{0}: {1}\r\n", Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo), Convert.ToDecimal(subunitundertest.Information.retInfo.MechTilt) / 10);
                                                    break;
                                                case Fields.enumFieldNo.enumMinSupportedTilt:
                                                    subunitundertest.Information.retInfo.MinTilt = tempField.ConvertRawValueToUInt();
                                                    result.results = String.Format("{0}: {1}\r\n", Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo), Convert.ToDecimal(subunitundertest.Information.retInfo.MinTilt) / 10);
                                                    break;
                                                case Fields.enumFieldNo.enumSectorID:
                                                    subunitundertest.Information.retInfo.SectorID = tempField.ConvertRawValueTostring();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.SectorID + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumInstallerID:
                                                    subunitundertest.Information.retInfo.InstallerID = tempField.ConvertRawValueTostring();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.InstallerID + "\r\n";
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        break;

                                    case EpGetAlarmStatus:
                                        // Alarm codes are the octets after the return code. Each
                                        // is converted and concatenated with no separator. A
                                        // payload holding only the return code, for example
                                        // {0x00}, is reported as "No Alarm".
                                        if (AISGComm.msg_in.payload.Length > (InHeaderLen + 1))
                                        {
                                            string alarm = string.Empty;
                                            for (int i = InHeaderLen + 1; i < AISGComm.msg_in.payload.Length; i++)
                                            {
                                                alarm += (AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr));
                                            }
                                            result.results = "Alarms: " + alarm + "\r\n";
                                            subunitundertest.Information.Alarm = alarm;
                                        }
                                        else
                                        {
                                            subunitundertest.Information.Alarm = "No Alarm";
                                            result.results = "No Alarm\r\n";

                                        }
                                        break;
                                    case EpClearActiveAlarms:
                                        subunitundertest.Information.Alarm = "No Alarm";
                                        result.results = "Alarms cleared\r\n";


                                        break;

                                    // Set device data, calibrate, set tilt and send config data
                                    // carry no reply data to parse, so a typical reply just
                                    // reports Pass.
                                    default:
                                        result.results = "Pass\r\n";
                                        break;
                                } // switch (command)
                            }
                            catch (Exception ex)
                            {
                                // Parse exceptions, such as a short payload or a failed cast,
                                // become a Fail. The AckNo and Busy updates made above have
                                // already happened.
                                result.UpdateResult(new TestResult(TestResult.enumTestStatus.Fail, "Error: " + ex.Message));
                            }
                        }
                        else
                        {//Reject ,failed response
                            // Every octet after this code is logged as a separate error. The early
                            // return skips the ACK, SEQ and EP checks.
                            if (AISGComm.msg_in.payload[InHeaderLen] == RetCodeFailureInAddressField)
                            {
                                for (int i = InHeaderLen + 1; i < AISGComm.msg_in.payload.Length; i++)
                                {
                                    result.UpdateResult(LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr)));
                                }
                                return result;
                            }
                            else if (InHeaderLen > 0)
                            {
                                if (AISGComm.msg_in.payload[InHeaderLen - 1] == RetCodeFailureInAddressField)
                                {
                                    for (int i = InHeaderLen; i < AISGComm.msg_in.payload.Length; i++)
                                    {
                                        result.UpdateResult(LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr)));
                                    }
                                    return result;
                                }
                            }
                            // Any other rejection is reported as the single return code at the
                            // current offset.
                            result.UpdateResult(LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[InHeaderLen], device.ProdNr)));

                        }//end if (msg_in.payload(0) = AISG.CODE.RetCode_TypicalReponse)
                    }

                    // These checks run for every I-frame reply that did not return early. Each
                    // failed check adds its own error, so one reply can report several.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRes, DecodeNrValueBit))
                    {//Check ackNo
                        result.UpdateResult(LogTest.Error("Invalid ACK Number."));
                    }

                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRes, DecodeNsValueBit))
                   {//Check SeqNo
                        result.UpdateResult(LogTest.Error("Invalid SEQ Number."));
                    }

                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRes, DecodeEpValueBit))
                    {//Check EP
                        result.UpdateResult(LogTest.Error("Invalid EP."));
                    }
                    return result;
                }

                // A type-1 frame counts as an acknowledgement of the sent I-frame only when its
                // ackNo is one past SeqNo modulo 8. For example, SeqNo 7 expects ackNo 0. When it
                // matches, Busy is set so the loop keeps polling. When it does not match, Busy is
                // unchanged and Pass is returned.
                if (AISGComm.msg_in.frameType == FrameTypeRRFrame && ((device.SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
                {
                    device.Busy = true;
                    return result;
                }

                // Marks the device disconnected, so this and every later call fail until the flag
                // is cleared elsewhere.
                if (AISGComm.msg_in.frameType == FrameTypeDMFrame)
                {
                    device.Disconnected = true;
                    result.UpdateResult(LogTest.Error("Device disconnected."));
                    return result;
                }
            }
            else
            {
                // No reply and a garbled message are checked separately, so both errors are added
                // if both flags are set.
                if (AISGComm.aisg_no_reply)
                {
                    result.UpdateResult(LogTest.Error("Device No Reply."));

                }

                if (AISGComm.messageGarbled)
                {
                    result.UpdateResult(LogTest.Error("Device Message Garbled."));
                }
            }
            return result;

        }

        /// <summary>
        /// Returns the poll-loop limit in milliseconds: 600000 (ten minutes) for the listed codes,
        /// including calibrate and set tilt, and 2000 for every other code.
        /// </summary>
        private static long ActionCompleteTimeOut(byte ep)
        {
            switch (ep)//commands that may need long waitting time
            {
                case 0x0A:
                case EpCalibrate:
                case EpSetTilt:
                case 0x80:
                case 0x81:

                    return 600000; //10mins

                default:
                    return 2000;// 2seconds
            }
        }

        /// <summary>
        /// True only for set and get device data. Those two are the commands that get the
        /// field-number octet and the retInfo reset in SendAISGCommandScript.
        /// </summary>
        private static bool IsSetAndGetDeviceDataCommand(byte ep)
        {
            switch (ep)
            {
                case EpSetDeviceData:
                case EpGetDeviceData:
                    return true;
                default:
                    return false;
            }

        }
    }
}
