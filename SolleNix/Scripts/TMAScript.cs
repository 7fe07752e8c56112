/*
 * Runs TMA commands over AISG as test steps. Each public TMA_ method takes the shared script
 * arguments from the first list element and passes one endpoint byte to SendTmaAISGCommand. That
 * method checks prerequisites, then calls SendTmaAISGCommandScript repeatedly, with a 250 pause
 * between calls, until a call fails, the device is no longer marked busy, or 5000 ms pass.
 * SendTmaAISGCommandScript sends the command as an I-frame when the device is idle, or a follow-up
 * S-frame when it is busy. It then decodes the reply held in the shared msg_in into the subunit's
 * information and the result text. The device's Busy, SeqNo and AckNo values carry state from one
 * call to the next, so each poll depends on how the previous reply was handled.
 */
using SolleNix.AISG;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using static SolleNix.AISG.AISGComm;
using static SolleNix.AISG.Fields;
using static SolleNix.Scripts.SharedScript;

namespace SolleNix.Scripts
{
    /// <summary>
    /// Every member is static, and the stopwatch is the only field, so nothing here is tied to an
    /// instance.
    /// </summary>
    class TMAScript
    {
        #region TMA Script
        /// <summary>
        /// Reads the active alarm list of the subunit named by scriptArgs.SubunitNr into its
        /// Information.Alarm and the result text. Like every entry point here, it expects a
        /// ShareScriptArgs as the first list element; any other type there makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static TestResult TMA_GET_ALARM_STATUS(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendTmaAISGCommand(scriptArgs, (byte)enumAISGEP.getActiveAlarm);
            return result;
        }

        /// <summary>
        /// On an OK reply the subunit's alarm text is reset to "No Alarm" without reading anything
        /// further from the payload.
        /// </summary>
        public static TestResult TMA_CLEAR_ACTIVE_ALARMS(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendTmaAISGCommand(scriptArgs, (byte)enumAISGEP.clearActiveAlarm);
            return result;
        }

        /// <summary>
        /// Only a reply of exactly three octets is decoded; the gain at index 2 is stored raw on
        /// the device subunit and divided by 4 on the subunit information.
        /// </summary>
        public static TestResult TMA_GET_GAIN(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendTmaAISGCommand(scriptArgs, (byte)enumAISGEP.getTMAGain);
            return result;
        }

        /// <summary>
        /// The gain value to set must come from dut.DeliveryParam, which is appended after the
        /// subunit number and then cleared; without parameters the frame carries only the subunit
        /// number.
        /// </summary>
        public static TestResult TMA_SET_GAIN(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendTmaAISGCommand(scriptArgs, (byte)enumAISGEP.setTMAGain);
            return result;
        }

        /// <summary>
        /// The mode octet at index 2 of a three-octet reply is recorded on both the device subunit
        /// and the subunit information.
        /// </summary>
        public static TestResult TMA_GET_MODE(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendTmaAISGCommand(scriptArgs, (byte)enumAISGEP.getTMAMode);
            return result;
        }

        /// <summary>
        /// The mode octet to set travels in dut.DeliveryParam, the same way as the set-gain value.
        /// </summary>
        public static TestResult TMA_SET_MODE(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendTmaAISGCommand(scriptArgs, (byte)enumAISGEP.setTMAMode);
            return result;
        }

        /// <summary>
        /// Only a six-octet reply is decoded; octets 3, 4 and 5 give the minimum gain, maximum gain
        /// and gain resolution.
        /// </summary>
        public static TestResult TMA_GET_SUPPORTED_FUNCTIONS(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendTmaAISGCommand(scriptArgs, (byte)enumAISGEP.getSupportedFunctions);
            return result;
        }

