/*
 * Runs single AISG antenna commands against one subunit of a device under test and turns each
 * reply into a TestResult and stored subunit values. Each public entry point takes a
 * ShareScriptArgs from args[0] and passes a fixed function number to SendAISGCommand.
 * SendAISGCommand checks prerequisites, then calls SendAISGCommandScript every 250 ms until a call
 * fails, the device stops being busy, or the command's timeout passes. SendAISGCommandScript
 * builds the outgoing frame in the static AISGComm.msg_out, sends it and reads AISGComm.msg_in, so
 * every call shares that global message state with the device's SeqNo, AckNo and Busy values and
 * the static stopwatch.
 */
using SolleNix.AISG;
using static SolleNix.CSLog.Output;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SolleNix.Scripts
{
    /// <summary>
    /// Script entry points for antenna subunit commands. Every public method has the same shape: it
    /// casts args[0] to ShareScriptArgs and passes one function number to SendAISGCommand. It also
    /// stores the outcome in scriptArgs.Result, so callers can read the outcome either from the
    /// return value or from the arguments object.
    /// </summary>
    internal class MRETScript
    {
        /// <summary>
        /// Function numbers written as the first payload octet through aisgMsgOutAddEp. The same
        /// values choose the timeout, the extra octets added to the frame and how the reply is
        /// decoded. 133 is not defined, so no entry point sends it.
        /// </summary>
        private const byte CMD_CALIBRATE = 128;
        private const byte CMD_SET_TILT = 129;
        private const byte CMD_QUERY_TILT = 130;
        private const byte CMD_SET_DEVICE_DATA = 131;
        private const byte CMD_GET_DEVICE_DATA = 132;
        private const byte CMD_CLEAR_SUBUNIT_ACTIVE_ALARMS = 134;
        private const byte CMD_GET_SUBUNIT_ALARM_STATUS = 135;
        private const byte CMD_GET_NUMBER_OF_ANTENNAS = 136;
        private const byte CMD_SEND_CONFIGURATION_DATA = 137;

        /// <summary>
        /// Sends the configuration-data function. It is not in CommandNeedSubunitNr, so the frame
        /// carries no subunit octet and the status octet is read at payload[0]. Any bytes in
        /// dut.DeliveryParam are appended as its parameters.
        /// </summary>
        public static TestResult ANTENNA_SEND_CONFIG_DATA(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, CMD_SEND_CONFIGURATION_DATA);

            return result;
        }

        /// <summary>
        /// Sends the number-of-antennas function without a subunit octet. The decode switch has no
        /// case for it, so a status of 0 only yields "Pass" and the count is not extracted here.
        /// </summary>
        public static TestResult ANTENNA_GET_NUMBER_ANTENNAS(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, CMD_GET_NUMBER_OF_ANTENNAS);

            return result;
        }

        /// <summary>
        /// Sends the alarm-status function for the subunit in scriptArgs.SubunitNr. The reply's
        /// alarm codes end up in subunit Information.Alarm.
        /// </summary>
        public static TestResult ANTENNA_GET_ALARM_STATUS(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, CMD_GET_SUBUNIT_ALARM_STATUS);

            return result;
        }

        /// <summary>
        /// Sends the clear-active-alarms function. On a status-0 reply, Information.Alarm is set to
        /// "No Alarm".
        /// </summary>
        public static TestResult ANTENNA_CLEAR_ACTIVE_ALARMS(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, CMD_CLEAR_SUBUNIT_ACTIVE_ALARMS);

            return result;
        }

        /// <summary>
        /// Reads the field chosen by subunit.TargetFieldNo. Its value is decoded into the matching
        /// retInfo property and into TestResult.results.
        /// </summary>
        public static TestResult ANTENNA_GET_DEVICE_DATA(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, CMD_GET_DEVICE_DATA);

            return result;
        }

        /// <summary>
        /// Writes the field chosen by subunit.TargetFieldNo. The value bytes must already be in
        /// dut.DeliveryParam, because they are appended after the field-number octet and then
        /// cleared.
        /// </summary>
        public static TestResult ANTENNA_SET_DEVICE_DATA(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, CMD_SET_DEVICE_DATA);

            return result;
        }

        /// <summary>
        /// Calibration uses the 10-minute timeout from ActionCompleteTimeOut, so the busy polling
        /// can run for a long time before a timeout is reported.
        /// </summary>
        public static TestResult ANTENNA_CALIBRATE(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, CMD_CALIBRATE);
            return result;
        }

        /// <summary>
        /// Queries the current tilt. The two value octets are stored in retInfo.CurrentTilt and
        /// shown divided by 10.
        /// </summary>
        public static TestResult ANTENNA_GET_TILT(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, CMD_QUERY_TILT);
            return result;
        }

        /// <summary>
        /// Sets the tilt using bytes from dut.DeliveryParam, with the same 10-minute timeout as
        /// calibration.
        /// </summary>
        public static TestResult ANTENNA_SET_TILT(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendAISGCommand(scriptArgs, CMD_SET_TILT);
            return result;
        }

        /// <summary>
        /// Runs one command to completion by polling. The TestResult starts as Pass, so a
        /// prerequisites failure skips the device entirely. If SendAISGCommandScript or the device
        /// access throws, the exception message is added as an error instead of escaping.
        /// </summary>
        private static TestResult SendAISGCommand(SharedScript.ShareScriptArgs scriptArgs, byte ep)
        {
            TestResult TestResult = new TestResult(TestResult.enumTestStatus.Pass);
            AISG.Device device = null;

            DUT dut = scriptArgs.dut;
            // Resolves the subunit once. The same object is then written by every poll in the loop
            // below.
            Subunit subunitundertest = SharedScript.GetSubunitByNr(dut, scriptArgs.SubunitNr);

            long milliSecCounter = 0;
            // Fixed per function number: 600000 ms for long actions, otherwise 2000 ms.
            long TimeOut = ActionCompleteTimeOut(ep);

            // testPrerequisites fills device through the ref argument. device stays null unless
            // the prerequisites set it, which is why the loop runs only when the status is still
            // Pass.
            TestResult.AddResult(SharedScript.testPrerequisites(ref device, scriptArgs.dut));
            if (TestResult.status == TestResult.enumTestStatus.Pass)
            {
                try
                {
                    // Replaces the shared static stopwatch, so the elapsed time counts from the
                    // start of this command only.
                    stopwatch = new PollStopwatchTimer();
                    stopwatch.Start();

                    milliSecCounter = 0;

                    // Each pass replaces TestResult with the latest attempt, so the returned
                    // result describes the last poll, not an accumulation of them. A reply with
                    // alarm indication, or a frameType 1 acknowledgement, sets device.Busy and
                    // keeps the loop going.
                    do
                    {
                        TestResult = SendAISGCommandScript(device, dut, subunitundertest, ep);
                        // Stops polling on the first failure, or once a reply has cleared Busy.
                        // Both the first send and every busy poll are checked here.
                        if (TestResult.status == TestResult.enumTestStatus.Fail || (!device.Busy))
                        {
                            break;
                        }
                        // Waits 250 ms before the next poll. With the 2000 ms default this allows
                        // at most about eight polls, fewer because each send can itself wait up to
                        // 500 ms.
                        Utils.sleep(250);
                        milliSecCounter = stopwatch.ElapsedMilliseconds;
                    } while (milliSecCounter < TimeOut);

                    // Reached only when the loop ran out of time with the device still busy. The
                    // timeout error replaces the result of the last poll.
                    if (milliSecCounter > TimeOut)
                    {
                        TestResult = LogTest.Error("Response Timeout");
                    }
                }
                catch (Exception ex)
                {
                    // UpdateResult merges the error into whatever the last poll produced, instead
                    // of replacing it.
                    TestResult.UpdateResult(LogTest.Error(ex.Message));
                }
            }
            // The result is written back to the shared arguments as well as returned.
            scriptArgs.Result = TestResult;
            return TestResult;
        }

        /// <summary>
        /// A single stopwatch is shared by every command run in the class. SendAISGCommand replaces
        /// it at the start of each run.
        /// </summary>
        private static PollStopwatchTimer stopwatch = new PollStopwatchTimer();

        /// <summary>
        /// Single AISG 1.0 and 1.1 command script. It will send the command and
        /// wait for the prompt and decode the Message.
        /// </summary>
        /// <param name="device">Device under test</param>
        /// <param name="dut">DUT holding the delivery parameters</param>
        /// <param name="subunitundertest">Subunit under test</param>
        /// <param name="Command">Command function</param>
        /// <param name="Multi">Is multiple command </param>
        /// <returns> TestResult </returns>
        private static TestResult SendAISGCommandScript(AISG.Device device, DUT dut, Subunit subunitundertest, byte Command, bool Multi = false)
        {
            // Every path returns this object. A non-final poll therefore still reports Pass, and
            // the caller decides from device.Busy whether to poll again.
            TestResult TestResult = new TestResult(TestResult.enumTestStatus.Pass);

            // Once a frameType 15 reply has set Disconnected, every later call fails here without
            // sending anything.
            if (device.Disconnected)
            {
                TestResult.UpdateResult(LogTest.Error("Device Disconnected (DM)."));
                return TestResult;
            }

            // Read position of the status octet in the reply payload. It is 0 by default and 1
            // when the payload starts with the subunit number.
            int startPos = 0;

            // A fresh command frame is built only when no earlier command is still in progress.
            // Otherwise the previous frame content is reused for a poll.
            if (!device.Busy)
            {
                // The sequence number is kept to three bits and advanced once per new command. For
                // example, 7 becomes (7+1)&7 = 0.
                device.SeqNo = (byte)((device.SeqNo + 1) & 7);
                // frameType 0 marks a frame that carries a new function. The busy branch sets 1
                // instead.
                AISG.AISGComm.msg_out.frameType = 0;
                // Insert Function Number (Operation/Response) Field (Command)
                AISG.AISGComm.aisgMsgOutAddEp(Command, device.AISGVersion);
                if (CommandNeedSubunitNr(Command))
                {
                    // Insert Subunit Number Field
                    startPos++;
                    // The subunit number comes from strings such as "t2": removing "t" gives "2",
                    // and the value 2 is sent as one octet. The same conversion is used later to
                    // check the reply.
                    AISG.AISGComm.aisgMsgOutAddOctet((byte)Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", "")), 0);
                }
                if (IsSetAndGetDeviceDataCommand(Command))
                {
                    // For device-data functions, the field number octet follows the subunit octet,
                    // and the value bytes, if any, come from DeliveryParam below.
                    AISG.AISGComm.aisgMsgOutAddOctet((byte)subunitundertest.TargetFieldNo, 0);
                    // Before the request goes out, the retInfo value for the target field is
                    // reset. If the read fails or is rejected, no earlier value stays visible. A
                    // TargetFieldNo not listed here is left untouched.
                    switch (subunitundertest.TargetFieldNo)
                    {
                        case AISG.Fields.enumFieldNo.enumAntennaBeamWidth:
                            subunitundertest.Information.retInfo.AntennaBeamWidth = string.Empty;
                            break;
                        case AISG.Fields.enumFieldNo.enumAntennaGain:
                            subunitundertest.Information.retInfo.AntennaGain = string.Empty;
                            break;
                        case AISG.Fields.enumFieldNo.enumAntennaBearing:
                            subunitundertest.Information.retInfo.AntennaBearing = 0;
                            break;
                        case AISG.Fields.enumFieldNo.enumAntennaFreqBands0x03:
                            subunitundertest.Information.retInfo.AntennaFreqBands3 = string.Empty;
                            subunitundertest.Information.retInfo.AntennaFreqBands3Range = string.Empty;
                            break;
                        case AISG.Fields.enumFieldNo.enumAntennaFreqBands0x08:
                            subunitundertest.Information.retInfo.AntennaFreqBands8 = string.Empty;
                            subunitundertest.Information.retInfo.AntennaFreqBands8Range = string.Empty;
                            break;
                        case AISG.Fields.enumFieldNo.enumAntennaFreqBands0x09:
                            subunitundertest.Information.retInfo.AntennaFreqBands9 = string.Empty;
                            subunitundertest.Information.retInfo.AntennaFreqBands9Range = string.Empty;
                            break;
                        case AISG.Fields.enumFieldNo.enumAntennaFreqBands0x0A:
                            subunitundertest.Information.retInfo.AntennaFreqBandsA = string.Empty;
                            subunitundertest.Information.retInfo.AntennaFreqBandsARange = string.Empty;
                            break;
                        case AISG.Fields.enumFieldNo.enumAntennaFreqBands0x0B:
                            subunitundertest.Information.retInfo.AntennaFreqBandsB = string.Empty;
                            subunitundertest.Information.retInfo.AntennaFreqBandsBRange = string.Empty;
                            break;
                        case AISG.Fields.enumFieldNo.enumAntennaModel:
                            subunitundertest.Information.retInfo.AntennaModel = string.Empty;
                            break;
                        case AISG.Fields.enumFieldNo.enumAntennaSerial:
                            subunitundertest.Information.retInfo.AntennaSerial = string.Empty;
                            break;
                        case AISG.Fields.enumFieldNo.enumBaseStationID:
                            subunitundertest.Information.retInfo.BaseStationID = string.Empty;
                            break;
                        case AISG.Fields.enumFieldNo.enumInstallDate:
                            subunitundertest.Information.retInfo.InstallDate = string.Empty;
                            break;
                        case AISG.Fields.enumFieldNo.enumMaxSupportedTilt:
                            subunitundertest.Information.retInfo.MaxTilt = 0;
                            break;
                        case AISG.Fields.enumFieldNo.enumMechTilt:
                            subunitundertest.Information.retInfo.MechTilt = 0;
                            break;
                        case AISG.Fields.enumFieldNo.enumMinSupportedTilt:
                            subunitundertest.Information.retInfo.MinTilt = 0;
                            break;
                        case AISG.Fields.enumFieldNo.enumSectorID:
                            subunitundertest.Information.retInfo.SectorID = string.Empty;
                            break;
                        case AISG.Fields.enumFieldNo.enumInstallerID:
                            subunitundertest.Information.retInfo.InstallerID = string.Empty;
                            break;
                    }
                }
                // Caller-supplied parameter bytes are appended after the function and subunit
                // octets, in order. They are added only to a new command frame and never to a busy
                // poll.
                if (dut.DeliveryParam != null)
                {
                    for (int i = 0; i < dut.DeliveryParam.Length; i++)
                    {
                        AISG.AISGComm.aisgMsgOutAddOctet(dut.DeliveryParam[i], 0);
                    }
                }
                // In multi mode, the built frame is saved on the subunit so that a later busy poll
                // for this subunit can restore it.
                if (Multi) subunitundertest.Msg_Out = AISG.AISGComm.msg_out;
            }
            else
            {
                if (CommandNeedSubunitNr(Command))
                {
                    // For a command that carries the subunit number the status octet follows it,
                    // so the read position moves past it here. Without this, a poll reply would
                    // be read one octet too early.
                    startPos++;
                }

                // Restores the subunit's own saved frame before polling, because the static
                // msg_out may have been overwritten by another subunit's command in the meantime.
                if (Multi) AISG.AISGComm.msg_out = subunitundertest.Msg_Out;
                // A poll frame reuses the current payload but is marked as frameType 1.
                AISG.AISGComm.msg_out.frameType = 1;
            }

            // Header values are refreshed on every send, so a poll carries the current AckNo after
            // an alarm-indication reply has advanced it.
            AISG.AISGComm.msg_out.address = device.Address;
            AISG.AISGComm.msg_out.seqNo = device.SeqNo;
            AISG.AISGComm.msg_out.ackNo = device.AckNo;
            AISG.AISGComm.msg_out.pf = 1;

            // Parameters are reset to a new Identifier before every send.
            AISG.AISGComm.msg_out.parameters = new AISG.AISGComm.Identifier();
            //  Send to device
            AISG.AISGComm.SendMsgWithTimeOut(device.COMPort, 500);

            // DeliveryParam is consumed by the first send. Polls and later commands start without
            // parameters unless the caller sets them again.
            dut.DeliveryParam = null;

            if (!AISG.AISGComm.aisg_no_reply && !AISG.AISGComm.messageGarbled)
            {
                // A frameType 0 reply carries a decoded response. Other frame types below are
                // either busy acknowledgements or a disconnect.
                if (AISG.AISGComm.msg_in.frameType == 0)
                {
                    // reply message received, Parse Msg
                    int resultflags = AISG.AISGComm.decodeMsgIn(device);
                    // Alarm indication: the frame is acknowledged by advancing AckNo and Busy is
                    // set, so the loop in SendAISGCommand polls again with the result still Pass.
                    if (AISG.AISGComm.CheckErrorInDecodeMsgInResult(resultflags, 16))
                    {
                        LogTest.Warning("device alarm indication");
                        device.AckNo = (byte)((device.AckNo + 1) & 7);
                        device.Busy = true;
                        return TestResult;
                    }
                    else if (AISG.AISGComm.CheckErrorInDecodeMsgInResult(resultflags, 32))
                    {
                        // An accepted response ends the command: AckNo advances, Busy is cleared
                        // so the polling loop stops, and the device's poll stopwatch restarts.
                        device.AckNo = (byte)((device.AckNo + 1) & 7);
                        device.Busy = false;
                        device.PollStopWatch.Restart();
                        // An empty payload has no status octet to read, so it is failed before any
                        // indexing.
                        if (AISG.AISGComm.msg_in.payload.Length < 1)
                        {
                            TestResult.UpdateResult(LogTest.Error("Invalid Payload Number of commands"));
                            return TestResult;
                        }
                        if (CommandNeedSubunitNr(Command))
                        {
                            // For functions that carry a subunit number, payload[0] must echo the
                            // number that was sent. For example, "t2" expects 2, and a mismatch
                            // fails before the status octet is read.
                            if (AISG.AISGComm.msg_in.payload[0] != (byte)Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", "")))
                            {
                                TestResult.UpdateResult(LogTest.Error("Invalid SubunitNr in response."));
                                return TestResult;
                            }
                        }
                        // Parameters Pocessing
                        if (AISG.AISGComm.msg_in.payload[startPos] == 0)
                        {
                            // 0x00: OK
                            // 0x01: Unknown command
                            // 0x02: Bad data
                            // 0x03: Unspecified error
                            // 0x04: Busy / Overload
                            // 0x05: Actuator disabled
                            // 0x06: Invalid Subunit address
                            // 0x07: Subunit is busy
                            // 0x08: Feedback not working
                            // 0x09: Calibration failure
                            // 0x0A: End after limit
                            // 0x0B: Not supported
                            // 0x0C - 0x0F: Reserved
                            // 0x40 - 0x7F: Reserved (Model-Specific)
                            // 0x80 - 0xFF: Reserved for extended error

                            byte[] temp = null;
                            // Decoding indexes the payload by position. A reply shorter than a
                            // case expects throws, and that exception becomes a Fail result
                            // instead of stopping the polling loop.
                            try
                            {
                                // Only functions with a value to read have their own case. All
                                // others only confirm the OK status.
                                switch (Command)
                                {
                                    case CMD_QUERY_TILT:
                                        {
                                            // The two octets after the status octet hold the tilt.
                                            // With a subunit octet, startPos goes 1, 2, 3, so
                                            // payload[2] and payload[3] are read.
                                            temp = new byte[] { AISG.AISGComm.msg_in.payload[++startPos], AISG.AISGComm.msg_in.payload[++startPos] };
                                            subunitundertest.Information.retInfo.CurrentTilt = Utils.ConvertBytesToUInt(temp);
                                            // The raw value counts tenths. For example, a raw 35
                                            // is shown as "Tilt: 3.5".
                                            TestResult.results = string.Format("Tilt: {0}\r\n",Convert.ToDecimal(subunitundertest.Information.retInfo.CurrentTilt) / 10);
                                            break;
                                        }
                                    case CMD_GET_DEVICE_DATA:
                                        {
                                            // Finds the stored field object for this subunit.
                                            // Subunit "t1" maps to Subunits[0], so numbering on
                                            // the wire starts at 1 while the list index starts at
                                            // 0.
                                            AISG.Fields field = ((AISG.MRETDevice)device).Subunits[Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", "")) - 1].getField(subunitundertest.TargetFieldNo);

                                            // If the device has no stored field for this number, a
                                            // new Fields object tagged with the target number
                                            // holds the decoded value.
                                            if (field == null)
                                            {
                                                field = new AISG.Fields();
                                                field.FieldNo = subunitundertest.TargetFieldNo;
                                            }
                                            // An AISG 1.1 reply repeats the field number after the
                                            // status octet. The read position moves past it only
                                            // when it matches the requested field, and a mismatch
                                            // is recorded as an error.
                                            if (device.AISGVersion == enumAISGVersion.enumAISG11)
                                            {
                                                // AISG 1.1 has direct feild Data
                                                if (AISG.AISGComm.msg_in.payload[startPos + 1] == (byte)field.FieldNo)
                                                {
                                                    startPos++;
                                                }
                                                else
                                                {
                                                    TestResult.UpdateResult(LogTest.Error("Wrong feild No in AISG1.1 response.\r\n"));
                                                }
                                            }
                                            // Copies everything after the current position as the
                                            // raw value. With subunit 2 and AISG 1.1, a payload
                                            // [2, 0, field, v1, v2] moves startPos to 2 before
                                            // this line and copies 2 octets starting at index 3.
                                            field.CopyRawValue(AISG.AISGComm.msg_in.payload, ++startPos, AISG.AISGComm.msg_in.payload.Length - startPos);
                                            
                                            // The expected payload length is the field's defined
                                            // length plus the octets before the value. In the
                                            // example above, a 2-octet field gives 2 + 3 = 5,
                                            // which matches the 5-octet payload.
                                            int Length = AISG.Fields.getFieldLength(subunitundertest.TargetFieldNo, device.AISGVersion) + startPos;
                                            if (AISG.AISGComm.msg_in.payload.Length != Length)
                                            {
                                                // On a length mismatch, an ASCII field whose value
                                                // reads as null is reported as uninitialized data.
                                                // Any other mismatch is reported as a bad octet
                                                // count.
                                                if (field.IsFieldValueNull() && field.IsASCIIField())
                                                {
                                                    TestResult.UpdateResult(LogTest.Error(AISG.Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": Uninitialized Data.\r\n"));
                                                }
                                                else
                                                {
                                                    TestResult.UpdateResult(LogTest.Error("Get " + AISG.Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": Invalid number octets in payload for uninitialized data.\r\n"));
                                                }
                                            }

                                            // The decoded value is stored in retInfo only while no
                                            // error has been recorded. After a failure, the value
                                            // cleared before sending stays empty.
                                            if (TestResult.status == TestResult.enumTestStatus.Pass)
                                            {
                                                switch (field.FieldNo)
                                                {
                                                    case AISG.Fields.enumFieldNo.enumAntennaBeamWidth:
                                                        subunitundertest.Information.retInfo.AntennaBeamWidth = field.ConverBeamWidthToString().ToString();
                                                        TestResult.results = "AntennaBeamWidth: " + subunitundertest.Information.retInfo.AntennaBeamWidth + "\r\n";
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumAntennaGain:
                                                        subunitundertest.Information.retInfo.AntennaGain = field.ConverAntennaGainToString().ToString();
                                                        TestResult.results = "enumAntennaGain: " + subunitundertest.Information.retInfo.AntennaGain + "\r\n";
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumAntennaBearing:
                                                        // Bearing is stored as a plain integer taken from
                                                        // the raw octets.
                                                        subunitundertest.Information.retInfo.AntennaBearing = field.ConvertRawValueToInt();
                                                        TestResult.results = string.Format("AntennaBearing: {0}\r\n", subunitundertest.Information.retInfo.AntennaBearing);
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumAntennaFreqBands0x03:
                                                        // The frequency-band value is kept as four hex
                                                        // digits, so 257 becomes "0101". That string is then
                                                        // looked up in ThreeGPP_Release_Operation_Bands, and
                                                        // the Freq_Range of every matching band is joined
                                                        // with "; ".
                                                        subunitundertest.Information.retInfo.AntennaFreqBands3 = field.ConvertRawValueToInt().ToString("X4");
                                                        subunitundertest.Information.retInfo.AntennaFreqBands3Range = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.retInfo.AntennaFreqBands3).Select(o => o.Freq_Range));
                                                        TestResult.results = "AntennaFreqBands3: " + subunitundertest.Information.retInfo.AntennaFreqBands3 + "\r\nAntennaFreqBands3Range: " + subunitundertest.Information.retInfo.AntennaFreqBands3Range + "\r\n";
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumAntennaFreqBands0x08:
                                                        subunitundertest.Information.retInfo.AntennaFreqBands8 = field.ConvertRawValueToInt().ToString("X4");
                                                        subunitundertest.Information.retInfo.AntennaFreqBands8Range = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.retInfo.AntennaFreqBands8).Select(o => o.Freq_Range));
                                                        TestResult.results = "AntennaFreqBands8: " + subunitundertest.Information.retInfo.AntennaFreqBands8 + "\r\nAntennaFreqBands8Range: " + subunitundertest.Information.retInfo.AntennaFreqBands8Range + "\r\n";
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumAntennaFreqBands0x09:
                                                        subunitundertest.Information.retInfo.AntennaFreqBands9 = field.ConvertRawValueToInt().ToString("X4");
                                                        subunitundertest.Information.retInfo.AntennaFreqBands9Range = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.retInfo.AntennaFreqBands9).Select(o => o.Freq_Range));
                                                        TestResult.results = "AntennaFreqBands9: " + subunitundertest.Information.retInfo.AntennaFreqBands9 + "\r\nAntennaFreqBands9Range: " + subunitundertest.Information.retInfo.AntennaFreqBands9Range + "\r\n";
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumAntennaFreqBands0x0A:
                                                        subunitundertest.Information.retInfo.AntennaFreqBandsA = field.ConvertRawValueToInt().ToString("X4");
                                                        subunitundertest.Information.retInfo.AntennaFreqBandsARange = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.retInfo.AntennaFreqBandsA).Select(o => o.Freq_Range));
                                                        TestResult.results = "AntennaFreqBandsA: " + subunitundertest.Information.retInfo.AntennaFreqBandsA + "\r\nAntennaFreqBandsARange: " + subunitundertest.Information.retInfo.AntennaFreqBandsARange + "\r\n";
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumAntennaFreqBands0x0B:
                                                        subunitundertest.Information.retInfo.AntennaFreqBandsB = field.ConvertRawValueToInt().ToString("X4");
                                                        subunitundertest.Information.retInfo.AntennaFreqBandsBRange = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.retInfo.AntennaFreqBandsB).Select(o => o.Freq_Range));
                                                        TestResult.results = "AntennaFreqBandsB: " + subunitundertest.Information.retInfo.AntennaFreqBandsB + "\r\nAntennaFreqBandsBRange: " + subunitundertest.Information.retInfo.AntennaFreqBandsBRange + "\r\n";
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumAntennaModel:
                                                        // Text fields such as model, serial, IDs and install
                                                        // date are stored as the raw octets converted to a
                                                        // string. The display label comes from
                                                        // ConvertFieldNoToString.
                                                        subunitundertest.Information.retInfo.AntennaModel = field.ConvertRawValueTostring();
                                                        TestResult.results = AISG.Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.AntennaModel + "\r\n";
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumAntennaSerial:
                                                        subunitundertest.Information.retInfo.AntennaSerial = field.ConvertRawValueTostring();
                                                        TestResult.results = AISG.Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.AntennaSerial + "\r\n";
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumBaseStationID:
                                                        subunitundertest.Information.retInfo.BaseStationID = field.ConvertRawValueTostring();
                                                        TestResult.results = AISG.Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.BaseStationID + "\r\n";
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumInstallDate:
                                                        subunitundertest.Information.retInfo.InstallDate = field.ConvertRawValueTostring();
                                                        TestResult.results = AISG.Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.InstallDate + "\r\n";
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumMaxSupportedTilt:
                                                        // Supported tilt limits are stored raw and shown in
                                                        // tenths, the same as the current tilt.
                                                        subunitundertest.Information.retInfo.MaxTilt = field.ConvertRawValueToUInt();
                                                        TestResult.results = string.Format("{0}: {1}\r\n", AISG.Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo), Convert.ToDecimal(subunitundertest.Information.retInfo.MaxTilt) / 10);
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumMechTilt:
                                                        // Mechanical tilt uses its own raw conversion,
                                                        // ConvertRawValueToMechTilt, and is shown divided by
                                                        // 10.
                                                        subunitundertest.Information.retInfo.MechTilt = field.ConvertRawValueToMechTilt();
                                                        TestResult.results = string.Format("{0}: {1}\r\n", AISG.Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo), Convert.ToDecimal(subunitundertest.Information.retInfo.MechTilt) / 10);
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumMinSupportedTilt:
                                                        subunitundertest.Information.retInfo.MinTilt = field.ConvertRawValueToUInt();
                                                        TestResult.results = string.Format("{0}: {1}\r\n", AISG.Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo), Convert.ToDecimal(subunitundertest.Information.retInfo.MinTilt) / 10);
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumSectorID:
                                                        subunitundertest.Information.retInfo.SectorID = field.ConvertRawValueTostring();
                                                        TestResult.results = AISG.Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.SectorID + "\r\n";
                                                        break;

                                                    case AISG.Fields.enumFieldNo.enumInstallerID:
                                                        subunitundertest.Information.retInfo.InstallerID = field.ConvertRawValueTostring();
                                                        TestResult.results = AISG.Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.retInfo.InstallerID + "\r\n";
                                                        break;
                                                }
                                            }
                                            break;
                                        }
                                    case CMD_GET_SUBUNIT_ALARM_STATUS:
                                        {
                                            // Every octet after the status octet is an alarm code.
                                            // If there is none, the subunit is reported as having
                                            // no alarm.
                                            if (AISG.AISGComm.msg_in.payload.Length > (startPos + 1))
                                            {
                                                string tempstring = string.Empty;
                                                for (int i = startPos + 1; i < AISG.AISGComm.msg_in.payload.Length; i++)
                                                {
                                                    // Each code is converted to text using the device's
                                                    // ProdNr, and the texts are joined with no
                                                    // separator.
                                                    tempstring += AISG.AISGComm.RETCODE.ConvertToString(AISG.AISGComm.msg_in.payload[i], device.ProdNr);
                                                }
                                                TestResult.results = "Alarms: " + tempstring + "\r\n";
                                                subunitundertest.Information.Alarm = tempstring;
                                            }
                                            else
                                            {
                                                subunitundertest.Information.Alarm = "No Alarm";
                                                TestResult.results = "No Alarm\r\n";
                                            }
                                            break;
                                        }
                                    case CMD_CLEAR_SUBUNIT_ACTIVE_ALARMS:
                                        {
                                            // On a successful clear, the stored alarm text is
                                            // reset without asking the device again.
                                            subunitundertest.Information.Alarm = "No Alarm";
                                            TestResult.results = "Alarms cleared\r\n";
                                            break;
                                        }
                                    default:
                                        {
                                            // Functions without a value to decode, for example set
                                            // tilt, calibrate and set device data, report only
                                            // "Pass".
                                            TestResult.results = "Pass\r\n";
                                            break;
                                        }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A decode exception, such as a short payload, is turned into a
                                // Fail entry that carries the exception message.
                                TestResult.UpdateResult(new TestResult(TestResult.enumTestStatus.Fail, "Error: " + ex.Message));
                            }
                        }
                        else if (AISG.AISGComm.msg_in.payload[startPos] == 11)
                        {
                            // ERROR RECEIVED 0x0B..Not Supported
                            for (int i = startPos + 1; i < AISG.AISGComm.msg_in.payload.Length; i++)
                            {
                                // Each octet after the 0x0B status is converted through RETCODE
                                // and added as its own error entry.
                                TestResult.UpdateResult(LogTest.Error(AISG.AISGComm.RETCODE.ConvertToString(AISG.AISGComm.msg_in.payload[i], device.ProdNr)));
                            }
                            return TestResult;
                        }
                        else
                        {
                            // If the octet just before the read position is 11, the octets from
                            // the read position onward are each reported as return-code errors.
                            // This check applies only when startPos is above 0, that is, when a
                            // subunit octet comes first.
                            if (startPos > 0 && AISG.AISGComm.msg_in.payload[startPos - 1] == 11)
                            {
                                // ERROR RECEIVED 0x0B..Not Supported
                                for (int i = startPos; i < AISG.AISGComm.msg_in.payload.Length; i++)
                                {
                                    TestResult.UpdateResult(LogTest.Error(AISG.AISGComm.RETCODE.ConvertToString(AISG.AISGComm.msg_in.payload[i], device.ProdNr)));
                                }
                                return TestResult;
                            }
                            // Any other nonzero status becomes one error, using that status
                            // octet's RETCODE text.
                            TestResult.UpdateResult(LogTest.Error(AISG.AISGComm.RETCODE.ConvertToString(AISG.AISGComm.msg_in.payload[startPos], device.ProdNr)));
                        }
                    }
                    // These flag checks run after the response handling, for any decoded frameType
                    // 0 reply that had no alarm indication. Each set bit adds its own error.
                    if (AISG.AISGComm.CheckErrorInDecodeMsgInResult(resultflags, 1))
                    {
                        TestResult.UpdateResult(LogTest.Error("Invalid ACK Number."));
                    }
                    if (AISG.AISGComm.CheckErrorInDecodeMsgInResult(resultflags, 2))
                    {
                        TestResult.UpdateResult(LogTest.Error("Invalid SEQ Number."));
                    }
                    if (AISG.AISGComm.CheckErrorInDecodeMsgInResult(resultflags, 8))
                    {
                        TestResult.UpdateResult(LogTest.Error("Invalid EP."));
                    }
                    return TestResult;
                }
                else if ((AISG.AISGComm.msg_in.frameType == 1) && (((device.SeqNo + 1) & 7) == AISG.AISGComm.msg_in.ackNo))
                {
                    // The device acknowledged the command frame whose sequence number is one past
                    // the current one, but has not finished yet. Busy is set so the caller keeps
                    // polling.
                    device.Busy = true;
                    return TestResult;
                }
                else if (AISG.AISGComm.msg_in.frameType == 15)
                { // Device Disconnected
                    // Marks the device so that every later call fails at the Disconnected check
                    // without sending.
                    device.Disconnected = true;
                    TestResult.UpdateResult(LogTest.Error("Device disconnected."));
                    return TestResult;
                }
            }
            else
            {
                // A missing reply and a garbled reply are checked independently, so both errors
                // can appear together.
                if (AISG.AISGComm.aisg_no_reply) TestResult.UpdateResult(LogTest.Error("Device No Reply."));
                if (AISG.AISGComm.messageGarbled) TestResult.UpdateResult(LogTest.Error("Device Message Garbled."));
            }
            // Reached for a reply frame type that none of the branches above handle. The result
            // stays unchanged and Busy is not touched.
            return TestResult;
        }

        #region "HelperFunction: ActionCompleteTimeOut"

        /// <summary>
        /// Helper function returns timeout value
        /// </summary>
        /// <param name="ep">EP in msg_in</param>
        /// <returns> timeout value in milliseconds </returns>
        private static long ActionCompleteTimeOut(byte ep)
        {
            // 10, 49 and 51 are grouped with calibrate and set tilt and get the same 600000 ms (10
            // minute) limit. Every other function gets 2000 ms.
            switch (ep)
            {
                case 10:
                case 49:
                case 51:
                case CMD_CALIBRATE:
                case CMD_SET_TILT:
                    // 10 min timeout
                    return 600000;
                default:
                    return 2000;
            }
        }

        #endregion "HelperFunction: ActionCompleteTimeOut"

        #region "HelperFunction: IsSetAndGetDeviceDataCommand"

        /// <summary>
        /// Helper function to filter Set and grt device data commands
        /// </summary>
        /// <param name="ep"></param>
        /// <returns> true if related to SetOrGetDeviceData.</returns>
        private static bool IsSetAndGetDeviceDataCommand(byte ep)
        {
            // 14 and 15 are treated like the set and get device-data functions: they add the
            // target field number octet and clear the matching retInfo value before sending.
            switch (ep)
            {
                case 14:
                case 15:
                case CMD_SET_DEVICE_DATA:
                case CMD_GET_DEVICE_DATA:
                    return true;
                default:
                    return false;
            }
        }

        #endregion "HelperFunction: IsSetAndGetDeviceDataCommand"

        #region "HelperFunction: CommandNeedSubunitNr'

        /// <summary>
        /// Helper function to Determine if Command needs Subunitnr
        /// </summary>
        /// <param name="ep"> Command function </param>
        /// <returns> true if command needs subunitnr </returns>
        private static bool CommandNeedSubunitNr(byte ep)
        {
            // These functions put the subunit number at payload[0] of the request, so the reply is
            // expected to echo it in payload[0] with the status octet at payload[1]. Configuration
            // data and number of antennas are not listed, so their status is read at payload[0].
            switch (ep)
            {
                case CMD_CALIBRATE:
                case CMD_SET_TILT:
                case CMD_QUERY_TILT:
                case CMD_SET_DEVICE_DATA:
                case CMD_GET_DEVICE_DATA:
                case CMD_CLEAR_SUBUNIT_ACTIVE_ALARMS:
                case CMD_GET_SUBUNIT_ALARM_STATUS:
                    return true;
                default:
                    return false;
            }
        }

        #endregion "HelperFunction: CommandNeedSubunitNr'"
    }
}
