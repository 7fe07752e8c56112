/*
 * Sends GLS commands to a device over the AISG link, then decodes each reply into the subunit's
 * information and into a TestResult. Each public entry point takes a ShareScriptArgs from args[0]
 * and passes a function code to SendGlsAISGCommand. That method checks prerequisites, then calls
 * SendGlsAISGCommandScript again and again until a call fails, the device is no longer busy, or
 * 5000 ms pass. SendGlsAISGCommandScript builds the outgoing frame in the static AISGComm.msg_out,
 * sends it, and reads AISGComm.msg_in by frame type. Calls share the device's SeqNo, AckNo, Busy
 * and Disconnected fields and dut.DeliveryParam, and each send reads and then clears that last
 * one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using SolleNix;
using SolleNix.AISG;
using SolleNix.Scripts;
using static SolleNix.CSLog.Output;
using static SolleNix.Scripts.SharedScript;

namespace SolleNix.Scripts
{
    /// <summary>
    /// Static entry points for GLS test steps; each one differs only in the function code it passes
    /// to SendGlsAISGCommand.
    /// </summary>
    class GLSScript
    {
        /// <summary>
        /// args[0] must be a ShareScriptArgs, or the cast throws InvalidCastException before
        /// anything is sent.
        /// </summary>
        public static TestResult GLS_GET_ALARM_STATUS(List<object> args)
        {
            ShareScriptArgs Args = (ShareScriptArgs)args[0];
            TestResult AISGResult;

            // The Function value goes through int to byte, so only its low 8 bits become the
            // command octet.
            AISGResult = SendGlsAISGCommand(Args, (byte)((int)Function.GLS_GET_ALARM_STATUS));

            return AISGResult;
        }

        /// <summary>
        /// Same path as GLS_GET_ALARM_STATUS; on success the decoder sets the subunit's Alarm text
        /// to "No Alarm".
        /// </summary>
        public static TestResult GLS_CLEAR_ACTIVE_ALARMS(List<object> args)
        {
            ShareScriptArgs Args = (ShareScriptArgs)args[0];
            TestResult AISGResult;

            AISGResult = SendGlsAISGCommand(Args, (byte)((int)Function.GLS_CLEAR_ACTIVE_ALARMS));

            return AISGResult;
        }

        /// <summary>
        /// The reply decoder reads 16 data bytes for latitude, longitude and their precisions.
        /// </summary>
        public static TestResult GLS_GET_COORDINATE(List<object> args)
        {
            ShareScriptArgs Args = (ShareScriptArgs)args[0];
            TestResult AISGResult;

            AISGResult = SendGlsAISGCommand(Args, (byte)((int)Function.GLS_GET_COORDINATE));

            return AISGResult;
        }

        /// <summary>
        /// Any coordinate values must already be in dut.DeliveryParam, because that is the only
        /// payload appended after the subunit index.
        /// </summary>
        public static TestResult GLS_SET_COORDINATE(List<object> args)
        {
            ShareScriptArgs Args = (ShareScriptArgs)args[0];
            TestResult AISGResult;

            AISGResult = SendGlsAISGCommand(Args, (byte)((int)Function.GLS_SET_COORDINATE));

            return AISGResult;
        }

        /// <summary>
        /// The reply decoder reads 8 data bytes for altitude and its precision.
        /// </summary>
        public static TestResult GLS_GET_ALTITUDE(List<object> args)
        {
            ShareScriptArgs Args = (ShareScriptArgs)args[0];
            TestResult AISGResult;

            AISGResult = SendGlsAISGCommand(Args, (byte)((int)Function.GLS_GET_ALTITUDE));

            return AISGResult;
        }

        /// <summary>
        /// As with GLS_SET_COORDINATE, the values to write come from dut.DeliveryParam.
        /// </summary>
        public static TestResult GLS_SET_ALTITUDE(List<object> args)
        {
            ShareScriptArgs Args = (ShareScriptArgs)args[0];
            TestResult AISGResult;

            AISGResult = SendGlsAISGCommand(Args, (byte)((int)Function.GLS_SET_ALTITUDE));

            return AISGResult;
        }

        /// <summary>
        /// The reply must be exactly 3 bytes long to be decoded into the supported-functions list.
        /// </summary>
        public static TestResult GLS_GET_SUPPORTED_FUNCTIONS(List<object> args)
        {
            ShareScriptArgs Args = (ShareScriptArgs)args[0];
            TestResult AISGResult;

            AISGResult = SendGlsAISGCommand(Args, (byte)((int)Function.GLS_GET_SUPPORTED_FUNCTIONS));

            return AISGResult;
        }

        /// <summary>
        /// Runs one command until it completes, polling while the device reports busy, and stores
        /// the final result in scriptArgs.Result whether it passed or failed.
        /// </summary>
        public static TestResult SendGlsAISGCommand(ShareScriptArgs scriptArgs, byte Ep)
        {
            TestResult AISGResult = new TestResult(TestResult.enumTestStatus.Pass);
            Device device = null;
            DUT dut = scriptArgs.dut;
            Subunit subunit = GetSubunitByNr(dut, scriptArgs.SubunitNr); //workaround for SBT
            // Total wait in milliseconds, measured by the PollStopwatchTimer from just before the
            // first send.
            long timeout = 5000;
            long dt = 0;

            // testPrerequisites fills device through the ref argument; if its result is not Pass,
            // nothing is sent and device may still be null.
            AISGResult.AddResult(testPrerequisites(ref device, scriptArgs.dut));
            if (AISGResult.status == TestResult.enumTestStatus.Pass)
            {
                try
                {
                    PollStopwatchTimer pst = new PollStopwatchTimer();
                    pst.Start();

                    dt = 0;
                    do
                    {
                        // The first call sends a new I-frame. Once an earlier call has set
                        // device.Busy, later calls take the busy branch and send an S-frame
                        // instead, so the command is not rebuilt.
                        AISGResult = SendGlsAISGCommandScript(device, dut, subunit, Ep, false);

                        //For AISG 3.0, Terminator when either previous command is processed, or an unsolicited msg received to indicate msg to be processed immediately NOT AISG 3.0 Specific
                        if (AISGResult.status == TestResult.enumTestStatus.Fail || device.Busy == false)
                            break;

                        // Utils.sleep(250) runs between attempts, so a busy device is polled about
                        // every 250 ms until the timeout.
                        Utils.sleep(250);

                        // The elapsed time is read after the sleep, so the loop condition counts
                        // the last sleep as well.
                        dt = pst.ElapsedMilliseconds;
                    } while (dt < timeout);

                    if (dt > timeout)
                    {
                        // Plain assignment replaces the last attempt's result rather than merging
                        // into it, so the timeout error is the only status reported.
                        AISGResult = LogTest.Error("Response Timeout");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from either method land here, including a bad SubunitNr format or
                    // a short reply, and are merged into the current result.
                    AISGResult.UpdateResult(LogTest.Error(ex.Message));
                }
            }
            scriptArgs.Result = AISGResult;
            return AISGResult;
        }

        /// <summary>
        /// Does one send and receive. It returns Pass with device.Busy set when the device asks to
        /// be polled again, so the caller loops; Multi keeps a copy of the request on the subunit
        /// so a later busy poll can resend it.
        /// </summary>
        public static TestResult SendGlsAISGCommandScript(Device device,
                                                        DUT dut,
                                                        Subunit subunitundertest,
                                                        byte Command, bool Multi = false)
        {
            TestResult AISGResult = new TestResult(TestResult.enumTestStatus.Pass);
            // A DM frame from an earlier call sets Disconnected, and after that this returns an
            // error without touching the link.
            if (device.Disconnected)
            {
                AISGResult.UpdateResult(LogTest.Error("Device Disconnected (DM)."));
                return AISGResult;
            }

            // With no subunit the index stays -1, and the byte casts below turn it into 0xFF.
            int ParameterIndex = -1;
            if (subunitundertest != null)
            {
                // Strips every "t" and parses the rest as Int16; for example "t2" becomes 2. Text
                // that is not numeric throws here, before any send.
                ParameterIndex = Convert.ToInt16(subunitundertest.Information.SubunitNr.Replace("t", "")); //PC and SBT with shared subunit of the FCS device
            }

            // Position of the completion code in the reply payload, just after the subunit index
            // byte. Only the busy path for an MRET device moves it to 2.
            int payloadOffset = 1;
            //Build the message
            if (device.Busy == false)
            {
                // The sequence number is 3 bits and wraps modulo 8; for example 7 becomes (8 & 7)
                // = 0.
                device.SeqNo = (byte)((device.SeqNo + 1) & 7);
                // The outgoing payload order is command EP, then subunit index octet, then any
                // delivery parameters.
                AISGComm.msg_out.frameType = (int)AISGComm.FRAMETYPE._I;
                AISGComm.aisgMsgOutAddEp(Command, device.AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)ParameterIndex);

                // DeliveryParam is cleared after the send below, so its bytes go out with exactly
                // one frame.
                if (dut.DeliveryParam != null)
                {
                    for (int i = 0; i < dut.DeliveryParam.Length; i++)
                    {
                        AISGComm.aisgMsgOutAddOctet(dut.DeliveryParam[i]);
                    }
                }
                //requester if Msg_Out variable is seq defined at the script.
                if (Multi)
                    subunitundertest.Msg_Out = AISGComm.msg_out;
            }
            else
            {
                // The busy path adds no payload of its own. msg_out keeps what the last build
                // left, unless Multi restores the subunit's saved request.
                if (device.DeviceType == SolleNix.AISG.enumDeviceType.enumMRETDevice)
                {
                    payloadOffset++;
                }

                //responding to unsolicited alarm/ps change msg.
                if (Multi)
                    AISGComm.msg_out = subunitundertest.Msg_Out;
                // Sending an S-frame asks the busy device for its pending reply instead of issuing
                // a new command.
                AISGComm.msg_out.frameType = (int)AISGComm.FRAMETYPE._S;
            }

            // These header fields are set on both paths, so even a reused message carries the
            // device's current address, SeqNo and AckNo.
            AISGComm.msg_out.address = device.Address;
            AISGComm.msg_out.seqNo = device.SeqNo;
            AISGComm.msg_out.ackNo = device.AckNo;
            AISGComm.msg_out.pf = (byte)AISGComm.POLLFINAL.F;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            // Reply state comes back through AISGComm's static fields: aisg_no_reply,
            // messageGarbled and msg_in.
            AISGComm.SendMsgWithTimeOut(device.COMPort);

            // Cleared even when there was no reply, so a retried call sends no delivery
            // parameters.
            dut.DeliveryParam = null;

            // The reply is read only if one arrived and was not garbled; otherwise both conditions
            // are reported as errors below.
            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                //********************* process the test result *********************
                //if received I-frame i.e TYPE is 0, success.
                if (AISGComm.msg_in.frameType == (int)AISGComm.FRAMETYPE._I)
                {
                    // The flags in ret are tested one by one with CheckErrorInDecodeMsgInResult,
                    // so several can be set at once.
                    int ret = AISGComm.decodeMsgIn(device);
                    // On alarm indication the frame is acknowledged and Busy is set, and Pass is
                    // returned at once, so the caller polls again for the real reply.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(ret, (int)AISGComm.RESPONSECODE.RESP_ALARM_INDICATION))
                    {
                        LogTest.Warning("device alarm indication");

                        device.AckNo = (byte)((device.AckNo + 1) & 7);
                        device.Busy = true;
                        return AISGResult;
                    }
                    // Here the frame is acknowledged, Busy is cleared and the device's
                    // PollStopWatch is restarted before the payload is checked.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(ret, (int)AISGComm.RESPONSECODE.RESP_NEGATIVE_COMPLETION))
                    {
                        device.AckNo = (byte)((device.AckNo + 1) & 7);
                        device.Busy = false;
                        device.PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length < 1)
                        {
                            //No Data Return
                            AISGResult.UpdateResult(LogTest.Error("Invalid Payload Number of commands"));
                            return AISGResult;
                        }

                        //first parameter should be ParameterIndex we ask for.
                        if (AISGComm.msg_in.payload[0] != (byte)ParameterIndex)
                        {
                            AISGResult.UpdateResult(LogTest.Error("Invalid SubunitNr in response."));
                            return AISGResult;
                        }

                        //second parameter should be completion code i.e 0x00
                        if (AISGComm.msg_in.payload[payloadOffset] == (byte)AISGComm.AISG_COMPLETION.CD_NO_ERROR)
                        {
                            // Array reads past the end of a short reply throw
                            // IndexOutOfRangeException, and the catch below turns it into a Fail
                            // result.
                            try
                            {
                                // parmeters Information
                                byte[] buffer = new byte[0];
                                // Data starts at byte 2, after the subunit index and the
                                // completion code. This offset is fixed and does not follow
                                // payloadOffset.
                                int offset = 2;
                                switch (Command)
                                {
                                    case (byte)Function.GLS_GET_ALARM_STATUS:
                                        if (AISGComm.msg_in.payload.Length > payloadOffset + 1)
                                        {
                                            string alarm = string.Empty;

                                            // Each byte after the completion code is an alarm
                                            // code. Each is turned into text with the device's
                                            // ProdNr, and the texts are joined with no separator.
                                            for (int i = payloadOffset + 1; i < AISGComm.msg_in.payload.Length; i++)
                                            {
                                                alarm += AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr);
                                            }
                                            // Uses = here, while the no-alarm branch uses +=, so
                                            // earlier text in results is kept only when there is
                                            // no alarm.
                                            AISGResult.results = "Alarms: " + alarm + "\r\n";
                                            subunitundertest.Information.Alarm = alarm;
                                        }
                                        else
                                        {
                                            subunitundertest.Information.Alarm = "No Alarm";
                                            AISGResult.results += "No Alarm\r\n";
                                        }
                                        break;

                                    case (byte)Function.GLS_CLEAR_ACTIVE_ALARMS:
                                        subunitundertest.Information.Alarm = "No Alarm";
                                        AISGResult.results = "Alarms cleared\r\n";
                                        break;

                                    case (byte)Function.GLS_GET_SUPPORTED_FUNCTIONS:
                                        // Decodes only a 3-byte reply of index, completion code
                                        // and one bitmask byte; any other length leaves results
                                        // unchanged.
                                        if (AISGComm.msg_in.payload.Length == 3)
                                        {
                                            ((GLSDevice)device).Subunits[ParameterIndex - 1].SupportedFunctions = AISGComm.msg_in.payload[2];

                                            // The bitmask becomes 8 binary digits with the most
                                            // significant bit first; for example 0x05 gives
                                            // "00000101".
                                            char[] supporteFunctionsArray = Convert.ToString(AISGComm.msg_in.payload[2], 2).PadLeft(8, '0').ToCharArray();
                                            string supportedFunctionsList = string.Empty;

                                            // A byte has at most 8 binary digits, so after PadLeft
                                            // the length is always 8.
                                            if (supporteFunctionsArray.Length == 8)
                                            {
                                                foreach (SupportedFunctions functionList in Enum.GetValues(typeof(SupportedFunctions)))
                                                {
                                                    // Each SupportedFunctions value is used as an index
                                                    // into the digits, so value 0 reads the most
                                                    // significant bit; with 0x05, index 7 gives '1'.
                                                    offset = Convert.ToInt32(functionList);
                                                    supportedFunctionsList += string.Format("{0}: {1}\r\n", functionList, supporteFunctionsArray[offset]);
                                                }
                                            }

                                            subunitundertest.Information.glsInfo.SupportedFunctions = supportedFunctionsList;
                                            AISGResult.results = "SupportedFunctions: \r\n" + supportedFunctionsList + "\r\n";
                                        }
                                        break;

                                    case (byte)Function.GLS_GET_COORDINATE:
                                        // Each field is 4 bytes turned into a number by
                                        // BitConverter in host byte order, and offset advances
                                        // through bytes 2 to 17.
                                        buffer = new byte[] {AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++]
                                        };
                                        // Signed value divided by 1,000,000; for example 48123456
                                        // gives 48.123456.
                                        subunitundertest.Information.glsInfo.Latitude = Convert.ToDouble(BitConverter.ToInt32(buffer, 0)) / 1000000;

                                        buffer = new byte[] {AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++]
                                        };
                                        // Unsigned value divided by 100; for example 250 gives
                                        // 2.5.
                                        subunitundertest.Information.glsInfo.LatitudePrecision = Convert.ToDouble(BitConverter.ToUInt32(buffer, 0)) / 100;

                                        buffer = new byte[] {AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++]
                                        };
                                        subunitundertest.Information.glsInfo.Longitude = Convert.ToDouble(BitConverter.ToInt32(buffer, 0)) / 1000000;

                                        buffer = new byte[] {AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++]
                                        };
                                        subunitundertest.Information.glsInfo.LongitudePrecision = Convert.ToDouble(BitConverter.ToUInt32(buffer, 0)) / 100;

                                        AISGResult.results += string.Format("Latitude: {0}, Precision: {1}\r\n",
                                                                            subunitundertest.Information.glsInfo.Latitude,
                                                                            subunitundertest.Information.glsInfo.LatitudePrecision);
                                        AISGResult.results += string.Format("Longitude: {0}, Precision: {1}\r\n",
                                                                            subunitundertest.Information.glsInfo.Longitude,
                                                                            subunitundertest.Information.glsInfo.LongitudePrecision);
                                        break;

                                    case (byte)Function.GLS_GET_ALTITUDE:
                                        buffer = new byte[] {AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++]
                                         };
                                        // Signed value divided by 10; for example 1234 gives
                                        // 123.4.
                                        subunitundertest.Information.glsInfo.Altitude = Convert.ToDouble(BitConverter.ToInt32(buffer, 0)) / 10;

                                        buffer = new byte[] {AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++],
                                                     AISGComm.msg_in.payload[offset++]
                                         };
                                        // Unsigned value divided by 100, read from bytes 6 to 9.
                                        subunitundertest.Information.glsInfo.AltitudePrecision = Convert.ToDouble(BitConverter.ToUInt32(buffer, 0)) / 100;

                                        AISGResult.results += string.Format("Altitude: {0}, Precision: {1}\r\n",
                                                                            subunitundertest.Information.glsInfo.Altitude,
                                                                            subunitundertest.Information.glsInfo.AltitudePrecision);
                                        break;

                                    case (byte)Function.GLS_SET_COORDINATE:
                                        // The set commands return nothing to decode; a no-error
                                        // completion is the whole confirmation.
                                        AISGResult.results += string.Format("GLS_SET_COORDINATE Done");
                                        break;

                                    case (byte)Function.GLS_SET_ALTITUDE:
                                        AISGResult.results += string.Format("GLS_SET_ALTITUDE Done");
                                        break;

                                    case (byte)Function.GLS_UNSOLICITED_MT_MESSAGES:
                                        break;

                                    default:
                                        break;
                                }
                            }
                            catch (Exception e)
                            {
                                // The failure is built directly rather than through LogTest.Error.
                                AISGResult.UpdateResult(new TestResult(TestResult.enumTestStatus.Fail,
                                                                       "Error: " + e.Message));
                            }
                        }
                        else if (AISGComm.msg_in.payload[payloadOffset] == (byte)AISGComm.AISG_COMPLETION.CD_PARAMETERS)
                        {
                            // Every byte after the completion code is read as a return code and
                            // logged as its own error.
                            for (int i = payloadOffset+1; i < AISGComm.msg_in.payload.Length; i++)
                            {
                                AISGResult.UpdateResult(LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr)));
                            }
                            return AISGResult;
                        }
                        else
                        {
                            // When payloadOffset is 2 (the MRET busy path), the completion code
                            // sits one byte earlier, so that byte is checked for CD_PARAMETERS
                            // too.
                            if (payloadOffset > 0 && AISGComm.msg_in.payload[payloadOffset - 1] == (byte)AISGComm.AISG_COMPLETION.CD_PARAMETERS)
                            {
                                for (int i = payloadOffset; i < AISGComm.msg_in.payload.Length; i++)
                                {
                                    AISGResult.UpdateResult(LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr)));
                                }
                                return AISGResult;
                            }
                            // Any other completion code is converted to text and reported as a
                            // single error.
                            AISGResult.UpdateResult(LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[payloadOffset], device.ProdNr)));
                        }
                    }
                    // These checks run after completion handling whenever it did not return early,
                    // and each adds its own error.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(ret, (int)AISGComm.CHECK.WRONG_ACK))
                    {
                        AISGResult.UpdateResult(LogTest.Error("Invalid ACK Number."));
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(ret, (int)AISGComm.CHECK.WRONG_SEQ))
                    {
                        AISGResult.UpdateResult(LogTest.Error("Invalid SEQ Number."));
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(ret, (int)AISGComm.CHECK.WRONG_EP))
                    {
                        AISGResult.UpdateResult(LogTest.Error("Invalid EP."));
                    }
                    return AISGResult;
                }
                //if recieved S-frame i.e TYPE is 1, and if ackNo is correct, then we know the device is busy.
                //else, we dont know what to do, continue to loop.
                else if (AISGComm.msg_in.frameType == (int)AISGComm.FRAMETYPE._S)
                {
                    // A matching S-frame acknowledges SeqNo + 1 modulo 8; for example, with SeqNo
                    // 7 it expects ackNo 0. Any other ackNo falls through to the final return as
                    // Pass with Busy unchanged.
                    if ((((device.SeqNo + 1) & 7) == AISGComm.msg_in.ackNo))
                    {
                        device.Busy = true;
                        return AISGResult;
                    }
                }
                else if (AISGComm.msg_in.frameType == (int)AISGComm.FRAMETYPE._DM)
                {
                    // Sets the flag that the check at the top of this method reads, so later calls
                    // fail without sending.
                    device.Disconnected = true;
                    AISGResult.UpdateResult(LogTest.Error("Device disconnected."));
                    return AISGResult;
                }
            }
            else
            {
                // Both conditions are tested, so a reply can add both errors.
                if (AISGComm.aisg_no_reply)
                    AISGResult.UpdateResult(LogTest.Error("Device No Reply."));
                if (AISGComm.messageGarbled)
                    AISGResult.UpdateResult(LogTest.Error("Device Message Garbled."));
            }
            return AISGResult;
        }
    }
}