        /// <summary>
        /// The field read is chosen by the subunit's TargetFieldNo, which is sent after the subunit
        /// number and also picks the decoder applied to the reply.
        /// </summary>
        public static TestResult TMA_GET_DEVICE_DATA(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];
            TestResult result = SendTmaAISGCommand(scriptArgs, (byte)enumAISGEP.getDeviceData);
            return result;
        }

        /// <summary>
        /// Sends the subunit number and TargetFieldNo followed by any DeliveryParam octets; an OK
        /// reply falls to the default decoder and reports only "Pass".
        /// </summary>
        public static TestResult TMA_SET_DEVICE_DATA(List<object> args)
        {
            ShareScriptArgs scriptArgs = (ShareScriptArgs)args[0];

            TestResult result = SendTmaAISGCommand(scriptArgs, (byte)enumAISGEP.setDeviceData);
            return result;
        }
        #endregion

        /// <summary>
        /// Replaced with a fresh timer at the start of each command loop, so it measures only the
        /// current command's polling time; being static, it is shared by every caller of this
        /// class.
        /// </summary>
        static PollStopwatchTimer stopwatch = new PollStopwatchTimer();
        //*********************
        // TMA Scripts
        //********************


        static bool CommandNeedSubunitNr(byte ep)
        {
            // Lists the endpoints whose request carries the subunit number as its first payload
            // octet and whose reply is expected to echo it at payload[0]; for these the response
            // code sits at index 1 instead of 0.
            switch (ep)
            {
                case (byte)enumAISGEP.setTMAMode:
                case (byte)enumAISGEP.getTMAMode:
                case (byte)enumAISGEP.setTMAGain:
                case (byte)enumAISGEP.getTMAGain:
                case (byte)enumAISGEP.setDeviceData:
                case (byte)enumAISGEP.getDeviceData:
                case (byte)enumAISGEP.clearActiveAlarm:
                case (byte)enumAISGEP.getActiveAlarm:
                case (byte)enumAISGEP.getSupportedFunctions:
                case (byte)enumAISGEP.createTest:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Marks the two endpoints that add the subunit's TargetFieldNo as a second request octet.
        /// Both are also listed in CommandNeedSubunitNr, so the field number always follows the
        /// subunit number.
        /// </summary>
        static bool IsSetGetDeviceDataCommand(byte ep)
        {
            switch (ep)
            {
                case (byte)enumAISGEP.getDeviceData:
                case (byte)enumAISGEP.setDeviceData:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Drives one command to completion by repeated exchanges and also stores the final result
        /// in scriptArgs.Result.
        /// </summary>
        public static TestResult SendTmaAISGCommand(ShareScriptArgs scriptArgs, byte ep)
        {
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
            Device device = null;
            DUT dut = scriptArgs.dut;
            Subunit subunitundertest = GetSubunitByNr(dut, scriptArgs.SubunitNr);



            // Polling budget: the loop stops once the stopwatch reaches 5000 ms. Because every
            // busy reply is followed by a 250 pause before the time is read, at most twenty
            // exchanges happen, and fewer when each exchange itself takes time.
            long msElapsed = 0;
            long maxTime = 5000;


            // testPrerequisites is expected to fill device through the ref parameter; a frame is
            // sent only when its merged result leaves the status at Pass.
            result.AddResult(testPrerequisites(ref device, scriptArgs.dut));
            if (result.status == TestResult.enumTestStatus.Pass)
            {
                try
                {


                    // A new timer per command keeps time spent on earlier commands out of this
                    // budget.
                    stopwatch = new PollStopwatchTimer();
                    stopwatch.Start();

                    do
                    {
                        // Each call replaces the result, so only the outcome of the last exchange
                        // survives the loop.
                        result = SendTmaAISGCommandScript(device, dut, subunitundertest, ep);

                        //if we have a fail, or the device isn't busy we will break out of the loop
                        if (result.status == TestResult.enumTestStatus.Fail || device.Busy == false)
                        {
                            break;
                        }

                        // Reached only with a Pass result and Busy still set, for example after a
                        // device alarm indication or an S-frame acknowledging the command; the
                        // next call then sends an S-frame poll instead of the command.
                        Utils.sleep(250);
                        // Elapsed time includes the time spent inside each exchange, not only the
                        // pauses.
                        msElapsed = stopwatch.ElapsedMilliseconds;



                    } while (msElapsed < maxTime);

                    //if we exit the do loop because we are at the time out limit
                    if (msElapsed > maxTime)
                    {
                        // A timeout replaces the last exchange's result entirely instead of adding
                        // to it.
                        result = CSLog.Output.LogTest.Error("Response Timeout");
                    }

                }
                catch (Exception ex)
                {
                    // Exceptions raised during the exchange, such as an index past the end of a
                    // one-octet reply, are merged into the current result instead of propagating
                    // to the caller.
                    result.UpdateResult(CSLog.Output.LogTest.Error(ex.Message));
                }

            }

            // Stored on the arguments so the caller can read it from there as well as from the
            // return value.
            scriptArgs.Result = result;
            return result;
        }

        /// <summary>
        /// Performs one request/reply exchange and updates the device's link state. It returns Pass
        /// without a decoded answer when the reply leaves the device busy, so callers are expected
        /// to repeat it, as SendTmaAISGCommand does. With Multi set, each subunit keeps its own
        /// pending request frame.
        /// </summary>
        public static TestResult SendTmaAISGCommandScript(Device device, DUT dut, Subunit subunitundertest, byte Command, bool Multi = false)
        {
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);

            // A device already marked disconnected, for example by an earlier U-frame reply, gets
            // no frame at all.
            if (device.Disconnected == true)
            {
                result.UpdateResult(CSLog.Output.LogTest.Error("Device Disconnected (DM)."));
                return result;
            }

            int subunitnr = -1;
            if (subunitundertest != null)
            {
                // Every "t" is removed from the subunit label before conversion, so "t2" gives 2;
                // a label with any other non-digit character makes Convert.ToInt16 throw
                // FormatException.
                subunitnr = Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", ""));
            }

            // Index of the response code in the reply payload: 0 normally, 1 when the subunit
            // number precedes it, and moved forward later while decoding device data.
            byte payLoadPos = 0;
            // An idle device gets the command itself; a busy one gets only a supervisory S-frame
            // with the poll bit set, which asks for the pending reply.
            if (device.Busy == false)
            {
                // The send sequence number counts modulo 8, so 7 wraps to 0; it advances only when
                // a new command goes out, never on a poll.
                device.SeqNo = (byte)((device.SeqNo + 1) & 7);
                // Starts a new information frame in the shared msg_out, which is static state
                // reused by every exchange.
                msg_out.frameType = (byte)enumfmt.enumIFrame;
                aisgMsgOutAddEp(Command, device.AISGVersion);

                if (CommandNeedSubunitNr(Command) == true)
                {
                    payLoadPos++;
                    // The subunit number goes first, so the reply's echo can be compared at
                    // payload[0].
                    aisgMsgOutAddOctet((byte)subunitnr);
                }

                if (IsSetGetDeviceDataCommand(Command) == true)
                {
                    // The field number follows the subunit number; the same TargetFieldNo later
                    // selects how the reply is decoded.
                    aisgMsgOutAddOctet((byte)(int)subunitundertest.TargetFieldNo);
                }

                if (dut.DeliveryParam != null)
                {
                    // Each extra parameter must be a boxed byte, because unboxing a boxed int or
                    // any other type with (byte) throws InvalidCastException.
                    foreach (object o in dut.DeliveryParam)
                        aisgMsgOutAddOctet((byte)o);

                    // Cleared after use, so the parameters go out with this one command only and
                    // not with later commands or polls.
                    dut.DeliveryParam = null;
                }

                // Saves the built frame on the subunit so that a later Multi poll can restore it
                // into msg_out.
                if (Multi == true) subunitundertest.Msg_Out = msg_out;
            }
            else
            {
                // For a command that carries the subunit number the response code is read one
                // octet further in, as when it was sent.
                if (CommandNeedSubunitNr(Command) == true)
                {
                    payLoadPos++;
                }

                // In Multi mode the subunit's saved frame is restored first, since msg_out may
                // hold another subunit's request; the frame type then changes to S-frame.
                if (Multi == true) msg_out = subunitundertest.Msg_Out;
                msg_out.frameType = (byte)enumfmt.enumSFrame;
            }

            // Header fields are filled on both paths, so a poll carries the current address,
            // sequence and acknowledgement numbers just like a command.
            msg_out.address = device.Address;
            msg_out.seqNo = device.SeqNo;
            msg_out.ackNo = device.AckNo;
            // Sets the poll/final bit, which asks the device to answer this frame.
            msg_out.pf = 1;
            // Reset for every frame so that nothing from a previous message carries over.
            msg_out.parameters = new Identifier();


            // After this call, the shared msg_in and the flags aisg_no_reply and messageGarbled
            // describe the reply, and everything below reads them.
            SendMsgWithTimeOut(device.COMPort);

            // Only a reply that arrived and was not garbled is decoded; otherwise the final branch
            // reports which of the two problems occurred.
            if (aisg_no_reply == false && messageGarbled == false)
            {
                // An information frame carries either a command response or an alarm indication;
                // S-frames and U-frames are handled in the else branch further down.
                if (msg_in.frameType == (byte)enumfmt.enumIFrame)
                {
                    // The returned value is tested flag by flag with
                    // CheckErrorInDecodeMsgInResult, so one reply can report completion and a
                    // number mismatch together.
                    int retValue = decodeMsgIn(device);
                    if (CheckErrorInDecodeMsgInResult(retValue, (int)MsgInDecodeResult.enumDeviceAlarm))
                    {
                        CSLog.Output.LogTest.Warning("device alarm indication");
                        // An alarm indication is acknowledged by advancing AckNo modulo 8 and
                        // marking the device busy. The caller's loop then keeps polling with
                        // S-frames for the actual command response, while the result stays Pass.
                        device.AckNo = (byte)((device.AckNo + 1) & 7);
                        device.Busy = true;
                        return result;
                    }
                    else if (CheckErrorInDecodeMsgInResult(retValue, (int)MsgInDecodeResult.enumResponseCompleted))
                    {
                        // A completed response is acknowledged in the same way and clears Busy,
                        // which ends the caller's loop; the device's poll stopwatch restarts from
                        // this moment.
                        device.AckNo = (byte)((device.AckNo + 1) & 7);
                        device.Busy = false;
                        device.PollStopWatch.Restart();



                        // An empty payload cannot hold even a response code.
                        if (msg_in.payload.Length < 1)
                        {
                            result.UpdateResult(CSLog.Output.LogTest.Error("Invalid Payload Number of commands"));
                            return result;
                        }

                        if (CommandNeedSubunitNr(Command) == true)
                        {
                            // The first octet must echo the subunit number that was sent, for
                            // example 2 for a request to subunit t2.
                            if (msg_in.payload[0] != (byte)subunitnr)
                            {
                                result.UpdateResult(CSLog.Output.LogTest.Error("Invalid SubunitNr in response."));
                                return result;
                            }
                        }



                        // The response code sits at payLoadPos: index 0, or index 1 after the
                        // subunit echo.
                        if (msg_in.payload[payLoadPos] == (byte)enumAISGResponseCode.responseCodeOk)
                        {
                            // Decode errors, such as a RawValue shorter than a decoder reads,
                            // become a Fail carrying the exception message.
                            try
                            {
                                switch (Command)
                                {
                                    case ((byte)enumAISGEP.getDeviceData):
                                        {
                                            // The device's subunit list is indexed from 0, so
                                            // subunit t1 uses Subunits[0]; device must be a
                                            // TMADevice, or the cast throws.
                                            Fields field = ((TMADevice)device).Subunits[Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", "")) - 1].getField(subunitundertest.TargetFieldNo);
                                            // A field the device subunit does not know yet is
                                            // created on the spot, so decoding still has a FieldNo
                                            // to work with; this code does not store the new field
                                            // back on the device subunit.
                                            if (field == null)
                                            {
                                                field = new Fields();
                                                field.FieldNo = subunitundertest.TargetFieldNo;
                                            }

                                            // AISG 1.1 replies repeat the field number after the
                                            // response code. A matching number is stepped over; a
                                            // mismatch is logged, but decoding continues from the
                                            // same offset.
                                            if (device.AISGVersion == enumAISGVersion.enumAISG11)
                                            {
                                                if (msg_in.payload[payLoadPos + 1] == (byte)field.FieldNo)
                                                {
                                                    payLoadPos++;
                                                }
                                                else
                                                {
                                                    result.UpdateResult(CSLog.Output.LogTest.Error("Wrong feild No in AISG1.1 response.\r\n"));
                                                }
                                            }

                                            // The value starts one octet past the current
                                            // position. With AISG 1.1 and payload [subunit, OK,
                                            // field, v0, v1], the position goes from 1 to 2 on the
                                            // field match and to 3 here, so two octets are copied.
                                            // Without the field echo, [subunit, OK, v0, v1] copies
                                            // from index 2.
                                            field.CopyRawValue(msg_in.payload, ++payLoadPos, msg_in.payload.Length - (int)payLoadPos);
                                            // Expected payload length is the field's defined
                                            // length plus the offset of its first value octet; in
                                            // the example above, a 2-octet field gives 2 + 3 = 5.
                                            int fieldLastOctetNum = Fields.getFieldLength(subunitundertest.TargetFieldNo, device.AISGVersion) + payLoadPos;

                                            // A length mismatch on an empty ASCII field is
                                            // reported as uninitialized data; any other mismatch
                                            // is reported as a wrong octet count.
                                            if (msg_in.payload.Length != fieldLastOctetNum)
                                            {
                                                if (field.IsFieldValueNull() && field.IsASCIIField())
                                                {
                                                    result.UpdateResult(CSLog.Output.LogTest.Error(Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": Uninitialized Data.\r\n"));
                                                }
                                                else
                                                {
                                                    result.UpdateResult(CSLog.Output.LogTest.Error("Get " + Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": Invalid number octets in payload for uninitialized data.\r\n"));
                                                }
                                            }

                                            // Field values are decoded only while no error has
                                            // been recorded for this reply.
                                            if (result.status == TestResult.enumTestStatus.Pass)
                                            {
                                                // Each known field is written to its matching
                                                // tmaInfo property and echoed as a "name: value"
                                                // line; a field number with no case leaves both
                                                // untouched.
                                                switch (field.FieldNo)
                                                {
                                                    case enumFieldNo.enumAntennaBeamWidth:
                                                        {
                                                            subunitundertest.Information.tmaInfo.AntennaBeamWidth = field.ConverBeamWidthToString().ToString();
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.AntennaBeamWidth + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumAntennaBearing:
                                                        {
                                                            // Numeric fields such as bearing and mechanical tilt
                                                            // go through ConvertRawValueToInt, while text fields
                                                            // use ConvertRawValueTostring.
                                                            subunitundertest.Information.tmaInfo.AntennaBearing = field.ConvertRawValueToInt();
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.AntennaBearing.ToString() + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumAntennaFreqBands0x03:
                                                        {
                                                            // Band fields are shown as four uppercase hex
                                                            // digits, so raw value 26 becomes "001A". That same
                                                            // string is what GetOperatingBand receives, and the
                                                            // frequency ranges it returns are joined with "; "
                                                            // and reported on a second line.
                                                            subunitundertest.Information.tmaInfo.AntennaFreqBands3 = field.ConvertRawValueToInt().ToString("X4");
                                                            subunitundertest.Information.tmaInfo.AntennaFreqBands3Range = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.tmaInfo.AntennaFreqBands3).Select(o => o.Freq_Range));
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.AntennaFreqBands3 + "\r\n";
                                                            result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.tmaInfo.AntennaFreqBands3Range + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumAntennaFreqBands0x08:
                                                        {
                                                            // Same decoding as the 0x03 band field, stored in
                                                            // the Bands8 properties.
                                                            subunitundertest.Information.tmaInfo.AntennaFreqBands8 = field.ConvertRawValueToInt().ToString("X4");
                                                            subunitundertest.Information.tmaInfo.AntennaFreqBands8Range = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.tmaInfo.AntennaFreqBands8).Select(o => o.Freq_Range));
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.AntennaFreqBands8 + "\r\n";
                                                            result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.tmaInfo.AntennaFreqBands8Range + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumAntennaFreqBands0x09:
                                                        {
                                                            // Same decoding as the 0x03 band field, stored in
                                                            // the Bands9 properties.
                                                            subunitundertest.Information.tmaInfo.AntennaFreqBands9 = field.ConvertRawValueToInt().ToString("X4");
                                                            subunitundertest.Information.tmaInfo.AntennaFreqBands9Range = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.tmaInfo.AntennaFreqBands9).Select(o => o.Freq_Range));
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.AntennaFreqBands9 + "\r\n";
                                                            result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.tmaInfo.AntennaFreqBands9Range + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumAntennaFreqBands0x0A:
                                                        {
                                                            // Same decoding as the 0x03 band field, stored in
                                                            // the BandsA properties.
                                                            subunitundertest.Information.tmaInfo.AntennaFreqBandsA = field.ConvertRawValueToInt().ToString("X4");
                                                            subunitundertest.Information.tmaInfo.AntennaFreqBandsARange = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.tmaInfo.AntennaFreqBandsA).Select(o => o.Freq_Range));
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.AntennaFreqBandsA + "\r\n";
                                                            result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.tmaInfo.AntennaFreqBandsARange + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumAntennaFreqBands0x0B:
                                                        {
                                                            // Same decoding as the 0x03 band field, stored in
                                                            // the BandsB properties.
                                                            subunitundertest.Information.tmaInfo.AntennaFreqBandsB = field.ConvertRawValueToInt().ToString("X4");
                                                            subunitundertest.Information.tmaInfo.AntennaFreqBandsBRange = string.Join("; ", ThreeGPP_Release_Operation_Bands.GetOperatingBand(field.FieldNo, subunitundertest.Information.tmaInfo.AntennaFreqBandsB).Select(o => o.Freq_Range));
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.AntennaFreqBandsB + "\r\n";
                                                            result.results += Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + " Supported Freq Range: " + subunitundertest.Information.tmaInfo.AntennaFreqBandsBRange + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumAntennaModel:
                                                        {
                                                            // Text fields from here to the sector ID are copied
                                                            // as converted strings with no further checks beyond
                                                            // the payload length test above.
                                                            subunitundertest.Information.tmaInfo.AntennaModel = field.ConvertRawValueTostring();
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.AntennaModel + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumAntennaSerial:
                                                        {
                                                            subunitundertest.Information.tmaInfo.AntennaSerial = field.ConvertRawValueTostring();
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.AntennaSerial + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumBaseStationID:
                                                        {
                                                            subunitundertest.Information.tmaInfo.BaseStationID = field.ConvertRawValueTostring();
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.BaseStationID + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumInstallDate:
                                                        {
                                                            subunitundertest.Information.tmaInfo.InstallDate = field.ConvertRawValueTostring();
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.InstallDate + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumInstallerID:
                                                        {
                                                            subunitundertest.Information.tmaInfo.InstallerID = field.ConvertRawValueTostring();
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.InstallerID + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumMechTilt:
                                                        {
                                                            subunitundertest.Information.tmaInfo.MechTilt = field.ConvertRawValueToInt();
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.MechTilt.ToString() + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumSectorID:
                                                        {
                                                            subunitundertest.Information.tmaInfo.SectorID = field.ConvertRawValueTostring();
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.SectorID + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumTMASubunitType:
                                                        {
                                                            // result.results serves as scratch space for the
                                                            // type text and is replaced by the labelled line
                                                            // afterwards.
                                                            result.results = "";
                                                            // Only the first raw octet is read: 0x00 gives
                                                            // NORMAL, 0x01 gives BYPASS, and 0x03 gives
                                                            // BYPASS,VSWR, because the VSWR test needs both low
                                                            // bits set.
                                                            if ((field.RawValue[0] & 0x01) == 0x01)
                                                            {
                                                                result.results = "BYPASS";
                                                            }
                                                            if ((field.RawValue[0] & 0x03) == 0x03)
                                                            {
                                                                if (result.results.Length > 0) result.results += ",";
                                                                result.results += "VSWR";
                                                            }
                                                            if (result.results == string.Empty && (field.RawValue[0] & 0x01) == 0 && (field.RawValue[0] & 0x03) == 0)
                                                            {
                                                                result.results += "NORMAL";
                                                            }
                                                            subunitundertest.Information.tmaInfo.TMASubunitType = result.results;
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.TMASubunitType + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumTMASubunitRXBand:
                                                        {
                                                            // Each band edge is two raw octets combined by
                                                            // ConvertBytesToInt, divided by 10 and printed with
                                                            // one decimal, so a combined value of 17100 reads
                                                            // 1710.0. The first pair and the second pair form
                                                            // "first - second", which needs at least four raw
                                                            // octets.
                                                            subunitundertest.Information.tmaInfo.TMARxBand = (Convert.ToDouble(Utils.ConvertBytesToInt(field.RawValue[0], field.RawValue[1])) / 10).ToString("0.0") + " - " + (Convert.ToDouble(Utils.ConvertBytesToInt(field.RawValue[2], field.RawValue[3])) / 10).ToString("0.0");
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.TMARxBand + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumTMASubunitTXBand:
                                                        {
                                                            // Same four-octet layout and scaling as the RX band.
                                                            subunitundertest.Information.tmaInfo.TMATxBand = (Convert.ToDouble(Utils.ConvertBytesToInt(field.RawValue[0], field.RawValue[1])) / 10).ToString("0.0") + " - " + (Convert.ToDouble(Utils.ConvertBytesToInt(field.RawValue[2], field.RawValue[3])) / 10).ToString("0.0");
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.TMATxBand + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumTMASubunitMaxGain:
                                                        {
                                                            // Gain octets count quarter units, so raw 50 becomes
                                                            // 12.5.
                                                            subunitundertest.Information.tmaInfo.MaxGain = Convert.ToDouble(field.RawValue[0]) / 4;
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.MaxGain.ToString() + "\r\n";
                                                        }
                                                        break;

                                                    case enumFieldNo.enumTMASubunitMinGain:
                                                        {
                                                            // Quarter-unit scaling as for the maximum gain.
                                                            subunitundertest.Information.tmaInfo.MinGain = Convert.ToDouble(field.RawValue[0]) / 4;
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.MinGain.ToString() + "\r\n";
                                                        }
                                                        break;
                                                    case enumFieldNo.enumTMASubunitGainRes:
                                                        {
                                                            // Quarter-unit scaling as for the maximum gain.
                                                            subunitundertest.Information.tmaInfo.GainRes = Convert.ToDouble(field.RawValue[0]) / 4;
                                                            result.results = Fields.ConvertFieldNoToString(subunitundertest.TargetFieldNo) + ": " + subunitundertest.Information.tmaInfo.GainRes.ToString() + "\r\n";
                                                        }
                                                        break;
                                                }
                                            }

                                        }
                                        break;
                                    case ((byte)enumAISGEP.getActiveAlarm):
                                        {

                                            // Alarm octets exist only past the response code; with
                                            // a subunit echo, a two-octet reply [subunit, OK]
                                            // means no alarm.
                                            if (msg_in.payload.Length > (payLoadPos + 1))
                                            {
                                                string sResponse = string.Empty;

                                                for (int i = payLoadPos + 1; i < msg_in.payload.Length; i++)
                                                {
                                                    // Every remaining octet is translated by
                                                    // RETCODE.ConvertToString using the product number,
                                                    // and the texts are concatenated without a
                                                    // separator.
                                                    sResponse += RETCODE.ConvertToString(msg_in.payload[i], device.ProdNr);
                                                }
                                                result.results = "Alarms: " + sResponse + "\r\n";
                                                // The subunit's Alarm text is overwritten, not
                                                // appended to.
                                                subunitundertest.Information.Alarm = sResponse;
                                            }
                                            else
                                            {
                                                subunitundertest.Information.Alarm = "No Alarm";
                                                result.results = "No Alarm\r\n";
                                            }
                                        }
                                        break;
                                    case ((byte)enumAISGEP.clearActiveAlarm):
                                        {
                                            // Nothing past the response code is read; the alarm
                                            // text is reset locally on an OK reply.
                                            subunitundertest.Information.Alarm = "No Alarm";
                                            result.results = "Alarms cleared\r\n";
                                        }
                                        break;
                                    case ((byte)enumAISGEP.getTMAGain):
                                        {
                                            if (msg_in.payload.Length > (payLoadPos + 1))
                                            {
                                                // Only a three-octet reply (subunit echo, response
                                                // code, gain) is decoded: raw 48 is stored as-is on
                                                // the device subunit and as 12 on the subunit
                                                // information. Any other length leaves both values
                                                // and the result text unchanged.
                                                if (msg_in.payload.Length == 3)
                                                {
                                                    ((TMADevice)device).Subunits[subunitnr - 1].GainFigure = msg_in.payload[2];
                                                    subunitundertest.Information.tmaInfo.GainFigure = (Convert.ToDouble(msg_in.payload[2]) / 4);
                                                    result.results = string.Format("TMA Gain: {0}\r\n", subunitundertest.Information.tmaInfo.GainFigure);
                                                }
                                            }
                                        }
                                        break;
                                    case ((byte)enumAISGEP.setTMAGain):
                                        {

                                            // The reply carries nothing further to decode; the OK
                                            // code alone confirms the change.
                                            result.results = "TMA Set Gain done.\r\n";
                                        }
                                        break;
                                    case ((byte)enumAISGEP.getTMAMode):
                                        {

                                            // The third octet of a three-octet reply is cast
                                            // directly to enumTMAMode; in bypass mode the recorded
                                            // gain figure is set to 0.
                                            if (msg_in.payload.Length == 3)
                                            {
                                                ((TMADevice)device).Subunits[subunitnr - 1].Mode = (enumTMAMode)msg_in.payload[2];
                                                subunitundertest.Information.tmaInfo.Mode = (enumTMAMode)msg_in.payload[2];
                                                if (subunitundertest.Information.tmaInfo.Mode == enumTMAMode.enumBypass) subunitundertest.Information.tmaInfo.GainFigure = 0;
                                                // Formatting the enum prints its member name, or the
                                                // plain number when the octet matches no member.
                                                result.results = string.Format("TMA Mode: {0}\r\n", subunitundertest.Information.tmaInfo.Mode);
                                            }
                                        }
                                        break;
                                    case ((byte)enumAISGEP.setTMAMode):
                                        {

                                            result.results = "TMA Set Mode done.\r\n";
                                        }
                                        break;
                                    case ((byte)enumAISGEP.getSupportedFunctions):
                                        {
                                            // Octet 2 is not read; octets 3 to 5 are stored raw on
                                            // the device subunit and divided by 4 on the
                                            // information, so raw 40 gives 10.
                                            if (msg_in.payload.Length == 6)
                                            {
                                                ((TMADevice)device).Subunits[subunitnr - 1].MinGain = msg_in.payload[3];
                                                ((TMADevice)device).Subunits[subunitnr - 1].MaxGain = msg_in.payload[4];
                                                ((TMADevice)device).Subunits[subunitnr - 1].GainRes = msg_in.payload[5];
                                                subunitundertest.Information.tmaInfo.MinGain = (Convert.ToDouble(msg_in.payload[3]) / 4);
                                                subunitundertest.Information.tmaInfo.MaxGain = (Convert.ToDouble(msg_in.payload[4]) / 4);
                                                subunitundertest.Information.tmaInfo.GainRes = (Convert.ToDouble(msg_in.payload[5]) / 4);
                                                result.results = string.Format("TMA MinGain: {0}\r\n", subunitundertest.Information.tmaInfo.MinGain);
                                                result.results += string.Format("TMA MaxGain: {0}\r\n", subunitundertest.Information.tmaInfo.MaxGain);
                                                result.results += string.Format("TMA GainRes: {0}\r\n", subunitundertest.Information.tmaInfo.GainRes);
                                            }
                                        }
                                        break;
                                    default:
                                        // Endpoints without their own decoder, setDeviceData and
                                        // createTest among them, report only Pass.
                                        result.results = "Pass\r\n";
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The failure is merged into the result with UpdateResult, so
                                // errors recorded earlier in the decode are kept alongside it.
                                result.UpdateResult(new TestResult(TestResult.enumTestStatus.Fail, "Error: " + ex.Message));
                            }
                        }
                        else if (msg_in.payload[payLoadPos] == (byte)enumAISGResponseCode.responseCodeErrorMessage)
                        {
                            // An error response lists one error code per remaining octet, each
                            // logged as a separate error; the method returns before the number
                            // checks below.
                            for (int i = payLoadPos + 1; i < msg_in.payload.Length; i++)
                            {
                                result.UpdateResult(CSLog.Output.LogTest.Error(RETCODE.ConvertToString(msg_in.payload[i], device.ProdNr)));
                            }
                            return result;
                        }
                        else
                        {
                            // Covers a reply whose error code sits one octet earlier than
                            // expected, at payLoadPos - 1; the error octets are then read from
                            // payLoadPos onward.
                            if (payLoadPos > 0 && msg_in.payload[payLoadPos - 1] == (byte)enumAISGResponseCode.responseCodeErrorMessage)
                            {
                                for (int i = payLoadPos; i < msg_in.payload.Length; i++)
                                {
                                    result.UpdateResult(CSLog.Output.LogTest.Error(RETCODE.ConvertToString(msg_in.payload[i], device.ProdNr)));
                                }
                                return result;
                            }
                            // Any other response code is itself translated and logged as an error.
                            result.UpdateResult(CSLog.Output.LogTest.Error(RETCODE.ConvertToString(msg_in.payload[payLoadPos], device.ProdNr)));
                        }

                    }


                    // Reached after a completed response that did not return early, or when the
                    // reply flagged neither completion nor alarm; every early return above skips
                    // these number checks.
                    if (CheckErrorInDecodeMsgInResult(retValue, (int)MsgInDecodeResult.enumAckNumberMisMatch))
                    {
                        result.UpdateResult(CSLog.Output.LogTest.Error("Invalid ACK Number."));
                    }
                    if (CheckErrorInDecodeMsgInResult(retValue, (int)MsgInDecodeResult.enumSeqNoMisMatch))
                    {
                        result.UpdateResult(CSLog.Output.LogTest.Error("Invalid SEQ Number."));
                    }
                    if (CheckErrorInDecodeMsgInResult(retValue, (int)MsgInDecodeResult.enumEPMismatch))
                    {
                        result.UpdateResult(CSLog.Output.LogTest.Error("Invalid EP."));
                    }



                    // Returns Pass with Busy unchanged when decodeMsgIn flagged nothing handled
                    // above.
                    return result;
                }
                else
                {
                    // An S-frame whose ackNo is one past the device's SeqNo acknowledges the sent
                    // I-frame, for example SeqNo 7 expects ackNo 0; Busy makes the next call a
                    // poll.
                    if (msg_in.frameType == (byte)enumfmt.enumSFrame && (((device.SeqNo + 1) & 7) == msg_in.ackNo))
                    {
                        device.Busy = true;
                        return result;
                    }
                    else if (msg_in.frameType == (byte)enumfmt.enumUFrame)
                    {
                        // A U-frame reply marks the device disconnected, so while that flag stays
                        // set, later calls fail at the disconnection check at the start of this
                        // method.
                        device.Disconnected = true;
                        result.UpdateResult(CSLog.Output.LogTest.Error("Device disconnected."));
                        return result;
                    }
                    else
                    {

                        // Any other reply, such as an S-frame with a different ackNo, returns Pass
                        // without changing Busy; if the device was already busy, the caller polls
                        // again.
                        return result;
                    }
                }
            }
            else
            {
                // Both flags are checked independently, so one exchange can add both errors.
                if (aisg_no_reply)
                {
                    result.UpdateResult(CSLog.Output.LogTest.Error("Device No Reply."));
                }

                if (messageGarbled)
                {
                    result.UpdateResult(CSLog.Output.LogTest.Error("Device Message Garbled."));
                }
                return result;
            }

        }

    }
}
