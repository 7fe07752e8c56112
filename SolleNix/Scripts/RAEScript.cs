/*
 * Runs AISG commands against one RAE subunit of a device under test and turns each reply into
 * stored subunit information plus a text result. Each public RAE_ entry point takes the shared
 * script arguments from args[0] and passes a fixed EP byte to SendRaeAISGCommand. That method
 * checks prerequisites, then calls SendRaeAISGCommandScript again and again, 250 ms apart and
 * within a 5000 ms budget, until an attempt fails or the device is no longer busy.
 * SendRaeAISGCommandScript builds the request in the static AISGComm.msg_out, sends it and reads
 * AISGComm.msg_in. The device's Busy, SeqNo and AckNo fields carry state between these calls, and
 * the two private predicates decide which octets the request carries and where the return code
 * sits in the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolleNix.AISG;
using LogTest = SolleNix.CSLog.Output.LogTest;
using SolleNix.Scripts;

namespace SolleNix.Scripts
{
    /// <summary>
    /// Has only static members and no fields, so all state between calls lives on the Device, the
    /// Subunit, the DUT and the static AISGComm buffers.
    /// </summary>
    class RAEScript
    {
        /// <summary>
        /// Gets the ALARM status.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>TestResult</returns>
        public static TestResult RAE_GET_ALARM_STATUS(List<object> args)
        {
            // args[0] must be a SharedScript.ShareScriptArgs. An empty list throws
            // ArgumentOutOfRangeException and another type throws InvalidCastException, and
            // neither is caught here.
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            // EP 120 is sent, and the case 120 branch of SendRaeAISGCommandScript decodes its
            // reply into an alarm list. The result is also stored in scriptArgs.Result.
            TestResult result = SendRaeAISGCommand(scriptArgs, 120);
            return result;
        }

        /// <summary>
        /// Clears the active alarms.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>TestResult</returns>
        public static TestResult RAE_CLEAR_ACTIVE_ALARMS(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            // EP 119 is sent. On a zero return code the reply is not read further and the
            // subunit's Alarm text is reset to "No Alarm".
            TestResult result = SendRaeAISGCommand(scriptArgs, 119);
            return result;
        }

        /// <summary>
        /// Gets the weighting factor.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>TestResult</returns>
        public static TestResult RAE_GET_WEIGHTING_FACTOR(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            // EP 115 adds the subunit's TargetWeightingFactorFieldNo to the request, so that
            // property must be set before calling, and it also decides how the reply is decoded.
            TestResult result = SendRaeAISGCommand(scriptArgs, 115);
            return result;
        }

        /// <summary>
        /// Gets the supported functions.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>TestResult</returns>
        public static TestResult RAE_GET_SUPPORTED_FUNCTIONS(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            // EP 122 is decoded only when the reply is exactly three octets, with the last one a
            // bitmap of supported functions.
            TestResult result = SendRaeAISGCommand(scriptArgs, 122);
            return result;
        }

        /// <summary>
        /// Gets the device data.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>TestResult</returns>
        public static TestResult RAE_GET_DEVICE_DATA(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            // EP 117 reads the field chosen by the subunit's TargetFieldNo, which must be set
            // beforehand. The decoded value lands in the subunit's raeInfo.
            TestResult result = SendRaeAISGCommand(scriptArgs, 117);
            return result;
        }

        /// <summary>
        /// Sets the device data.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>TestResult</returns>
        public static TestResult RAE_SET_DEVICE_DATA(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            // EP 116 sends TargetFieldNo followed by any bytes staged in dut.DeliveryParam. No
            // case decodes its reply, so success only appends Pass.
            TestResult result = SendRaeAISGCommand(scriptArgs, 116);
            return result;
        }


        /// <summary>
        /// Commands the need subunit nr.
        /// </summary>
        /// <param name="ep">The ep.</param>
        /// <returns>Boolean</returns>
        private static bool CommandNeedSubunitNr(byte ep)
        {
            // Every EP sent by the RAE_ entry points is listed here. So all of them put the
            // subunit number after the EP, read the reply's return code at offset 1, and have the
            // reply's first octet checked against the subunit number. Any other EP gets no subunit
            // octet and has its return code read at offset 0.
            switch (ep)
            {
                case 115:
                case 116:
                case 117:
                case 119:
                case 120:
                case 122:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines whether is set get device data command.
        /// </summary>
        /// <param name="ep">The ep.</param>
        /// <returns>Boolean</returns>
        private static bool IsSetGetDeviceDataCommand(byte ep)
        {
            // Only the get and set device data EPs carry the target field number, as the octet
            // after the subunit number.
            switch (ep)
            {
                case 116:
                case 117:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sends the rae aisg command.
        /// </summary>
        /// <param name="scriptArgs">The script args.</param>
        /// <param name="ep">The ep.</param>
        /// <returns>TestResult</returns>
        public static TestResult SendRaeAISGCommand(SharedScript.ShareScriptArgs scriptArgs, byte ep)
        {
            // Starts as Pass so the prerequisite outcome alone decides whether the command is
            // tried. Once the loop runs, its attempts replace this object.
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
            // Filled through ref by testPrerequisites before any use.
            Device device = null;
            DUT dut = scriptArgs.dut;
            // Looked up once from scriptArgs.SubunitNr and passed to every retry, so all polls
            // target the same subunit.
            Subunit subunitundertest = SharedScript.GetSubunitByNr(dut, scriptArgs.SubunitNr);
            long pollTimeMs = 0;
            // Total time budget for retries while the device stays busy. Each attempt also passes
            // a 500 timeout to SendMsgWithTimeOut, which counts against this budget.
            long devicePollTimeOut = 5000;

            result.AddResult(SharedScript.testPrerequisites(ref device, scriptArgs.dut));

            // Any non-Pass status from the prerequisites skips sending entirely, and that result
            // is returned.
            if (result.status == TestResult.enumTestStatus.Pass)
            {
                try
                {
                    // The stopwatch measures the whole retry loop from the first send.
                    PollStopwatchTimer apptimer = new PollStopwatchTimer();
                    apptimer.Start();
                    pollTimeMs = 0;
                    // The script sets device.Busy when a reply is an alarm indication or an
                    // acknowledgement for the current sequence number, and clears it on a
                    // completed reply. So the loop repeats only while the device has not yet
                    // delivered its answer.
                    do
                    {
                        // Each pass overwrites result, so only the last attempt's outcome and
                        // results text survive.
                        result = SendRaeAISGCommandScript(device, dut, subunitundertest, ep);
                        // A failed attempt ends polling at once. A Pass while Busy is still true
                        // means the answer comes later, so the device is polled again after the
                        // sleep.
                        if (result.status == TestResult.enumTestStatus.Fail)
                        {
                            break;
                        }
                        else if (device.Busy == false)
                        {
                            // A Pass with Busy cleared means the answer was received and decoded.
                            break;
                        }
                        // 250 ms gap between attempts. With the 5000 ms budget this allows roughly
                        // twenty attempts at most, and fewer when replies are slow.
                        Utils.sleep(250);
                        // Elapsed time is read after the sleep, so the loop condition counts the
                        // last wait too.
                        pollTimeMs = apptimer.ElapsedMilliseconds;
                    }
                    while (pollTimeMs < devicePollTimeOut);

                    // A timeout is reported only when elapsed time is strictly above 5000 ms, and
                    // it replaces the last attempt's result with the error.
                    if (pollTimeMs > devicePollTimeOut)
                    {
                        result = LogTest.Error("Response Timeout"); 
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception thrown during the attempts, for example a
                    // NullReferenceException when device is null, is merged into the current
                    // result instead of reaching the caller.
                    result.UpdateResult(LogTest.Error(ex.Message));
                }
            }

            // The result is both stored on the shared arguments and returned, so callers can read
            // it either way.
            scriptArgs.Result = result;
            return result;
        }

        /// <summary>
        /// Sends the rae aisg command script.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="dut">The dut.</param>
        /// <param name="subunitundertest">The subunitundertest.</param>
        /// <param name="Command">The command.</param>
        /// <param name="Multi">if set to <c>true</c> [multi].</param>
        /// <returns>TestResult</returns>
        public static TestResult SendRaeAISGCommandScript(Device device, DUT dut, Subunit subunitundertest, byte Command, bool Multi = false)
        {
            // Starts as Pass, and errors are merged in with UpdateResult. Early returns for busy
            // or alarm-indication replies leave it Pass, so the caller keeps polling.
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);

            // A device marked disconnected by an earlier frame type 15 reply fails here without
            // anything being sent.
            if (device.Disconnected == true)
            {
                result.UpdateResult(LogTest.Error("Device Disconnected (DM)."));
                return result;
            }
            // -1 marks that no subunit was given. It is still sent as an octet when the command
            // needs a subunit number.
            int subunitNr = -1;
            if (subunitundertest != null)
            {
                // The subunit number is stored as text, and every 't' is removed before parsing,
                // so "t3" becomes 3. Text that is not a number after removal makes Convert.ToInt16
                // throw.
                subunitNr = System.Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", ""));
            }
            // Offset of the return code in the reply payload: 0 without a subunit octet, 1 when
            // the subunit number comes first.
            int PayloadPosition = 0;
            

            // Only a device that is not busy gets a freshly built request. A busy one is sent a
            // frame type 1 message that reuses the last outgoing message.
            if (device.Busy == false)
            {
                // Sequence numbers run from 0 to 7, and masking with 0x07 wraps 7 to 0. SeqNo
                // advances only for new requests, never for resends while busy.
                device.SeqNo = (byte)((device.SeqNo + 1) & 0x07);
                // Frame type 0 is used for a newly built request, and type 1 for the resend while
                // busy.
                AISGComm.msg_out.frameType = 0;
                // The EP is added first, and the octets below follow in the order of these calls,
                // so reordering the blocks changes the request layout.
                AISGComm.aisgMsgOutAddEp(Command, device.AISGVersion);
                if (CommandNeedSubunitNr(Command))
                {
                    PayloadPosition++;
                    // The subunit octet moves PayloadPosition because the reply echoes the subunit
                    // number ahead of the return code.
                    AISGComm.aisgMsgOutAddOctet((byte)subunitNr, 0);
                }
                if (IsSetGetDeviceDataCommand(Command))
                {
                    // Requires a non-null subunitundertest, whose TargetFieldNo selects the field
                    // to read or write.
                    AISGComm.aisgMsgOutAddOctet((byte)subunitundertest.TargetFieldNo, 0);
                }

                if (Command == 115)
                {
                    // Only EP 115 carries the weighting factor field number, which also selects
                    // how case 115 below decodes the reply.
                    AISGComm.aisgMsgOutAddOctet((byte)subunitundertest.TargetWeightingFactorFieldNo, 0);
                }
                // Bytes staged on the DUT are appended to any command, not just set device data,
                // and are cleared right after sending.
                if (dut.DeliveryParam != null)
                {
                    for (int i = 0; i < dut.DeliveryParam.Length; i++)
                    {
                        AISGComm.aisgMsgOutAddOctet(dut.DeliveryParam[i], 0);
                    }
                }
                // With Multi, the subunit keeps this request as its Msg_Out, so a later busy
                // resend for the same subunit can restore it.
                if (Multi)
                    subunitundertest.Msg_Out = AISGComm.msg_out;             
            }
            else
            {
                // While the device is busy, no new payload is built, so the subunit octet never
                // goes through the increment above. For an MRET device, or a command that carries
                // the subunit number, the offset is bumped here instead, so that the return code is
                // read after the subunit number in the delayed reply.
                if (device.DeviceType == enumDeviceType.enumMRETDevice || CommandNeedSubunitNr(Command))
                {
                    PayloadPosition++;
                }
                // With Multi, the request saved for this subunit is restored into msg_out before
                // resending. Without it, msg_out still holds whatever the last call built.
                if (Multi)
                    AISGComm.msg_out = subunitundertest.Msg_Out;
                // The resend uses frame type 1 and leaves the payload as it was.
                AISGComm.msg_out.frameType = 1;
            }

            // Header fields are set on both paths. AckNo is advanced below only when a frame type
            // 0 reply carries flag 16 or 32.
            AISGComm.msg_out.address = device.Address;
            AISGComm.msg_out.seqNo = device.SeqNo;
            AISGComm.msg_out.ackNo = device.AckNo;
            AISGComm.msg_out.pf = 1;

            // A fresh Identifier is assigned on every send, so parameters from a previous message
            // do not carry over.
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // Sends on the device's COM port with a 500 timeout. This fills the static msg_in,
            // aisg_no_reply and messageGarbled read next.
            AISGComm.SendMsgWithTimeOut(device.COMPort, 500);
            // DeliveryParam is consumed once. It is cleared after every send, busy resends
            // included, so its bytes are never appended to a later request.
            dut.DeliveryParam = null;

            // A reply is decoded only when one arrived and was not garbled. Otherwise the else
            // branch reports each flag that is set.
            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                // Frame type 0 replies carry a payload to decode. Types 1 and 15 are handled
                // further down.
                if (AISGComm.msg_in.frameType == 0)
                {
                    // returnstatus is tested with single-bit masks 1, 2, 8, 16 and 32, so several
                    // conditions can hold at once. For example, 32 together with 1 is a completed
                    // reply that also gets the ACK number error.
                    int returnstatus = AISGComm.decodeMsgIn(device);
                    // Flag 16, an alarm indication, is acknowledged and sets Busy so the caller
                    // polls again for the real answer. The result stays Pass.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(returnstatus, 16)) //Device Alarm Indication
                    {
                        LogTest.Warning("device alarm indication");
                        // The acknowledgement counter wraps 7 to 0 in the same way as SeqNo.
                        device.AckNo = (byte)((device.AckNo + 1) & 0x07);
                        device.Busy = true;
                        return result;
                    }
                    else if (AISGComm.CheckErrorInDecodeMsgInResult(returnstatus, 32))
                    {
                        // Flag 32 means a complete answer. The reply is acknowledged, Busy is
                        // cleared so the caller's loop stops, and the device poll stopwatch starts
                        // over.
                        device.AckNo = (byte)((device.AckNo + 1) & 0x07);
                        device.Busy = false;
                        device.PollStopWatch.Restart();
                        // An empty payload cannot hold a return code, so it is rejected before any
                        // index is read.
                        if (AISGComm.msg_in.payload.Length < 1)
                        {
                            result.UpdateResult(LogTest.Error("Invalid Payload Number of commands"));
                            return result;
                        }

                        if (CommandNeedSubunitNr(Command))
                        {
                            // The first octet must echo the subunit number sent in the request.
                            // Otherwise the reply is treated as belonging to another subunit and
                            // rejected.
                            if (AISGComm.msg_in.payload[0] != (byte)subunitNr)
                            {
                                result.UpdateResult(LogTest.Error("Invalid SubunitNr in response."));
                                return result;
                            }
                        }

                        // A zero return code means success, and the data after it is decoded per
                        // EP. Any other value is reported as an error in the else branch.
                        if (AISGComm.msg_in.payload[PayloadPosition] == 0) //Returncode
                        {
                            try
                            {
                                // Scratch buffer shared by the weighting factor decoders.
                                byte[] bytevalue = new byte[0];
                                // Data after the subunit number and return code starts at offset
                                // 2. The weighting factor decoders advance this index as they
                                // read, and case 122 reuses it as a bit index.
                                int digitalPosition = 2;
                                switch (Command)
                                {
                                    case 117:
                                        // Subunits is indexed from zero while subunit numbers
                                        // start at 1, so subunit "t1" maps to index 0. The cast
                                        // needs device to be an RAEDevice.
                                        Fields field = ((RAEDevice)device).Subunits[System.Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", "")) - 1].getField(subunitundertest.TargetFieldNo);
                                        // A field the device's subunit does not know is decoded
                                        // into a temporary Fields object that is not added to the
                                        // subunit here.
                                        if (field == null)
                                        {
                                            field = new Fields();
                                            field.FieldNo = subunitundertest.TargetFieldNo;
                                        }

                                        // AISG 1.1 replies echo the field number after the return
                                        // code, and a match makes the offset skip it. A mismatch
                                        // fails the result, but decoding still goes on.
                                        if (device.AISGVersion == enumAISGVersion.enumAISG11)
                                        {
                                            if (AISGComm.msg_in.payload[PayloadPosition + 1] == (byte)field.FieldNo)
                                            {
                                                PayloadPosition++;
                                            }
                                            else
                                            {
                                                result.UpdateResult(new TestResult(TestResult.enumTestStatus.Fail, "Wrong feild No in AISG1.1 response.\r\n"));
                                            }
                                        }

                                        // Arguments are evaluated left to right, so the
                                        // pre-increment happens before the length is computed.
                                        // Without the echo, [subunit, rc, data...] moves
                                        // PayloadPosition from 1 to 2 and copies Length - 2
                                        // octets. With it, [subunit, rc, field, data...] copies
                                        // from offset 3.
                                        field.CopyRawValue(AISGComm.msg_in.payload, ++PayloadPosition, AISGComm.msg_in.payload.Length - PayloadPosition);

                                        // Expected total payload length is the fixed length of
                                        // this field for this version plus the octets already
                                        // skipped. For example, a 2-octet field whose data starts
                                        // at offset 2 needs a 4-octet payload.
                                        int responsepayloadlen = Fields.getFieldLength(subunitundertest.TargetFieldNo, device.AISGVersion) + PayloadPosition;                                    
                                        if (AISGComm.msg_in.payload.Length != responsepayloadlen)
                                        {
                                            // A length mismatch always fails. The message only
                                            // tells an ASCII field with a null value apart from
                                            // any other wrong octet count.
                                            if (field.IsFieldValueNull() && field.IsASCIIField())
                                            {
                                                result.UpdateResult(new TestResult(TestResult.enumTestStatus.Fail, Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": Uninitialized Data.\r\n"));
                                            }
                                            else
                                            {
                                                result.UpdateResult(new TestResult(TestResult.enumTestStatus.Fail, Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": : Invalid number octets in payload for uninitialized data.\r\n"));
                                            }
                                        }
                                        // Values are stored and printed only when every check
                                        // above passed, so a failed read leaves the subunit's
                                        // earlier raeInfo values in place.
                                        if (result.status == TestResult.enumTestStatus.Pass)
                                        {
                                            switch (field.FieldNo)
                                            {
                                                case Fields.enumFieldNo.enumAntennaBeamWidth:
                                                    subunitundertest.Information.raeInfo.AntennaBeamWidth = field.ConverBeamWidthToString().ToString();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.raeInfo.AntennaBeamWidth + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaBearing:
                                                    // Bearing is an unsigned value in tenths of a
                                                    // degree, so raw 1234 becomes 123.4.
                                                    double Azimuth = System.Convert.ToDouble(Utils.ConvertBytesToUInt(field.RawValue)) / 10;
                                                    subunitundertest.Information.raeInfo.Azimuth = Azimuth;
                                                    result.results = "RAE Azimuth: " + subunitundertest.Information.raeInfo.Azimuth.ToString() + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaFreqBands0x03:
                                                    // The value is shown as four uppercase hex digits,
                                                    // so 0x0015 becomes "0015", and that text is the key
                                                    // for the operating band lookup.
                                                    subunitundertest.Information.raeInfo.AntennaFreqBands3 = field.ConvertRawValueToInt().ToString("X4");
                                                    // The frequency ranges of all matching bands are
                                                    // joined with "; ", and an empty match list gives an
                                                    // empty string.
                                                    subunitundertest.Information.raeInfo.AntennaFreqBands3Range = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.raeInfo.AntennaFreqBands3).Select(o => o.Freq_Range));
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.raeInfo.AntennaFreqBands3 + "\r\n";
                                                    result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.raeInfo.AntennaFreqBands3Range + "\r\n";
                                                    break;
                                                // Same decoding as field 0x03, stored in the Bands8
                                                // properties; field 0x09 below follows the same
                                                // pattern.
                                                case Fields.enumFieldNo.enumAntennaFreqBands0x08:
                                                    subunitundertest.Information.raeInfo.AntennaFreqBands8 = field.ConvertRawValueToInt().ToString("X4");
                                                    subunitundertest.Information.raeInfo.AntennaFreqBands8Range = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.raeInfo.AntennaFreqBands8).Select(o => o.Freq_Range));
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.raeInfo.AntennaFreqBands8 + "\r\n";
                                                    result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.raeInfo.AntennaFreqBands8Range + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaFreqBands0x09:
                                                    subunitundertest.Information.raeInfo.AntennaFreqBands9 = field.ConvertRawValueToInt().ToString("X4");
                                                    subunitundertest.Information.raeInfo.AntennaFreqBands9Range = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.raeInfo.AntennaFreqBands9).Select(o => o.Freq_Range));
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.raeInfo.AntennaFreqBands9 + "\r\n";
                                                    result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.raeInfo.AntennaFreqBands9Range + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaModel:
                                                    subunitundertest.Information.raeInfo.AntennaModel = field.ConvertRawValueTostring();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.raeInfo.AntennaModel + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumAntennaSerial:
                                                    subunitundertest.Information.raeInfo.AntennaSerial = field.ConvertRawValueTostring();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.raeInfo.AntennaSerial + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumBaseStationID:
                                                    subunitundertest.Information.raeInfo.BaseStationID = field.ConvertRawValueTostring();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.raeInfo.BaseStationID + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumInstallDate:
                                                    subunitundertest.Information.raeInfo.InstallDate = field.ConvertRawValueTostring();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.raeInfo.InstallDate + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumMechTilt:
                                                    // Mechanical tilt is signed, in tenths of a degree,
                                                    // so raw -25 becomes -2.5.
                                                    subunitundertest.Information.raeInfo.MechTilt = System.Convert.ToDouble(Utils.ConvertBytesToInt(field.RawValue)) / 10;
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.raeInfo.MechTilt.ToString() + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumSectorID:
                                                    subunitundertest.Information.raeInfo.SectorID = field.ConvertRawValueTostring();
                                                    result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.raeInfo.SectorID + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumRAEAltitude:
                                                   // BitConverter reads four octets from offset 0 in
                                                   // the machine's byte order, so RawValue must hold at
                                                   // least four. Raw 1234 becomes 123.4.
                                                   double Altitude= System.Convert.ToDouble(System.BitConverter.ToInt32(field.RawValue, 0))/10;
                                                    subunitundertest.Information.raeInfo.Altitude = Altitude;
                                                    result.results = "RAE Altitude: " + Altitude.ToString() + "\r\n";
                                                    break;
                                                case Fields.enumFieldNo.enumRAELongAltitude:
                                                    // The raw value holds longitude in octets 0 to 3 and
                                                    // latitude in 4 to 7, each a signed 32-bit integer
                                                    // in millionths. Fewer than 8 octets makes
                                                    // Array.Copy throw, and the catch turns that into a
                                                    // failure.
                                                    byte[] tempstr = new byte[4];
                                                    System.Array.Copy(field.RawValue, 0, tempstr, 0, 4);
                                                    // Example: raw 12345678 becomes 12.345678.
                                                    subunitundertest.Information.raeInfo.Longitude = System.Convert.ToDouble(System.BitConverter.ToInt32(tempstr, 0)) / 1000000;
                                                    System.Array.Copy(field.RawValue, 4, tempstr, 0, 4);
                                                    subunitundertest.Information.raeInfo.Latitude = System.Convert.ToDouble(System.BitConverter.ToInt32(tempstr, 0)) / 1000000;
                                                    result.results = String.Format(
                                                                               "RAE Longitude: {0}\r\n" +
                                                                               "RAE Latitude: {1}\r\n", subunitundertest.Information.raeInfo.Longitude,
                                                                               subunitundertest.Information.raeInfo.Latitude);
                                                    break;
                                            }
                                        }                                       
                                        break;

                                    case 120:
                                        // Alarm codes follow the return code. A payload with
                                        // nothing after it, such as [1, 0], reports No Alarm.
                                        if (AISGComm.msg_in.payload.Length > PayloadPosition+1)
                                        {
                                            string Alarms = string.Empty;
                                            for (int i = PayloadPosition + 1; i < AISGComm.msg_in.payload.Length; i++)
                                            {
                                                // Each alarm octet is turned into text by
                                                // RETCODE.ConvertToString for this product number,
                                                // and the texts are concatenated with no separator
                                                // added here.
                                                Alarms += AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i],device.ProdNr);
                                            }
                                            subunitundertest.Information.Alarm = Alarms;
                                            result.results = "Alarms: "+subunitundertest.Information.Alarm + "\r\n";
                                        }
                                        else
                                        {
                                            subunitundertest.Information.Alarm = "No Alarm";
                                            result.results = "No Alarm" + "\r\n";
                                        }
                                        break;
                                    case 119:
                                        // Clearing succeeded, so the stored alarm text is reset
                                        // without another status read.
                                        subunitundertest.Information.Alarm = "No Alarm";
                                        result.results = "Alarms cleared" + "\r\n";
                                        break;
                                    case 122:
                                        // Only a payload of exactly subunit number, return code
                                        // and one bitmap octet is decoded. Any other length leaves
                                        // the result Pass with no text.
                                        if (AISGComm.msg_in.payload.Length == 3)
                                        {
                                            ((RAEDevice)device).Subunits[subunitNr - 1].SupportedFunctions = AISGComm.msg_in.payload[2];
                                            // The bitmap is written as eight binary digits, most
                                            // significant first, so index 0 is bit 7. 0x05 gives
                                            // "00000101", where indices 5 and 7 are '1'.
                                            char[] SupportedBits=System.Convert.ToString(AISGComm.msg_in.payload[2], 2).PadLeft(8, '0').ToCharArray();
                                            string SupportedFunctions=string.Empty;
                                            // Padding makes this length 8 for every byte value.
                                            if (SupportedBits.Length == 8)
                                            {
                                                // Each SupportedFunctions enum value is used as an
                                                // index into the digit array, so its numeric value
                                                // must be 0 to 7, and value 0 reports bit 7.
                                                foreach (var function in System.Enum.GetValues(typeof(SupportedFunctions)))
                                                {                                                   
                                                    digitalPosition= System.Convert.ToInt32(function);
                                                    SupportedFunctions += string.Format("{0}: {1}\r\n", function, SupportedBits[digitalPosition]);
                                                }
                                            }
                                            subunitundertest.Information.raeInfo.SupportedFunctions = SupportedFunctions;
                                            result.results = "SupportedFunctions: "+"\r\n" + SupportedFunctions + "\r\n";
                                        }                                        
                                        break;
                                    case 115:
                                        // Reply data starts at offset 2 in every case here. The
                                        // kind of data is taken from the field number that was
                                        // sent, not from the reply, and an unlisted field number
                                        // leaves the result Pass with no text.
                                        switch (subunitundertest.TargetWeightingFactorFieldNo)
                                        {
                                            case Fields.enumWeightingFactorFieldNo.enumWeightingFactorInfo:
                                                // Info and version take the whole data part as text,
                                                // so a payload of length 2 gives an empty string.
                                                bytevalue = new byte[AISGComm.msg_in.payload.Length - 2];
                                                System.Array.Copy(AISGComm.msg_in.payload, 2, bytevalue, 0, AISGComm.msg_in.payload.Length - 2);
                                                subunitundertest.Information.raeInfo.WeightingFactorInfo = Utils.ConvertBytesToString(bytevalue);
                                                result.results = "WeightingFactorInfo: " + subunitundertest.Information.raeInfo.WeightingFactorInfo + "\r\n";
                                                break;
                                            case Fields.enumWeightingFactorFieldNo.enumWeightingFactorVer:
                                                bytevalue = new byte[AISGComm.msg_in.payload.Length - 2];
                                                System.Array.Copy(AISGComm.msg_in.payload, 2, bytevalue, 0, AISGComm.msg_in.payload.Length - 2);
                                                subunitundertest.Information.raeInfo.WeightingFactorVer = Utils.ConvertBytesToString(bytevalue);
                                                result.results = "WeightingFactorVer: " + subunitundertest.Information.raeInfo.WeightingFactorVer + "\r\n";
                                                break;
                                            case Fields.enumWeightingFactorFieldNo.enumEleTiltSmaplePointsNum:
                                                // Count fields are a single octet read at offset 2.
                                                subunitundertest.Information.raeInfo.EleTiltSmaplePointsNum = AISGComm.msg_in.payload[digitalPosition++];
                                                result.results = string.Format("EleTiltSmaplePointsNum: {0}\r\n", subunitundertest.Information.raeInfo.EleTiltSmaplePointsNum);
                                                break;
                                            case Fields.enumWeightingFactorFieldNo.enumEleTiltDeg:
                                                result.results = string.Empty;
                                               
                                                while (true)
                                                {
                                                    // Each value is a signed 16-bit little-endian pair,
                                                    // in tenths of a degree.
                                                    // The loop stops only when the index lands exactly
                                                    // on the payload end, so an odd number of data
                                                    // octets reads past the end and throws. That
                                                    // exception is caught below as a failure.
                                                    bytevalue = new byte[] { AISGComm.msg_in.payload[digitalPosition++], AISGComm.msg_in.payload[digitalPosition++] };
                                                    result.results += (System.Convert.ToDouble(System.BitConverter.ToInt16(bytevalue,0)) / 10).ToString("0.0");
                                                    if (digitalPosition == AISGComm.msg_in.payload.Length)
                                                    {
                                                        break;
                                                    }
                                                    result.results += ",";
                                                }
                                                subunitundertest.Information.raeInfo.EleTiltDeg =result.results;
                                                result.results = "EleTiltDeg: " + subunitundertest.Information.raeInfo.EleTiltDeg + "\r\n";
                                                break;
                                            case Fields.enumWeightingFactorFieldNo.enumBroadcaseBeamwidthNum:
                                                subunitundertest.Information.raeInfo.BroadcaseBeamwidthNum= AISGComm.msg_in.payload[digitalPosition++];
                                                result.results = string.Format("BroadcaseBeamwidthNum: {0}\r\n", subunitundertest.Information.raeInfo.BroadcaseBeamwidthNum);
                                                break;
                                            case Fields.enumWeightingFactorFieldNo.enumBroadcaseBeamwidthDeg:
                                                result.results = string.Empty;
                                                
                                                while (true)
                                                {
                                                    // These are the same signed 16-bit pairs as the tilt
                                                    // list but printed unscaled. On a little-endian
                                                    // machine, octets 0x2C 0x01 0xF6 0xFF give
                                                    // "300,-10".
                                                    bytevalue = new byte[] { AISGComm.msg_in.payload[digitalPosition++], AISGComm.msg_in.payload[digitalPosition++] };
                                                    result.results +=System.BitConverter.ToInt16(bytevalue, 0).ToString();
                                                    // The end is checked only after a full pair, so an
                                                    // odd data length throws on the second read of the
                                                    // last pair, and the catch reports it as a failure.
                                                    if (digitalPosition >= AISGComm.msg_in.payload.Length)
                                                        break;
                                                    result.results += ",";
                                                }
                                                subunitundertest.Information.raeInfo.BroadcaseBeamwidthDeg =result.results ;
                                                result.results = "BroadcaseBeamwidthDeg: " + subunitundertest.Information.raeInfo.BroadcaseBeamwidthDeg + "\r\n";
                                                break;
                                            case Fields.enumWeightingFactorFieldNo.enumFreqBandNum:
                                                subunitundertest.Information.raeInfo.FreqBandNum = AISGComm.msg_in.payload[digitalPosition++];
                                                result.results = string.Format("FreqBandNum: {0}\r\n", subunitundertest.Information.raeInfo.FreqBandNum);
                                                break;
                                            case Fields.enumWeightingFactorFieldNo.enumFreqBands:
                                                // Each band entry is four octets: the low then the
                                                // high frequency, each a signed 16-bit value in
                                                // tenths of MHz. On a little-endian machine, 0x1C
                                                // 0x25 reads as 9500 and prints 950.0 MHz.
                                                int i = 0;
                                                result.results = "\r\nFreqBands:\r\nBand | LowFreq | HighFreq\r\n";
                                                while (true)
                                                {
                                                    i++;
                                                    bytevalue = new byte[] { AISGComm.msg_in.payload[digitalPosition++], AISGComm.msg_in.payload[digitalPosition++] };                                                  
                                                    string lowfreq = (System.Convert.ToDouble(System.BitConverter.ToInt16(bytevalue, 0)) / 10).ToString("0.0");
                                                    bytevalue = new byte[] { AISGComm.msg_in.payload[digitalPosition++], AISGComm.msg_in.payload[digitalPosition++] };
                                                    string highfreq = (System.Convert.ToDouble(System.BitConverter.ToInt16(bytevalue, 0)) / 10).ToString("0.0");
                                                    result.results += string.Format("Band_{0} | {1} MHz | {2} MHz\r\n", i, lowfreq, highfreq);
                                                    
                                                    // The end is checked only after a whole band, so a
                                                    // trailing partial band throws and fails the result.
                                                    if (digitalPosition >= AISGComm.msg_in.payload.Length)
                                                        break;
                                                }
                                                subunitundertest.Information.raeInfo.FreqBands = result.results;
                                                result.results = "FreqBands: " + subunitundertest.Information.raeInfo.FreqBands + "\r\n";
                                                break;
                                            case Fields.enumWeightingFactorFieldNo.enumRFPortNum:
                                                subunitundertest.Information.raeInfo.RFPortNum = AISGComm.msg_in.payload[digitalPosition++];
                                                result.results = string.Format("RFPortNum: {0}\r\n", subunitundertest.Information.raeInfo.RFPortNum);
                                                break;
                                            case Fields.enumWeightingFactorFieldNo.enumAdvancedParams:
                                                // AdvancedParams is one signed 16-bit value from
                                                // offsets 2 and 3, and any later octets are ignored.
                                                bytevalue = new byte[] { AISGComm.msg_in.payload[digitalPosition++], AISGComm.msg_in.payload[digitalPosition++] };
                                                subunitundertest.Information.raeInfo.AdvancedParams = System.BitConverter.ToInt16(bytevalue, 0);
                                                result.results = string.Format("AdvancedParams: {0}\r\n", subunitundertest.Information.raeInfo.AdvancedParams);
                                                break;
                                            case Fields.enumWeightingFactorFieldNo.enumAmplitudePgase:
                                                // Each RF port entry is three octets: an amplitude
                                                // in hundredths, then a signed 16-bit degree value
                                                // in tenths. Octets 0x64 0x08 0x07 print 1.00 and
                                                // 180.0.
                                                int j = 0;
                                                result.results = "\r\nRF_Port | Amplitude | Degree\r\n";
                                                while (true)
                                                {
                                                    j++;
                                                    double amplitude = System.Convert.ToDouble(AISGComm.msg_in.payload[digitalPosition++]);
                                                    bytevalue = new byte[] { AISGComm.msg_in.payload[digitalPosition++], AISGComm.msg_in.payload[digitalPosition++] };
                                                    double degree = System.Convert.ToDouble(System.BitConverter.ToInt16(bytevalue, 0));

                                                    result.results += string.Format("RFPort{0} | {1} | {2} \r\n", j, ((amplitude) / 100).ToString("0.00"), ((degree) / 10).ToString("0.0"));
                                                    if (digitalPosition >= AISGComm.msg_in.payload.Length)
                                                        break;
                                                }
                                                subunitundertest.Information.raeInfo.AmplitudePgase = result.results;
                                                result.results = "AmplitudePgase: " + subunitundertest.Information.raeInfo.AmplitudePgase + "\r\n";
                                                break;
                                        }                                       
                                        break;
                                    default:
                                        // Among the entry points here only EP 116 reaches this
                                        // case, so a successful set reports just Pass.
                                        result.results += "Pass\r\n";
                                        break;
                                }
                            }
                            catch (System.Exception ex)
                            {
                                // Decode errors, such as reading past a short payload or a failed
                                // RAEDevice cast, become a Fail carrying the exception text
                                // instead of escaping.
                                result.UpdateResult(new TestResult(TestResult.enumTestStatus.Fail, "Error: " + ex.Message));
                            }
                        }
                        else
                        {
                            // When the return code octet is 11, each octet after it is converted
                            // with RETCODE.ConvertToString and reported as its own error.
                            if (AISGComm.msg_in.payload[PayloadPosition] == 11)
                            {
                                for (int i = PayloadPosition + 1; i < AISGComm.msg_in.payload.Length; i++)
                                {
                                    result.UpdateResult(LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i],device.ProdNr)));
                                }
                                return result;
                            }
                            else if ((PayloadPosition > 0))
                            {
                                // The 11 is also accepted one octet earlier. In that case the
                                // octets from PayloadPosition onward are each reported as errors.
                                if (AISGComm.msg_in.payload[PayloadPosition - 1] == 11)
                                {
                                    for (int i = PayloadPosition; i < AISGComm.msg_in.payload.Length; i++)
                                    {
                                        result.UpdateResult(LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i],device.ProdNr)));
                                    }
                                    return result;
                                }
                            }
                            // Any other nonzero return code is reported as a single error text.
                            result.UpdateResult(LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[PayloadPosition],device.ProdNr)));
                        }
                    }

                    // These flags are checked for every frame type 0 reply that did not return
                    // above, a decoded success included, so they can add errors to a result that
                    // already holds data.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(returnstatus, 1))
                    {
                        result.UpdateResult(LogTest.Error("Invalid ACK Number."));
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(returnstatus, 2))
                    {
                        result.UpdateResult(LogTest.Error("Invalid SEQ Number."));
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(returnstatus, 8))
                    {
                        result.UpdateResult(LogTest.Error("Invalid EP."));
                    }

                    return result;
                }
                else if (AISGComm.msg_in.frameType == 1 && ((device.SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
                {
                    // A type 1 reply whose ackNo equals the next sequence number (SeqNo 7 expects
                    // 0) means the request was taken but the answer is pending. Busy is set so the
                    // caller polls again.
                    device.Busy = true;
                    return result;
                }
                else if (AISGComm.msg_in.frameType == 15)
                {
                    // Type 15 marks the device disconnected, so every later call fails at the
                    // Disconnected check without sending.
                    device.Disconnected = true;
                    result.UpdateResult(LogTest.Error("Device disconnected."));
                    return result;
                }

            }
            else
            {
                // Both flags are checked separately, so no reply and a garbled reply can each add
                // an error.
                if (AISGComm.aisg_no_reply == true)
                {
                    result.UpdateResult(LogTest.Error("Device No Reply."));
                }
                if (AISGComm.messageGarbled == true)
                {
                    result.UpdateResult(LogTest.Error("Device Message Garbled."));
                }
            }
            // Also reached for reply frame types not handled above, including type 1 with a
            // different ackNo. In those cases the result is still Pass with no text.
            return result;
        }

    }
}
