/*
 * Sends vendor-specific AISG commands to a device under test and decodes the replies into the
 * subunit's bmInfo fields and a readable results text. Each public command method only picks a
 * one-byte command code and hands it to SendBmVendorCommand. That method checks prerequisites,
 * then calls SendBmVendorCommandScript repeatedly, every 250 ms for up to 5000 ms, while the
 * device stays Busy. A call made while device.Busy is false builds and sends a new command in the
 * shared AISGComm.msg_out; a call made while it is true resends that message as a poll with
 * frameType 1. Sequence and ack counters, the Busy and Disconnected flags and dut.DeliveryParam
 * live on the shared Device and DUT objects between calls.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SolleNix.AISG;
using System;
using System.Threading;
using System.Diagnostics;
using static SolleNix.CSLog;

namespace SolleNix.Scripts
{
    internal class BmVendorCommandScript
    {
        #region "AISG Commands"
        /// <summary>
        /// Replaced with a fresh, started timer at the beginning of each SendBmVendorCommand run,
        /// and read there to measure the time spent polling.
        /// </summary>
        static PollStopwatchTimer stopwatch = new PollStopwatchTimer();
        /// <summary>
        /// Every command method expects args[0] to be a SharedScript.ShareScriptArgs; an empty list
        /// throws ArgumentOutOfRangeException and any other type an InvalidCastException, both
        /// before SendBmVendorCommand's try block. 0x43 has no case in the response switch, so an
        /// accepted reply yields the text "Pass".
        /// </summary>
        public static TestResult SET_MANUFACTURING_MODE(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs) args[0];           
            TestResult result = SendBmVendorCommand(scriptArgs, 0x43);
            return result;
        }
        /// <summary>
        /// Command 0x44; like 0x43 it falls to the default branch of the response switch and
        /// reports "Pass" when accepted.
        /// </summary>
        public static TestResult CLEAR_MANUFACTURING_MODE(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0x44);
            return result;
        }
        /// <summary>
        /// Command 0xE5; this method passes no data itself, so any parameter bytes must already be
        /// in dut.DeliveryParam, which is appended after the command byte and then cleared. An
        /// accepted reply reports "Pass".
        /// </summary>
        public static TestResult SET_SERIAL_NUMBER(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0xE5);
            return result;
        }
        /// <summary>
        /// Command 0xEC; an accepted reply sets results to a message asking for a device rescan,
        /// and no data is decoded.
        /// </summary>
        public static TestResult SET_TO_ASDGLS(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0xEC);
            return result;
        }
        /// <summary>
        /// Command 0xEB; handled like 0xEC, with its own rescan message.
        /// </summary>
        public static TestResult SET_TO_ASD(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0xEB);
            return result;
        }
        /// <summary>
        /// Command 0xE6; handled like 0xEC, with its own rescan message.
        /// </summary>
        public static TestResult SET_TO_RET(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0xE6);
            return result;
        }
        /// <summary>
        /// Command 0xED; handled like 0xEC, with its own rescan message.
        /// </summary>
        public static TestResult SET_TO_RAE(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0xED);
            return result;
        }
        /// <summary>
        /// Command 0xEA; an accepted reply is decoded into Temp, Voltage, Current and SOC_Temp from
        /// payload bytes 4 to 11.
        /// </summary>
        public static TestResult GET_GPS_ADC_DATA(List<object> args)
        {          
               SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];               
                TestResult result = SendBmVendorCommand(scriptArgs, 0xEA);                           
            return result;
        }
        /// <summary>
        /// Command 0xFC; decodes average and deviation position values, a date and time stamp and
        /// four hardware readings from payload bytes 5 to 44.
        /// </summary>
        public static TestResult GET_GPS_DATA(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0xFC);
            return result;
        }
        /// <summary>
        /// Command 0x4B; decodes Azimuth, Roll and Tilt, each in tenths.
        /// </summary>
        public static TestResult GET_INSTANTANEOUS_ANGLES(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0x4B);
            return result;
        }
        /// <summary>
        /// Commands 0x45 to 0x4A each read 20 entries of one SVID byte plus a two-byte value; 0x45
        /// fills Rx0GNSS_CN0.
        /// </summary>
        public static TestResult GET_RX0_GNSS_CN0_SATS(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0x45);
            return result;
        }
        /// <summary>
        /// Command 0x46; same 20-entry layout as 0x45, filling Rx1GNSS_CN0.
        /// </summary>
        public static TestResult GET_RX1_GNSS_CN0_SATS(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0x46);
            return result;
        }
        /// <summary>
        /// Command 0x47; same 20-entry layout, filling Rx0GNSS_Az.
        /// </summary>
        public static TestResult GET_RX0_GNSS_AZ_SATS(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0x47);
            return result;
        }
        /// <summary>
        /// Command 0x48; same 20-entry layout, filling Rx1GNSS_Az.
        /// </summary>
        public static TestResult GET_RX1_GNSS_AZ_SATS(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0x48);            
            return result;
        }
        /// <summary>
        /// Command 0x49; same 20-entry layout, filling Rx0GNSS_Elev.
        /// </summary>
        public static TestResult GET_RX0_GNSS_ELEV_SATS(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0x49);
            return result;
        }
        /// <summary>
        /// Command 0x4A; same 20-entry layout, filling Rx1GNSS_Elev.
        /// </summary>
        public static TestResult GET_RX1_GNSS_ELEV_SATS(List<object> args)
        {
            SharedScript.ShareScriptArgs scriptArgs = (SharedScript.ShareScriptArgs)args[0];
            TestResult result = SendBmVendorCommand(scriptArgs, 0x4A);
            return result;
        }
        #endregion
        /// <summary>
        /// Runs one command to completion. It checks prerequisites, which also supply the Device,
        /// then sends the command and keeps polling until a call fails, the device stops being
        /// Busy, or 5000 ms pass. The final result is stored in scriptArgs.Result as well as
        /// returned, whether it passed or not.
        /// </summary>
        public static TestResult SendBmVendorCommand(SharedScript.ShareScriptArgs scriptArgs , byte ep)
        {
            // Milliseconds spent polling, read from stopwatch after each 250 ms sleep; it stays 0
            // if the first call ends the loop.
            long elapsed = 0;  //ms
            // Polling budget in milliseconds; with 250 ms sleeps the loop makes at most about 20
            // calls, fewer when each exchange also takes time.
            long timeout = 5000;
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);
            Device device = null;
            DUT dut = scriptArgs.dut;
            // The subunit whose bmInfo the decoded reply fills; it is looked up by
            // scriptArgs.SubunitNr before the prerequisites are checked.
            Subunit subunit = SharedScript.GetSubunitByNr(dut, scriptArgs.SubunitNr);
          
            // testPrerequisites assigns device through ref; the send loop runs only if the merged
            // result is still Pass, so device is dereferenced only after this check.
            result.AddResult(SharedScript.testPrerequisites(ref device, scriptArgs.dut));
            if (result.status == TestResult.enumTestStatus.Pass)
            {
                try
                {
                    // rx is passed by reference and collects the hex text of every reply received
                    // during this run, polls included.
                    string rx = string.Empty;
                    // A new timer for each run, so elapsed counts only this command's polling.
                    stopwatch = new PollStopwatchTimer(); //enable the stopwatch
                    stopwatch.Start();
                    do
                    {
                        // While device.Busy is false this call sends a new command; once a reply
                        // has set Busy, later iterations send polls for the pending answer.
                        result = SendBmVendorCommandScript(device, dut, subunit, ep, ref rx);
                        // A Fail result ends the loop at once and is returned as it is.
                        if (result.status == TestResult.enumTestStatus.Fail) break;
                        // Busy is false after a call when a good reply arrived, or when nothing in
                        // the call set it (for example no reply or a garbled one), so the loop
                        // stops in both cases.
                        if (device.Busy == false)
                        {
                            break;
                        }
                        // Wait 250 ms between polls, then measure the elapsed time.
                        Utils.sleep(250);                       
                        elapsed = stopwatch.ElapsedMilliseconds;
                    }
                    while (elapsed < timeout);
                    {
                        // True only after the loop ended by running out of time while the device
                        // stayed Busy; the timeout error replaces the last result instead of
                        // merging into it.
                        if (elapsed > timeout)
                        {
                            result = CSLog.Output.LogTest.Error("Response Timeout");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during sending or decoding is logged and merged into the
                    // result instead of propagating to the caller.
                    result.UpdateResult(Output.LogTest.Error(ex.Message));
                }
            }
            scriptArgs.Result = result;
            return result;
        }

        /// <summary>
        /// Performs one exchange with the device: it sends either a new command or a poll,
        /// depending on device.Busy, then reads AISGComm.msg_in and updates the device's counters
        /// and flags from it. The returned result says whether this exchange failed; whether the
        /// caller must poll again is signalled only through device.Busy. When Multi is true, the
        /// built message is kept on the subunit and restored into AISGComm.msg_out before a poll,
        /// so each subunit polls with its own message.
        /// </summary>
        public static TestResult SendBmVendorCommandScript(Device device, DUT dut, Subunit subunitundertest, byte Command, ref string rx , bool Multi=false)
        {
            TestResult result = new TestResult(TestResult.enumTestStatus.Pass);           
            // Two-byte prefix sent in front of every command; a reply is accepted with either this
            // prefix or mfgPhase2.
            byte[] mfgPhase1 = Utils.stringToBytes("AN");
            byte[] mfgPhase2 = Utils.stringToBytes("CP");
            // Decoded data then starts at payload index 4, right after RETCODE.
            int RETCODE_Postion = 3;   //Position of RETCODE in payload: phase (2 bytes), command, RETCODE...
            
            // Once a U frame has marked the device Disconnected, every later call stops here
            // without sending.
            if (device.Disconnected)
            {
                result.UpdateResult(Output.LogTest.Error("Device Disconnected (DM)."));
                return result;
            }
            // A device that is not Busy gets a fresh command; a Busy one gets the previous message
            // resent as a poll.
            if (device.Busy == false)
            {
                //Send
                AISGComm.msg_out.frameType = 0;
                // SeqNo wraps within 0 to 7, e.g. 7 becomes 0, and it advances only for new
                // commands, not for polls.
                device.SeqNo = (byte)((device.SeqNo + 1) & 7);
                // The command is built as endpoint 0x90, the two mfgPhase1 bytes, the command
                // byte, then any DeliveryParam bytes. The reply check below expects a prefix and
                // the same command byte at payload indexes 0 to 2.
                AISGComm.aisgMsgOutAddEp(0x90, device.AISGVersion);
                
                for (int i = 0; i < mfgPhase1.Length; i++) AISGComm.aisgMsgOutAddOctet(mfgPhase1[i]);
                
                AISGComm.aisgMsgOutAddOctet(Command);

                //Add any extra parameters
                if (dut.DeliveryParam != null)
                    if (dut.DeliveryParam.Length != 0)
                    {
                        // Extra bytes set on the DUT by a caller are sent after the command byte
                        // in array order; a null or empty array adds nothing.
                        for (int i = 0; i < dut.DeliveryParam.Length; i++) AISGComm.aisgMsgOutAddOctet(dut.DeliveryParam[i]);
                    }                
                // Store the built message on the subunit so that a later poll with Multi can
                // restore it into the shared AISGComm.msg_out.
                if (Multi) subunitundertest.Msg_Out = AISGComm.msg_out;                
            }
            else
            {
                //Poll
                if(Multi) AISGComm.msg_out = subunitundertest.Msg_Out;
                // Polls reuse the last built message with frameType 1; without Multi this is
                // whatever AISGComm.msg_out still holds from the previous send.
                AISGComm.msg_out.frameType = 1;
            }
            // Address and counters are refreshed on every send, so a poll carries the current
            // SeqNo and the AckNo advanced by earlier replies.
            AISGComm.msg_out.address = (byte)device.Address;
            AISGComm.msg_out.seqNo = (byte)device.SeqNo;
            AISGComm.msg_out.ackNo = (byte)device.AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // After this call, AISGComm.msg_in, aisg_no_reply and messageGarbled describe the
            // reply that the rest of the method inspects.
            AISGComm.SendMsgWithTimeOut(device.COMPort);     
            // Parameter bytes are used only once: clearing them here means later polls and later
            // commands send none unless a caller sets them again.
            dut.DeliveryParam = null; //clear before return                         
            // Only a reply that arrived intact is decoded; otherwise the final else branch logs
            // why.
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                // Each payload byte is appended as upper-case hex text followed by a space, e.g.
                // bytes AB and FF add "AB FF ".
                for (int i = 0; i < AISGComm.msg_in.payload.Length; i++)
                {
                    string ss = Utils.GetHexString(AISGComm.msg_in.payload[i]);
                    rx += ss.ToUpper() + " ";
                }
                if (AISGComm.msg_in.frameType == 0)
                {
                    //I Frame
                    int msg_result = AISGComm.decodeMsgIn(device);
                    // A reply on an endpoint other than 0x90 is not treated as this command's
                    // answer: it is acknowledged by advancing AckNo, and Busy is set so the caller
                    // keeps polling for the real answer.
                    if (AISGComm.msg_in.ep != 0x90)
                    {
                        // An invalid-information-field flag is only logged as an alarm indication;
                        // it does not fail the result.
                        if (AISGComm.CheckErrorInDecodeMsgInResult(msg_result, (int)AISGComm.MsgInResult.E_AnsInvInfoField))
                        {
                            CSLog.AISG.WriteLine("Device Alarm Indication");
                        }
                        device.AckNo = (byte)((device.AckNo + 1) & 7);
                        device.Busy = true;
                        return result;
                    }
                    // A good message on 0x90 completes the exchange: AckNo advances modulo 8, Busy
                    // clears so the caller's loop stops, and the device's poll timer restarts.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(msg_result, (int)AISGComm.MsgInResult.S_AnsGoodMessage))
                    { 
                        device.AckNo = (byte)((device.AckNo + 1) & 7);
                        device.Busy = false;
                        device.PollStopWatch.Restart();

                        // Four bytes are the minimum for prefix, command and RETCODE. Data-reading
                        // commands need more, and a payload too short for them makes the decode
                        // below throw IndexOutOfRangeException, which its catch turns into a Fail
                        // result.
                        if (AISGComm.msg_in.payload.Length < 4)
                        {
                            result.UpdateResult(Output.LogTest.Error("Invalid Payload Number of factory commands"));
                            return result;
                        }

                        // The reply must start with either two-byte prefix and repeat the sent
                        // command; on a mismatch decoding is skipped, no error is added here, and
                        // the result stays Pass.
                        if (((AISGComm.msg_in.payload[0] == mfgPhase1[0]) && (AISGComm.msg_in.payload[1] == mfgPhase1[1])
                            || (AISGComm.msg_in.payload[0] == mfgPhase2[0]) && (AISGComm.msg_in.payload[1] == mfgPhase2[1]))
                            && (AISGComm.msg_in.payload[2] == Command))
                        {
                            // Only an accepted RETCODE leads to decoding; a rejected one is logged
                            // below, and any other code leaves the result untouched.
                            if (AISGComm.msg_in.payload[RETCODE_Postion] == (int)AISGComm.RETCODE_TYPE.A_RetCodeAccepted)
                            {  //Convert data 
                                byte[] dataBytes;
                                // k walks the payload from index 4, the first byte after RETCODE,
                                // and each read advances it.
                                int k = 4;
                                try
                                {
                                    switch (Command)  //switch based on EP of command sent
                                    {
                                        // The mode-change commands carry no data; only a message
                                        // asking for a rescan is set.
                                        case 0xEC:
                                            result.results = "Device type has been set to ASD+GLS mode, please rescan device!\r\n";
                                            break;
                                        case 0xEB:
                                            result.results = "Device type has been set to ASD mode, please rescan device!\r\n";
                                            break;
                                        case 0xED:
                                            result.results = "Device type has been set to RAE mode, please rescan device!\r\n";
                                            break;
                                        case 0xE6:
                                            result.results = "Device type has been set to RET mode, please rescan device!\r\n";
                                            break;
                                        // Four signed 16-bit values in the host's byte order
                                        // (little-endian on usual Windows machines), from bytes 4
                                        // to 11. Temp and SOC_Temp are in hundredths and Voltage
                                        // in thousandths, e.g. Temp bytes 34 08 give 0x0834 =
                                        // 2100, shown as 21. Current is used as read.
                                        case (0xEA):
                                            dataBytes = new byte[2] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.Temp = Convert.ToDouble(BitConverter.ToInt16(dataBytes, 0))/100;                                              
                                            dataBytes = new byte[2] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };                                               
                                            subunitundertest.Information.bmInfo.Voltage = Convert.ToDouble(BitConverter.ToInt16(dataBytes, 0)) / 1000;
                                            dataBytes = new byte[2] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.Current = Convert.ToDouble(BitConverter.ToInt16(dataBytes, 0));
                                            dataBytes = new byte[2] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.SOC_Temp = Convert.ToDouble(BitConverter.ToInt16(dataBytes, 0))/100;
                                            result.results ="";
                                            result.results += string.Format("Temp: {0}\r\n", subunitundertest.Information.bmInfo.Temp);
                                            result.results += string.Format("Voltage: {0}\r\n", subunitundertest.Information.bmInfo.Voltage);
                                            result.results += string.Format("Current: {0}\r\n", subunitundertest.Information.bmInfo.Current);
                                            result.results += string.Format("SOC_Temp: {0}\r\n", subunitundertest.Information.bmInfo.SOC_Temp);
                                            break;
                                        // Byte 4 is a sub code and is skipped, so the data runs
                                        // from index 5 through index 44 and needs a payload of at
                                        // least 45 bytes.
                                        case 0xFC:
                                            k++;    //Skip Sub code
                                            dataBytes = new byte[4] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            // Average latitude and longitude are in millionths,
                                            // e.g. raw 12345678 gives 12.345678; average altitude
                                            // is in tenths, and the three Dev values are in
                                            // ten-thousandths.
                                            subunitundertest.Information.bmInfo.AverageLatitude = Convert.ToDouble(BitConverter.ToInt32(dataBytes, 0))/(1e6);                                                
                                            dataBytes = new byte[4] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.AverageLongitude = Convert.ToDouble(BitConverter.ToInt32(dataBytes, 0)) / (1e6);
                                            dataBytes = new byte[4] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.AverageAltitude = Convert.ToDouble(BitConverter.ToInt32(dataBytes, 0)) / 10;
                                            dataBytes = new byte[4] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.DevLatitude = Convert.ToDouble(BitConverter.ToInt32(dataBytes, 0)) / 10000;
                                            dataBytes = new byte[4] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.DevLongitude = Convert.ToDouble(BitConverter.ToInt32(dataBytes, 0)) / 10000;
                                            dataBytes = new byte[4] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.DevAltitude = Convert.ToDouble(BitConverter.ToInt32(dataBytes, 0)) / 10000;
                                            //Date & Time
                                            dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            // Year is an unsigned 16-bit value; month through
                                            // hundredths of a second are single bytes stored as
                                            // read.
                                            subunitundertest.Information.bmInfo.uYear = BitConverter.ToUInt16(dataBytes, 0);
                                            subunitundertest.Information.bmInfo.uMonth = AISGComm.msg_in.payload[k++];
                                            subunitundertest.Information.bmInfo.uDay = AISGComm.msg_in.payload[k++];
                                            subunitundertest.Information.bmInfo.uHour = AISGComm.msg_in.payload[k++];
                                            subunitundertest.Information.bmInfo.uMinute = AISGComm.msg_in.payload[k++];
                                            subunitundertest.Information.bmInfo.uSecond = AISGComm.msg_in.payload[k++];
                                            subunitundertest.Information.bmInfo.uHundredthSecond = AISGComm.msg_in.payload[k++];
                                            //HW
                                            dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            // The four hardware readings are stored without
                                            // scaling. Neither they nor the date appear in
                                            // results, which lists only the six position values.
                                            subunitundertest.Information.bmInfo.SatellitesNum = BitConverter.ToUInt16(dataBytes, 0);
                                            dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.Boardtemperature = BitConverter.ToInt16(dataBytes, 0);
                                            dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.AISGVoltage = BitConverter.ToInt16(dataBytes, 0);
                                            dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.AISGCurrent = BitConverter.ToInt16(dataBytes, 0);
                                            result.results = "";
                                            result.results += string.Format("AverageLatitude: {0}\r\n", subunitundertest.Information.bmInfo.AverageLatitude);
                                            result.results += string.Format("AverageLongitude: {0}\r\n", subunitundertest.Information.bmInfo.AverageLongitude);
                                            result.results += string.Format("AverageAltitude: {0}\r\n", subunitundertest.Information.bmInfo.AverageAltitude);
                                            result.results += string.Format("DevLatitude: {0}\r\n", subunitundertest.Information.bmInfo.DevLatitude);
                                            result.results += string.Format("DevLongitude: {0}\r\n", subunitundertest.Information.bmInfo.DevLongitude);
                                            result.results += string.Format("DevAltitude: {0}\r\n", subunitundertest.Information.bmInfo.DevAltitude);
                                            break;
                                        case (0x4B):
                                            //Process response
                                            dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            // Azimuth is unsigned and Roll and Tilt are signed,
                                            // all in tenths, e.g. raw 3599 gives an azimuth of
                                            // 359.9.
                                            subunitundertest.Information.bmInfo.Azimuth = Convert.ToDouble(BitConverter.ToUInt16(dataBytes, 0))/10;
                                            dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.Roll = Convert.ToDouble(BitConverter.ToInt16(dataBytes, 0))/10;
                                            dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                            subunitundertest.Information.bmInfo.Tilt = Convert.ToDouble(BitConverter.ToInt16(dataBytes, 0))/10;
                                            result.results = "";
                                            result.results += string.Format("Azimuth: {0}\r\n", subunitundertest.Information.bmInfo.Azimuth);
                                            result.results += string.Format("Roll: {0}\r\n", subunitundertest.Information.bmInfo.Roll);
                                            result.results += string.Format("Tilt: {0}\r\n", subunitundertest.Information.bmInfo.Tilt);
                                            break;
                                        case (0x45):
                                            //Process response
                                            result.results = "SVID | Rx0_CN0\r\n";
                                            // Twenty entries of three bytes each cover indexes 4
                                            // to 63, so the payload needs at least 64 bytes. Each
                                            // entry is an SVID byte and an unsigned 16-bit value
                                            // in hundredths, e.g. 4350 gives 43.5.
                                            for (int i = 0; i < 20; i++)
                                            {
                                                subunitundertest.Information.bmInfo.Rx0GNSS_CN0[i].SVID = AISGComm.msg_in.payload[k++];
                                                dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                                subunitundertest.Information.bmInfo.Rx0GNSS_CN0[i].Value = Convert.ToDouble(BitConverter.ToUInt16(dataBytes, 0))/100;
                                                result.results += string.Format("{0} | {1}\r\n", subunitundertest.Information.bmInfo.Rx0GNSS_CN0[i].SVID, subunitundertest.Information.bmInfo.Rx0GNSS_CN0[i].Value);
                                            }
                                            break;
                                        case (0x46):
                                            result.results = "SVID | Rx1_CN0\r\n";
                                            // Same 20-entry layout and hundredths scaling as 0x45,
                                            // filling the Rx1 array.
                                            for (int i = 0; i < 20; i++)
                                            {
                                                subunitundertest.Information.bmInfo.Rx1GNSS_CN0[i].SVID = AISGComm.msg_in.payload[k++];
                                                dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                                subunitundertest.Information.bmInfo.Rx1GNSS_CN0[i].Value = Convert.ToDouble(BitConverter.ToUInt16(dataBytes, 0))/100;
                                                result.results += string.Format("{0} | {1}\r\n", subunitundertest.Information.bmInfo.Rx1GNSS_CN0[i].SVID, subunitundertest.Information.bmInfo.Rx1GNSS_CN0[i].Value);
                                            }
                                            break;
                                        case (0x47):
                                            result.results = "SVID | Rx0_Azimuth\r\n";
                                            // Same 20-entry layout, but azimuth values are in
                                            // tenths, e.g. 1800 gives 180.
                                            for (int i = 0; i < 20; i++)
                                            {
                                                subunitundertest.Information.bmInfo.Rx0GNSS_Az[i].SVID = AISGComm.msg_in.payload[k++];
                                                dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                                subunitundertest.Information.bmInfo.Rx0GNSS_Az[i].Value = Convert.ToDouble(BitConverter.ToUInt16(dataBytes, 0))/10;
                                                result.results += string.Format("{0} | {1}\r\n", subunitundertest.Information.bmInfo.Rx0GNSS_Az[i].SVID, subunitundertest.Information.bmInfo.Rx0GNSS_Az[i].Value);
                                            }
                                            break;
                                        case (0x48):
                                            result.results = "SVID | Rx1_Azimuth\r\n";
                                            // Same layout and tenths scaling as 0x47, filling the
                                            // Rx1 array.
                                            for (int i = 0; i < 20; i++)
                                            {
                                                subunitundertest.Information.bmInfo.Rx1GNSS_Az[i].SVID = AISGComm.msg_in.payload[k++];
                                                dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                                subunitundertest.Information.bmInfo.Rx1GNSS_Az[i].Value = Convert.ToDouble(BitConverter.ToUInt16(dataBytes, 0))/10;
                                                result.results += string.Format("{0} | {1}\r\n", subunitundertest.Information.bmInfo.Rx1GNSS_Az[i].SVID, subunitundertest.Information.bmInfo.Rx1GNSS_Az[i].Value);
                                            }
                                            break;
                                        case (0x49):
                                            result.results = "SVID | Rx0_Elev\r\n";
                                            // Same 20-entry layout, with elevation values in
                                            // tenths.
                                            for (int i = 0; i < 20; i++)
                                            {
                                                subunitundertest.Information.bmInfo.Rx0GNSS_Elev[i].SVID = AISGComm.msg_in.payload[k++];
                                                dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                                subunitundertest.Information.bmInfo.Rx0GNSS_Elev[i].Value = Convert.ToDouble(BitConverter.ToUInt16(dataBytes, 0))/10;
                                                result.results += string.Format("{0} | {1}\r\n", subunitundertest.Information.bmInfo.Rx0GNSS_Elev[i].SVID, subunitundertest.Information.bmInfo.Rx0GNSS_Elev[i].Value);
                                            }
                                            break;
                                        case (0x4A):
                                            result.results = "SVID | Rx1_Elev\r\n";
                                            // Same layout and tenths scaling as 0x49, filling the
                                            // Rx1 array.
                                            for (int i = 0; i < 20; i++)
                                            {
                                                subunitundertest.Information.bmInfo.Rx1GNSS_Elev[i].SVID = AISGComm.msg_in.payload[k++];
                                                dataBytes = new byte[] { AISGComm.msg_in.payload[k++], AISGComm.msg_in.payload[k++] };
                                                subunitundertest.Information.bmInfo.Rx1GNSS_Elev[i].Value = Convert.ToDouble(BitConverter.ToUInt16(dataBytes, 0))/10;
                                                result.results += string.Format("{0} | {1}\r\n", subunitundertest.Information.bmInfo.Rx1GNSS_Elev[i].SVID, subunitundertest.Information.bmInfo.Rx1GNSS_Elev[i].Value);
                                            }
                                            break;
                                        // 0x43, 0x44, 0xE5 and any other code without its own case
                                        // only report Pass once accepted.
                                        default:
                                            result.results = "Pass" + "\r\n";
                                            break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A decode failure, such as reading past a short payload,
                                    // becomes a Fail result carrying the exception message.
                                    result.UpdateResult(new TestResult(TestResult.enumTestStatus.Fail, "Error: " + ex.Message));
                                }
                            }
                            else if (AISGComm.msg_in.payload[RETCODE_Postion] == (int)AISGComm.RETCODE_TYPE.F_RetCodeRejected)
                            {
                                // Each byte after RETCODE is treated as a reason code, translated
                                // with the device's ProdNr and logged as a separate error.
                                for (int i = RETCODE_Postion + 1; i < AISGComm.msg_in.payload.Length; i++)
                                {
                                    result.UpdateResult(Output.LogTest.Error(AISGComm.RETCODE.ConvertToString(AISGComm.msg_in.payload[i], device.ProdNr)));
                                }                                   
                                return result;  
                            }
                        }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(msg_result, (int)AISGComm.MsgInResult.E_AnsInvAckNr))
                    {
                        result.UpdateResult(Output.LogTest.Error("Invalid ACK Number."));
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(msg_result, (int)AISGComm.MsgInResult.E_AnsInvSeqNr))
                    {
                        result.UpdateResult(Output.LogTest.Error("Invalid SEQ Number."));
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(msg_result, (int)AISGComm.MsgInResult.E_AnsInvEP))
                    {
                        result.UpdateResult(Output.LogTest.Error("Invalid EP."));
                    }                      
                    return result;
                }
                else if (AISGComm.msg_in.frameType == 1)
                {
                    //S Frame
                    if (((device.SeqNo + 1) & 7) == AISGComm.msg_in.ackNo)
                    {
                        // The device acknowledged the command without an answer yet: its ackNo
                        // equals SeqNo plus one modulo 8, e.g. SeqNo 7 expects 0. Busy makes the
                        // caller poll again; any other ackNo returns the Pass result with Busy
                        // unchanged.
                        device.Busy = true;
                        return result;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15)
                {
                    //U Frame
                    device.Disconnected = true;
                    // Disconnected stays set, so every later call returns at the top without
                    // sending.
                    result.UpdateResult(Output.LogTest.Error("Device disconnected."));
                    return result;
                }
            }
            else
            {
                // Each flag adds its own error. Busy is not changed here, so in the caller's loop
                // a device that was not Busy ends the loop, while a Busy one is polled again.
                if (AISGComm.aisg_no_reply)
                {
                    result.UpdateResult(Output.LogTest.Error("Device No Reply."));
                }
                if (AISGComm.messageGarbled)
                {
                    result.UpdateResult(Output.LogTest.Error("Device Message Garbled."));
                }
            }            
            return result;
        }
    }
}
