/*
 * Drives a single-antenna tilt device on an AISG bus by building HDLC frames in the shared
 * AISGComm outgoing message, sending them, and decoding the reply that AISGComm leaves in its
 * incoming message. Each operation is a private method of the InvokeProcedureDelegate shape,
 * exposed through a public property that creates the delegate once. Callers pass a small nested
 * args object at index 0 of the argument list. The methods share the inherited SeqNo, AckNo, Busy
 * and Disconnected state: an idle call sends a new command, and a call made while Busy sends only
 * an RR poll. connectToBus sets up the link and the single subunit that the read methods later
 * write into.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CSLog;

namespace Swap_Configuration.AISG
{
    /// <summary>
    /// A single-RET device whose operations go through the inherited invokeProcedure mechanism.
    /// Most commands are proprietary: they go to endpoint 0x90 with an "AN" prefix and expect
    /// replies that start with "AN" or "CP". The command byte is echoed back, followed by a return
    /// code in which 0 means success and 0x0b means refused. Two reads use other endpoints, 0x0f
    /// for a data field and 0x34 for tilt. Results are stored on Subunits or on inherited
    /// properties, not returned to the caller.
    /// </summary>
    [Serializable]
    public class SRETDevice : Device
    {
        /// <summary>
        /// Backing list for Subunits. connectToBus replaces it with one subunit named "1".
        /// GetDeviceData and GetTilt always write into element 0. The physical range and position
        /// methods index it with a 1-based subunit number minus one, so those need at least that
        /// many entries.
        /// </summary>
        private IList<RETSubunit> _subunits;
        /// <summary>
        /// The setter stores whatever list it is given, including null. The command methods index
        /// into it without checking, so it must hold at least one element before any reply is
        /// decoded.
        /// </summary>
        public IList<RETSubunit> Subunits
        {
            get
            {
                return _subunits;
            }
            set
            {
                _subunits = value;
            }
        }

        /// <summary>
        /// The base constructor receives the same ID and address; they are assigned again here. The
        /// device type is then set to SRET and an empty subunit list is created. The list stays
        /// empty until connectToBus adds the first subunit.
        /// </summary>
        public SRETDevice(string deviceID, byte address) : base(deviceID, address)
        {
            UniqueID = deviceID;
            Address = address;
            DeviceType = enumDeviceType.enumSRETDevice;
            Subunits = new List<RETSubunit>();
            Subunits.Clear();
        }

        /// <summary>
        /// Cached delegate for the serial-number change. It is created on first access of
        /// InvokeChangeAisgSn so that repeated calls hand out the same delegate instance.
        /// </summary>
        private Device.InvokeProcedureDelegate _invokeChangeAisgSn = null;
        /// <summary>
        /// Writes a new AISG serial number through proprietary command 0xb1. A refused change (code
        /// 0x0b) also returns no_error; only the log line tells success from refusal. A reply with
        /// the right endpoint and length but an unexpected prefix, command byte or return code
        /// falls through to invalid_response. args[0] must be a CommandArgs, otherwise the cast
        /// throws before anything is sent.
        /// </summary>
        InvokeProcedure.enumRetVal _changeAisgSn(System.Collections.Generic.List<Object> args)
        {
            // The argument list must hold at least one element. Only index 0 is read.
            CommandArgs param = (CommandArgs)args[0];
            // The new serial string is turned into the octets to send by a Utils helper. If that
            // yields null or an empty array, the check below sends just the command byte without
            // any serial data.
            byte[] aisgSn = Utils.FormatParameterArry(param.NewAisgSn);
            // The two-byte prefixes are built on every call. "AN" is sent, and both "AN" and "CP"
            // are accepted as the prefix of a reply.
            byte[] ANcmd = Utils.stringToBytes("AN");
            byte[] CPcmd = Utils.stringToBytes("CP");

            // Once a DISC frame has set Disconnected, nothing is sent and the method reports
            // fail_retcode at once.
            if (!Disconnected)
            {
                // Create command message
                if (!Busy)
                {
                    // The 3-bit send sequence number advances before each new I-frame and wraps
                    // modulo 8, for example 7 becomes 0. On the busy path it is left unchanged, so
                    // the device's acknowledgement can still be matched against it.
                    SeqNo = (byte)((SeqNo + 1) & 0x07);
                    // An I-frame carries a new command; the else branch sends an RR poll instead.
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdI;
                    // The proprietary endpoint is always encoded for AISG 2.0 here, independent of
                    // the version negotiated in AISGVersion.
                    AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);
                    //RCU Enhance Command (Proprietary)
                    for (int i = 0; i < (int)ANcmd.Length; i++)
                    {
                        AISGComm.aisgMsgOutAddOctet(ANcmd[i], 0);
                    }
                    //Set AISG serial number
                    AISGComm.aisgMsgOutAddOctet(0xb1, 0);

                    // Null or empty serial data adds no octets after 0xb1.
                    if (aisgSn != null && aisgSn.Length != 0)
                    {
                        for (int i = 0; i < (int)aisgSn.Length; i++)
                        {
                            // Serial octets are appended in array order after the 0xb1 command
                            // byte.
                            AISGComm.aisgMsgOutAddOctet(aisgSn[i], 0);
                        }
                    }

                }
                else
                {
                    // While a previous command is still in progress, only a receive-ready poll is
                    // sent. It carries no payload and asks the device whether it has the reply
                    // ready.
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdRR;
                }

                //AISG frame
                AISGComm.msg_out.address = Address;
                // The header fields are filled on both the command and the poll path. They carry
                // the current SeqNo and the next expected AckNo, and the poll/final bit is set so
                // the device must answer.
                AISGComm.msg_out.seqNo = SeqNo;
                AISGComm.msg_out.ackNo = AckNo;
                AISGComm.msg_out.pf = 1;
                // A fresh Identifier clears any parameters left in the shared outgoing message by
                // an earlier command.
                AISGComm.msg_out.parameters = new AISGComm.Identifier();

                // This command waits 1500 for its reply, longer than the 500 used by every other
                // operation in this class.
                AISGComm.SendMsgWithTimeOut(1500);

                // The return code follows the two prefix bytes and the echoed command byte, so it
                // sits at index 3.
                int responseBuffIndex = 3;
                // With no reply or a garbled one, the switch is skipped and the method returns
                // invalid_response at the end.
                if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
                {
                    // Three kinds of incoming frame are handled. Any other frame type leaves the
                    // switch and ends in invalid_response.
                    switch (AISGComm.msg_in.frameType)
                    {
                        case AISGComm.FrameType.frmtHDLCCmdI:
                            //Decode response message
                            int retVal = AISGComm.decodeMsgIn(this);
                            // A cleanly decoded I-frame acknowledges the device's frame. AckNo
                            // advances modulo 8, Busy is cleared, and the poll stopwatch restarts;
                            // this happens before the payload content is judged.
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DECODEMSG_NO_ERROR))
                            {
                                //AISG frame
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                //Command not in progress
                                Busy = false;
                                //Restart poll timer
                                PollStopWatch.Restart();

                                // Indices 0 to 3 are read below, so the payload must be longer
                                // than 3. The reply must also come from endpoint 0x90.
                                if ((AISGComm.msg_in.payload.Length > 3) && (AISGComm.msg_in.ep == 0x90))
                                {
                                    // A valid reply starts with "AN" or "CP" and echoes command
                                    // byte 0xb1 at index 2.
                                    if (((AISGComm.msg_in.payload[0] == ANcmd[0] && AISGComm.msg_in.payload[1] == ANcmd[1])
                                        || (AISGComm.msg_in.payload[0] == CPcmd[0] && AISGComm.msg_in.payload[1] == CPcmd[1]))
                                        && (AISGComm.msg_in.payload[2] == 0xb1))
                                    {
                                        // A return code of 0 means the device accepted the new
                                        // serial number.
                                        if (AISGComm.msg_in.payload[responseBuffIndex] == 0)
                                        {
                                            // Success is reported only through the log; the return
                                            // value is the same as for a refusal.
                                            CSLog.Output.WriteLine("Set Aisg Sn Successfully!");
                                            return InvokeProcedure.enumRetVal.no_error;
                                        }
                                        else if (AISGComm.msg_in.payload[responseBuffIndex] == 0x0b)
                                        {
                                            // A return code of 0x0b means refused. It still
                                            // returns no_error, so callers cannot tell it apart
                                            // from success by the return value alone.
                                            CSLog.Output.WriteLine("Set Aisg Sn Failed!");
                                            return InvokeProcedure.enumRetVal.no_error;

                                        }
                                    }
                                }
                                else
                                {
                                    // A short payload or a wrong endpoint is rejected at once,
                                    // without the alarm check below.
                                    return InvokeProcedure.enumRetVal.invalid_response;
                                }
                            }
                            // Reached when decoding succeeded without a recognised reply, or when
                            // decoding reported an alarm indication. For an alarm, the I-frame
                            // still counts as received, so AckNo advances. Busy is set so the next
                            // call polls with RR instead of resending the command.
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DEVICE_ALARM_INDICATION))
                            {
                                CSLog.Output.LogTest.Warning("device alarm indication");
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        // An RR response means the device is alive but has no I-frame to deliver
                        // yet.
                        case AISGComm.FrameType.frmtHDLCRespRR:
                            /* during command execution device is busy
                             * but it can respond to link layer */
                            if ((AISGComm.msg_in.frameType == AISGComm.FrameType.frmtHDLCRespRR) && (((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo))
                            {
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        // A DISC frame from the device sets Disconnected. From then on every
                        // command method here returns early without sending.
                        case AISGComm.FrameType.frmtHDLCCmdDISC:
                            //Device is disconnected
                            Disconnected = true;
                            return InvokeProcedure.enumRetVal.disconnected;
                    }

                }

                // Shared exit for no reply, garbled replies, unmatched frames and unrecognised
                // content.
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            else
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }

        }
        /// <summary>
        /// Hands out the cached delegate, creating it on first use; the delegate is bound to this
        /// device instance.
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeChangeAisgSn
        {
            get
            {
                if (_invokeChangeAisgSn == null)
                {
                    _invokeChangeAisgSn = new Device.InvokeProcedureDelegate(_changeAisgSn);
                }
                return _invokeChangeAisgSn;
            }
        }

        /// <summary>
        /// Carries the serial string for _changeAisgSn; it is passed as the only element of the
        /// argument list.
        /// </summary>
        public class CommandArgs
        {
            public string NewAisgSn
            {
                get;
                set;
            }

            public CommandArgs(string NewAisgSn)
            {
                this.NewAisgSn = NewAisgSn;
            }
        }

        /// <summary>
        /// Cached delegate for the jam-retry setting, created lazily by InvokeEnableJamRetries.
        /// </summary>
        private Device.InvokeProcedureDelegate _invokeEnableJamRetries = null;
        /// <summary>
        /// Switches jam retries on or off through proprietary command 0xbb, followed by one flag
        /// octet: 0x01 for on, 0x00 for off. The reply updates the inherited SupportJamRetries and
        /// JamRetriesEnabled flags. Both an accepted and an unsupported setting return no_error, so
        /// callers read the flags for the outcome. args[0] must be an EnableJamRetriesArgs.
        /// </summary>
        InvokeProcedure.enumRetVal _enableJamRetries(System.Collections.Generic.List<Object> args)
        {
            EnableJamRetriesArgs param = (EnableJamRetriesArgs)args[0];
            byte[] ANcmd = Utils.stringToBytes("AN");
            byte[] CPcmd = Utils.stringToBytes("CP");

            if (!Disconnected)
            {
                // Create command message
                if (!Busy)
                {
                    SeqNo = (byte)((SeqNo + 1) & 0x07);
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdI;
                    AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);
                    //RCU Enhance Command (Proprietary)
                    for (int i = 0; i < (int)ANcmd.Length; i++)
                    {
                        AISGComm.aisgMsgOutAddOctet(ANcmd[i], 0);
                    }
                    //Setup jam retries on Ant
                    AISGComm.aisgMsgOutAddOctet(0xbb, 0);

                    // The bool is sent as a single octet, 1 for enabled and 0 for disabled.
                    if (param.Enabled)
                    {
                        AISGComm.aisgMsgOutAddOctet(0x01, 0);
                    }
                    else
                    {
                        AISGComm.aisgMsgOutAddOctet(0x00, 0);
                    }
                }
                else
                {
                    // The busy path polls with RR and sends no command bytes, so the flag octet
                    // goes out only with the first attempt.
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdRR;
                }

                //AISG frame
                AISGComm.msg_out.address = Address;
                AISGComm.msg_out.seqNo = SeqNo;
                AISGComm.msg_out.ackNo = AckNo;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();

                // This reply is awaited for 500, a third of the wait used for the serial-number
                // change.
                AISGComm.SendMsgWithTimeOut(500);

                int responseBuffIndex = 3;
                if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
                {
                    switch (AISGComm.msg_in.frameType)
                    {
                        case AISGComm.FrameType.frmtHDLCCmdI:
                            //Decode response message
                            int retVal = AISGComm.decodeMsgIn(this);
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DECODEMSG_NO_ERROR))
                            {
                                //AISG frame
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                //Command not in progress
                                Busy = false;
                                //Restart poll timer
                                PollStopWatch.Restart();

                                // The return code at index 3 is read, so the payload needs at
                                // least four bytes and must come from endpoint 0x90.
                                if ((AISGComm.msg_in.payload.Length > 3) && (AISGComm.msg_in.ep == 0x90))
                                {
                                    // The echoed command byte at index 2 must be 0xbb.
                                    if (((AISGComm.msg_in.payload[0] == ANcmd[0] && AISGComm.msg_in.payload[1] == ANcmd[1])
                                        || (AISGComm.msg_in.payload[0] == CPcmd[0] && AISGComm.msg_in.payload[1] == CPcmd[1]))
                                        && (AISGComm.msg_in.payload[2] == 0xbb))
                                    {
                                        if (AISGComm.msg_in.payload[responseBuffIndex] == 0)
                                        {
                                            // Acceptance shows the device supports jam retries.
                                            // The enabled flag then mirrors the value just
                                            // requested rather than anything read back from the
                                            // device.
                                            SupportJamRetries = true;
                                            JamRetriesEnabled = param.Enabled;
                                            if (JamRetriesEnabled)
                                                CSLog.Output.WriteLine("Jam Retires Enabled on device " + UniqueID);
                                            else
                                                CSLog.Output.WriteLine("Jam Retires Disabled on device " + UniqueID);
                                            return InvokeProcedure.enumRetVal.no_error;
                                        }
                                        else if (AISGComm.msg_in.payload[responseBuffIndex] == 0x0b)
                                        {
                                            // Code 0x0b is taken to mean the feature is
                                            // unsupported. Both flags are cleared, whatever
                                            // setting was requested.
                                            SupportJamRetries = false;
                                            JamRetriesEnabled = false;
                                            CSLog.Output.WriteLine("Jam Retires is not supported on device " + UniqueID);
                                            return InvokeProcedure.enumRetVal.no_error;

                                        }
                                    }
                                }
                                else
                                {
                                    // A short payload or a wrong endpoint gives invalid_response
                                    // directly.
                                    return InvokeProcedure.enumRetVal.invalid_response;
                                }
                            }
                            // After an alarm indication, AckNo still advances for the received
                            // I-frame, and Busy makes the next call poll.
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DEVICE_ALARM_INDICATION))
                            {
                                CSLog.Output.LogTest.Warning("device alarm indication");
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCRespRR:
                            /* during command execution device is busy
                             * but it can respond to link layer */
                            if ((AISGComm.msg_in.frameType == AISGComm.FrameType.frmtHDLCRespRR) && (((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo))
                            {
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCCmdDISC:
                            //Device is disconnected
                            Disconnected = true;
                            return InvokeProcedure.enumRetVal.disconnected;
                    }

                }

                // Also reached when the prefix, command byte or return code did not match.
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            else
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }

        }
        /// <summary>
        /// Lazily created delegate for the jam-retry command.
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeEnableJamRetries
        {
            get
            {
                if (_invokeEnableJamRetries == null)
                {
                    _invokeEnableJamRetries = new Device.InvokeProcedureDelegate(_enableJamRetries);
                }
                return _invokeEnableJamRetries;
            }
        }
        /// <summary>
        /// Holds the requested jam-retry state; the value is stored in JamRetriesEnabled only after
        /// the device accepts it.
        /// </summary>
        public class EnableJamRetriesArgs
        {
            public bool Enabled
            {
                get;
                set;
            }

            public EnableJamRetriesArgs(bool Enabled)
            {
                this.Enabled = Enabled;
            }
        }
        
        /// <summary>
        /// Cached delegate for reading the antenna drive configuration, created by
        /// InvokeGetcRETDeviceConfig.
        /// </summary>
        private Device.InvokeProcedureDelegate _invokeGetcRETDeviceConfig = null;
        /// <summary>
        /// Reads the antenna drive configuration through proprietary command 0xa9, which takes no
        /// parameters; the argument list is not read. A successful reply replaces the contents of
        /// AntDriveConfigs with one entry per configuration record. Each record is logged as it is
        /// parsed.
        /// </summary>
        InvokeProcedure.enumRetVal _getcRETDeviceConfig(System.Collections.Generic.List<Object> args)
        {
            byte[] ANcmd = Utils.stringToBytes("AN");
            byte[] CPcmd = Utils.stringToBytes("CP");

            if (!Disconnected)
            {
                // Create command message
                if (!Busy)
                {
                    SeqNo = (byte)((SeqNo + 1) & 0x07);
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdI;
                    AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);
                    //RCU Enhance Command (Proprietary)
                    for (int i = 0; i < ANcmd.Length; i++)
                    {
                        AISGComm.aisgMsgOutAddOctet(ANcmd[i], 0);
                    }
                    //Get antenna drive config
                    AISGComm.aisgMsgOutAddOctet(0xa9, 0);
                }
                else
                {
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdRR;
                }

                //AISG frame
                AISGComm.msg_out.address = Address;
                AISGComm.msg_out.seqNo = SeqNo;
                AISGComm.msg_out.ackNo = AckNo;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();

                // Waits 500 for the configuration reply.
                AISGComm.SendMsgWithTimeOut(500);

                // The return code sits at index 3. The same variable then walks through the record
                // data by pre-increment.
                int responseBuffIndex = 3;
                if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
                {
                    switch (AISGComm.msg_in.frameType)
                    {
                        case AISGComm.FrameType.frmtHDLCCmdI:
                            //Decode response message
                            int retVal = AISGComm.decodeMsgIn(this);
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DECODEMSG_NO_ERROR))
                            {
                                //AISG frame
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                //Command not in progress
                                Busy = false;
                                //Restart poll timer
                                PollStopWatch.Restart();

                                // Requires more than 4 bytes, because the record count at index 4
                                // is read before any record.
                                if ((AISGComm.msg_in.payload.Length > 4) && (AISGComm.msg_in.ep == 0x90))
                                {
                                    if (((AISGComm.msg_in.payload[0] == ANcmd[0] && AISGComm.msg_in.payload[1] == ANcmd[1])
                                      || (AISGComm.msg_in.payload[0] == CPcmd[0] && AISGComm.msg_in.payload[1] == CPcmd[1]))
                                        && (AISGComm.msg_in.payload[2] == 0xa9))
                                    {
                                        // With return code 0, the rest of the payload holds the
                                        // record count followed by the records.
                                        if (AISGComm.msg_in.payload[responseBuffIndex] == 0)
                                        {
                                            // The list is cleared first, so after a successful
                                            // reply it holds only the records from this reply.
                                            AntDriveConfigs.Clear();
                                            // The pre-increment moves the index from 3 to 4 and
                                            // reads the record count there. Each record then takes
                                            // four bytes: band, drive rod ID, and a two-byte array
                                            // ID. For example, a count of 2 reads indices 5 to 8
                                            // and then 9 to 12, so the payload must be at least 13
                                            // bytes long. A count of 0 leaves the list empty and
                                            // still returns no_error.
                                            for (int config_num = AISGComm.msg_in.payload[++responseBuffIndex], j=0; j<config_num; j++)
                                            {
                                                AntDriveConfig config = new AntDriveConfig();
                                                // The band number is the first byte of the record,
                                                // taken as a raw value.
                                                config.Band_Num = AISGComm.msg_in.payload[++responseBuffIndex];
                                                CSLog.Output.WriteLine("Band = " + config.Band_Num.ToString()+"\r\n");

                                                // The drive rod ID is one byte, turned into a string
                                                // by the Utils helper.
                                                byte[] value = new byte[1] { AISGComm.msg_in.payload[++responseBuffIndex] };
                                                config.DriveRodID = Utils.bytesToString(value);
                                                CSLog.Output.WriteLine("Drive Rod ID = " + config.DriveRodID + "\r\n");
                                                
                                                // C# evaluates array initialisers left to right, so
                                                // the two pre-increments take the next two payload
                                                // bytes in order to form the array ID.
                                                value = new byte[2] { AISGComm.msg_in.payload[++responseBuffIndex] , AISGComm.msg_in.payload[++responseBuffIndex] };
                                                config.Array_ID = Utils.bytesToString(value);
                                                CSLog.Output.WriteLine("Arrary ID = " + config.Array_ID + "\r\n");
                                                CSLog.Output.WriteLine(" \r\n");

                                                // Each parsed record is appended in the order it
                                                // appears in the payload.
                                                AntDriveConfigs.Add(config);
                                                    
                                            }                          
                                            // Returns no_error after the last record, whatever the
                                            // count was.
                                            return InvokeProcedure.enumRetVal.no_error;
                                        }
                                        else if (AISGComm.msg_in.payload[4] == 0x0b)
                                        {
                                            return InvokeProcedure.enumRetVal.fail_retcode;
                                        }
                                    }
                                }
                                else
                                {
                                    // A short payload or a wrong endpoint gives invalid_response
                                    // at once.
                                    return InvokeProcedure.enumRetVal.invalid_response;
                                }
                            }
                            // An alarm indication advances AckNo and sets Busy so the next call
                            // polls.
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DEVICE_ALARM_INDICATION))
                            {
                                CSLog.Output.LogTest.Warning("device alarm indication");
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCRespRR:
                            /* during command execution device is busy
                             * but it can respond to link layer */
                            if ((AISGComm.msg_in.frameType == AISGComm.FrameType.frmtHDLCRespRR) && (((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo))
                            {
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCCmdDISC:
                            //Device is disconnected
                            Disconnected = true;
                            return InvokeProcedure.enumRetVal.disconnected;
                    }

                }

                // Shared exit for missing, garbled or unmatched replies.
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            else
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }

        }
        /// <summary>
        /// Lazily created delegate for the drive configuration read.
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeGetcRETDeviceConfig
        {
            get
            {
                if (_invokeGetcRETDeviceConfig == null)
                {
                    _invokeGetcRETDeviceConfig = new Device.InvokeProcedureDelegate(_getcRETDeviceConfig);
                }
                return _invokeGetcRETDeviceConfig;
            }
        }

        /// <summary>
        /// Cached delegate for the data-field read, created by InvokeGetDeviceData.
        /// </summary>
        private Device.InvokeProcedureDelegate _invokeGetDeviceData = null;
        /// <summary>
        /// Reads one data field through endpoint 0x0f, sending the field number as one octet
        /// encoded for the negotiated AISGVersion. The field value is copied into a Fields entry on
        /// subunit 0, and the entry is created if missing. Unlike the other methods, a disconnected
        /// device gives disconnected here rather than fail_retcode. args[0] must be a
        /// GetDeviceDataArgs.
        /// </summary>
        InvokeProcedure.enumRetVal GetDeviceData(System.Collections.Generic.List<Object> args)
        {
            GetDeviceDataArgs param = (GetDeviceDataArgs)args[0];
            if (!Disconnected)
            {
                // Create command message
                if (!Busy)
                {
                    SeqNo = (byte)((SeqNo + 1) & 0x07);
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdI;
                    // This request uses the standard data endpoint and the version negotiated for
                    // the device, not the fixed AISG 2.0 encoding of the proprietary commands.
                    AISGComm.aisgMsgOutAddEp(0x0f, AISGVersion);
                    // The field number of Get data command
                    AISGComm.aisgMsgOutAddOctet((byte)param.fieldNo, 0);
                }
                else
                {
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdRR;
                }

                //AISG frame
                AISGComm.msg_out.address = Address;
                AISGComm.msg_out.seqNo = SeqNo;
                AISGComm.msg_out.ackNo = AckNo;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();

                // Waits 500 for the field data.
                AISGComm.SendMsgWithTimeOut(500);

                if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
                {
                    switch (AISGComm.msg_in.frameType)
                    {
                        case AISGComm.FrameType.frmtHDLCCmdI:
                            //Decode response message
                            int retVal = AISGComm.decodeMsgIn(this);
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DECODEMSG_NO_ERROR))
                            {
                                //AISG frame
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                //Command not in progress
                                Busy = false;
                                //Restart poll timer
                                PollStopWatch.Restart();

                                // This reply has no prefix or echo, so the return code is
                                // payload[0] and the value starts at index 1.
                                if (AISGComm.msg_in.payload.Length > 0)
                                {
                                    if (AISGComm.msg_in.payload[0] == 0x00)
                                    {
                                        // Code 0 with no data bytes copies nothing and ends in
                                        // invalid_response.
                                        if (AISGComm.msg_in.payload.Length > 1)
                                        {
                                            // Subunits must already hold an element, normally the
                                            // one added by connectToBus. An existing field with
                                            // the same number is overwritten in place.
                                            Fields new_field = Subunits[0].getField(param.fieldNo);
                                            if (new_field == null)
                                            {
                                                new_field = new Fields();
                                                new_field.FieldNo = param.fieldNo;
                                                Subunits[0].fields.Add(new_field);
                                            }
                                            // The value is copied before its length is checked. A
                                            // reply of unexpected length still changes the stored
                                            // field, even though the method then returns
                                            // invalid_response.
                                            new_field.CopyRawValue(AISGComm.msg_in.payload, 1, AISGComm.msg_in.payload.Length - 1);

                                            // An ASCII field reported as empty is accepted when
                                            // the negotiated 3GPP release is between 6 and 10. The
                                            // reply must also be exactly two bytes: return code
                                            // plus one value byte.
                                            if (new_field.IsFieldValueNull() && new_field.IsASCIIField()
                                                && ((int)ThreeGPPRelease >= 6 && (int)ThreeGPPRelease <= 10) && (AISGComm.msg_in.payload.Length == 2))
                                                return InvokeProcedure.enumRetVal.no_error;

                                            // Otherwise success needs the reply to be one byte
                                            // longer than the AISG 2.0 length for this field. For
                                            // example, a 4-byte field needs a 5-byte payload.
                                            if (AISGComm.msg_in.payload.Length == (Fields.getFieldLength(param.fieldNo, enumAISGVersion.enumAISG20) + 1))
                                            {
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        }
                                    }
                                    else if (AISGComm.msg_in.payload[0] == 0x0b)
                                    {
                                        // 0x0b in the first byte means the device refused the
                                        // read.
                                        return InvokeProcedure.enumRetVal.fail_retcode;
                                    }
                                }
                            }
                            // An alarm indication advances AckNo and sets Busy, without the log
                            // line the other methods write.
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DEVICE_ALARM_INDICATION))
                            {
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCRespRR:
                            /* during command execution device is busy
                             * but it can respond to link layer */
                            if ((AISGComm.msg_in.frameType == AISGComm.FrameType.frmtHDLCRespRR) && (((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo))
                            {
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCCmdDISC:
                            //Device is disconnected
                            Disconnected = true;
                            return InvokeProcedure.enumRetVal.disconnected;
                    }

                }

                return InvokeProcedure.enumRetVal.invalid_response;
            }
            else
            {
                // This is the one method that answers disconnected, not fail_retcode, when the
                // link was already closed.
                return InvokeProcedure.enumRetVal.disconnected;
            }

        }
        /// <summary>
        /// Lazily created delegate for the data-field read.
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeGetDeviceData
        {
            get
            {
                if (_invokeGetDeviceData == null)
                {
                    _invokeGetDeviceData = new Device.InvokeProcedureDelegate(GetDeviceData);
                }
                return _invokeGetDeviceData;
            }
        }

        /// <summary>
        /// Names the field that GetDeviceData requests and then stores on subunit 0.
        /// </summary>
        public class GetDeviceDataArgs
        {
            public Fields.enumFieldNo fieldNo
            {
                get;
                set;
            }

            public GetDeviceDataArgs(Fields.enumFieldNo fieldNo)
            {
                this.fieldNo = fieldNo;
            }
        }

        /// <summary>
        /// Cached delegate for the tilt read, created by InvokeGetTilt.
        /// </summary>
        private Device.InvokeProcedureDelegate _invokeGetTilt = null;
        /// <summary>
        /// Reads the current tilt through endpoint 0x34; the request has no payload and the
        /// argument list is not read. A reply of exactly three bytes, a zero return code plus two
        /// tilt bytes, stores the value on subunit 0 and returns no_error. A zero code with any
        /// other length ends in invalid_response.
        /// </summary>
        InvokeProcedure.enumRetVal GetTilt(System.Collections.Generic.List<Object> args)
        {
            if (!Disconnected)
            {
                // Create command message
                if (!Busy)
                {
                    SeqNo = (byte)((SeqNo + 1) & 0x07);
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdI;
                    // No parameter octets follow the endpoint; the request itself is empty.
                    AISGComm.aisgMsgOutAddEp(0x34, AISGVersion);
                    
                }
                else
                {
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdRR;
                }

                //AISG frame
                AISGComm.msg_out.address = Address;
                AISGComm.msg_out.seqNo = SeqNo;
                AISGComm.msg_out.ackNo = AckNo;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();

                // Waits 500 for the tilt reply.
                AISGComm.SendMsgWithTimeOut(500);

                if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
                {
                    switch (AISGComm.msg_in.frameType)
                    {
                        case AISGComm.FrameType.frmtHDLCCmdI:
                            //Decode response message
                            int retVal = AISGComm.decodeMsgIn(this);
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DECODEMSG_NO_ERROR))
                            {
                                //AISG frame
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                //Command not in progress
                                Busy = false;
                                //Restart poll timer
                                PollStopWatch.Restart();

                                // The return code is payload[0] because this reply has no
                                // proprietary prefix.
                                if (AISGComm.msg_in.payload.Length > 0)
                                {
                                    if (AISGComm.msg_in.payload[0] == 0x00)
                                    {
                                        // Only the exact length of 3 is accepted: the return code
                                        // and two tilt bytes.
                                        if (AISGComm.msg_in.payload.Length == 3)
                                        {

                                            // The tilt is little-endian and signed, with the low
                                            // byte first. For example, 0x2C, 0x01 gives 300, and
                                            // 0xF6, 0xFF gives -10.
                                            Subunits[0].TiltValue = (short)(AISGComm.msg_in.payload[1] + ((int)AISGComm.msg_in.payload[2] << 8));
                                            // The tilt is stored on subunit 0, so Subunits must
                                            // not be empty at this point.
                                            return InvokeProcedure.enumRetVal.no_error;
                                        }
                                    }
                                    else if (AISGComm.msg_in.payload[0] == 0x0b)
                                    {
                                        // 0x0b in the first byte means the device refused the tilt
                                        // read.
                                        return InvokeProcedure.enumRetVal.fail_retcode;
                                    }
                                }
                            }
                            // An alarm indication advances AckNo and sets Busy so the next call
                            // polls.
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DEVICE_ALARM_INDICATION))
                            {
                                CSLog.Output.LogTest.Warning("device alarm indication");
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCRespRR:
                            /* during command execution device is busy
                             * but it can respond to link layer */
                            if ((AISGComm.msg_in.frameType == AISGComm.FrameType.frmtHDLCRespRR) && (((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo))
                            {
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCCmdDISC:
                            //Device is disconnected
                            Disconnected = true;
                            return InvokeProcedure.enumRetVal.disconnected;
                    }

                }

                // Shared exit for replies that matched no success or error case.
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            else
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }

        }
        /// <summary>
        /// Lazily created delegate for the tilt read.
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeGetTilt
        {
            get
            {
                if (_invokeGetTilt == null)
                {
                    _invokeGetTilt = new Device.InvokeProcedureDelegate(GetTilt);
                }
                return _invokeGetTilt;
            }
        }

        /// <summary>
        /// Builds an unsigned little-endian integer from the bytes, shifting byte i left by 8 times
        /// i. For example, {0xE8, 0x03} gives 232 + 768 = 1000, and unlike the tilt read {0xF6,
        /// 0xFF} gives 65526, not -10. An exception such as a null array is caught and logged, and
        /// the sum built so far is returned, so null gives 0.
        /// </summary>
        private long ConvertBytesToInt(byte[] byteArr)
        {
            long result = 0;
            try
            {
                for (int i = 0; i < byteArr.Length; i++)
                {
                    // Multiplication binds tighter than the shift, so each byte moves left by 8 ×
                    // i bits. The byte is widened to int before the shift.
                    result += (byteArr[i] << 8 * i);
                }
            }
            catch (Exception exp)
            {
                CSLog.Output.WriteLine(exp.Message);
            }

            return result;

        }
        /// <summary>
        /// Cached delegate for reading the sensor range, created by InvokeFindPhysicalRange.
        /// </summary>
        private Device.InvokeProcedureDelegate _invokeFindPhysicalRange = null;
        /// <summary>
        /// Reads a motor's sensor range through proprietary command 0xd5, followed by the motor
        /// number. On success, bytes 5–6 give the fully retracted position and bytes 7–8 the fully
        /// extended position, both little-endian. They are stored on the subunit selected by the
        /// 1-based subunitNr. A missing reply is retried through Retry on the args object. args[0]
        /// must be a FindPhysicalRangeArgs.
        /// </summary>
        InvokeProcedure.enumRetVal FindPhysicalRange(System.Collections.Generic.List<Object> args)
        {
            FindPhysicalRangeArgs param = (FindPhysicalRangeArgs)args[0];
            byte[] ANcmd = Utils.stringToBytes("AN");
            byte[] CPcmd = Utils.stringToBytes("CP");
            
            if (!Disconnected)
            {
                // Create command message
                if (!Busy)
                {
                    SeqNo = (byte)((SeqNo + 1) & 0x07);
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdI;
                    AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);
                    //RCU Enhance Command (Proprietary)
                    for (int i=0; i< ANcmd.Length; i++)
                    {
                        AISGComm.aisgMsgOutAddOctet(ANcmd[i], 0);
                    }
                    AISGComm.aisgMsgOutAddOctet(0xd5, 0);   // Get sensor positions command
                    // The motor number is sent as one octet; only its low 8 bits survive the cast.
                    AISGComm.aisgMsgOutAddOctet((byte)param.MotoNum, 0);
                }
                else
                {
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdRR;
                }

                //AISG frame
                AISGComm.msg_out.address = Address;
                AISGComm.msg_out.seqNo = SeqNo;
                AISGComm.msg_out.ackNo = AckNo;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();

                // Waits 500 for the range reply.
                AISGComm.SendMsgWithTimeOut(500);

                if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
                {
                    switch (AISGComm.msg_in.frameType)
                    {
                        case AISGComm.FrameType.frmtHDLCCmdI:
                            //Decode response message
                            int retVal = AISGComm.decodeMsgIn(this);
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DECODEMSG_NO_ERROR))
                            {
                                //AISG frame
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                //Command not in progress
                                Busy = false;
                                //Restart poll timer
                                PollStopWatch.Restart();

                                // Only the return code at index 4 is checked by the length test.
                                // The position bytes up to index 8 are read without a further
                                // length check.
                                if ((AISGComm.msg_in.payload.Length > 4) && (AISGComm.msg_in.ep == 0x90))
                                {
                                    if (((AISGComm.msg_in.payload[0] == ANcmd[0] && AISGComm.msg_in.payload[1] == ANcmd[1])
                                    || (AISGComm.msg_in.payload[0] == CPcmd[0] && AISGComm.msg_in.payload[1] == CPcmd[1]))
                                        && (AISGComm.msg_in.payload[2] == 0xd5))
                                    {
                                        // In this reply the return code is at index 4, not 3, and
                                        // index 3 is not examined.
                                        if (AISGComm.msg_in.payload[4] == 0)
                                        {
                                            byte[] value = new byte[2] { AISGComm.msg_in.payload[5], AISGComm.msg_in.payload[6] };
                                            
                                            // subunitNr is 1-based, so 1 selects Subunits[0]. Each
                                            // pair of position bytes goes through
                                            // ConvertBytesToInt; two bytes give at most 65535,
                                            // which always fits in an int.
                                            Subunits[param.subunitNr-1].MaxRetractedSensorPosition = Convert.ToInt32(ConvertBytesToInt(value));

                                            value = new byte[2] { AISGComm.msg_in.payload[7], AISGComm.msg_in.payload[8] };
                                            // Bytes 7–8 become the extended limit. For example,
                                            // 0x10, 0x27 gives 10000.
                                            Subunits[param.subunitNr-1].MaxExtendedSensorPosition = Convert.ToInt32(ConvertBytesToInt(value));
                                            return InvokeProcedure.enumRetVal.no_error;
                                        }
                                        else if (AISGComm.msg_in.payload[4] == 0x0b)
                                        {
                                            // 0x0b at index 4 means the device refused the range
                                            // request.
                                            return InvokeProcedure.enumRetVal.fail_retcode;
                                        }
                                    }
                                }
                                else
                                {
                                    return InvokeProcedure.enumRetVal.invalid_response;
                                }
                            }
                            // An alarm indication advances AckNo and sets Busy so the next call
                            // polls.
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DEVICE_ALARM_INDICATION))
                            {
                                CSLog.Output.LogTest.Warning("device alarm indication");
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCRespRR:
                            /* during command execution device is busy
                             * but it can respond to link layer */
                            if ((AISGComm.msg_in.frameType == AISGComm.FrameType.frmtHDLCRespRR) && (((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo))
                            {
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCCmdDISC:
                            //Device is disconnected
                            Disconnected = true;
                            return InvokeProcedure.enumRetVal.disconnected;
                    }

                }

                // When no reply came at all, this method reports busy up to three times, counting
                // in param.Retry. Because Retry lives on the args object, the count carries over
                // only while the same object is passed again. For example, starting at 0, the
                // first three timeouts return busy and the fourth returns invalid_response.
                if (AISGComm.aisg_no_reply)
                {
                    if (param.Retry < 3)
                    {
                        param.Retry++;
                        // Setting Busy makes the next call send an RR poll instead of the 0xd5
                        // command again.
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }

                // Reached on garbled replies, unmatched content, or once the retry count has
                // reached 3.
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            else
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }

        }
        /// <summary>
        /// Lazily created delegate for the sensor range read.
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeFindPhysicalRange
        {
            get
            {
                if (_invokeFindPhysicalRange == null)
                {
                    _invokeFindPhysicalRange = new Device.InvokeProcedureDelegate(FindPhysicalRange);
                }
                return _invokeFindPhysicalRange;
            }
        }

        /// <summary>
        /// Carries the 1-based subunit number, the motor number, and the retry counter used by
        /// FindPhysicalRange.
        /// </summary>
        public class FindPhysicalRangeArgs
        {
            public int subunitNr
            {
                get;
                set;
            }

            public int MotoNum
            {
                get;
                set;
            }

            public int Retry
            {
                get;
                set;
            }

            /// <summary>
            /// Retry is copied from the caller's variable when the object is built. Later
            /// increments change only this property.
            /// </summary>
            public FindPhysicalRangeArgs(int subunitNr, int MotoNum, ref int Retry)
            {
                this.subunitNr = subunitNr;
                this.MotoNum = MotoNum;
                this.Retry = Retry;
            }
        }

        /// <summary>
        /// Cached delegate for unlocking factory mode, created by InvokeUnlockFactoryMode.
        /// </summary>
        private Device.InvokeProcedureDelegate _invokeUnlockFactoryMode = null;
        /// <summary>
        /// Sends proprietary command 0x40 to unlock factory mode; it takes no parameters and the
        /// argument list is not read. Return code 0 at index 3 gives no_error and 0x0b gives
        /// fail_retcode. connectToBus calls it for some product numbers and ignores the result.
        /// </summary>
        InvokeProcedure.enumRetVal UnlockFactoryMode(System.Collections.Generic.List<Object> args)
        {
            byte[] ANcmd = Utils.stringToBytes("AN");
            byte[] CPcmd = Utils.stringToBytes("CP");

            if (!Disconnected)
            {
                // Create command message
                if (!Busy)
                {
                    SeqNo = (byte)((SeqNo + 1) & 0x07);
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdI;
                    AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);
                    //RCU Enhance Command (Proprietary)
                    for (int i = 0; i < ANcmd.Length; i++)
                    {
                        AISGComm.aisgMsgOutAddOctet(ANcmd[i], 0);
                    }
                    //Unlock factory mode
                    AISGComm.aisgMsgOutAddOctet(0x40, 0);
                }
                else
                {
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdRR;
                }

                //AISG frame
                AISGComm.msg_out.address = Address;
                AISGComm.msg_out.seqNo = SeqNo;
                AISGComm.msg_out.ackNo = AckNo;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();

                // Waits 500 for the unlock reply.
                AISGComm.SendMsgWithTimeOut(500);

                if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
                {
                    switch (AISGComm.msg_in.frameType)
                    {
                        case AISGComm.FrameType.frmtHDLCCmdI:
                            //Decode response message
                            int retVal = AISGComm.decodeMsgIn(this);
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DECODEMSG_NO_ERROR))
                            {
                                //AISG frame
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                //Command not in progress
                                Busy = false;
                                //Restart poll timer
                                PollStopWatch.Restart();

                                // Unlike the other proprietary commands, neither payload length
                                // nor endpoint is tested before bytes 0 to 3 are read. A prefix or
                                // echo mismatch gives invalid_response straight away.
                                if (((AISGComm.msg_in.payload[0] == ANcmd[0] && AISGComm.msg_in.payload[1] == ANcmd[1])
                                    || (AISGComm.msg_in.payload[0] == CPcmd[0] && AISGComm.msg_in.payload[1] == CPcmd[1]))
                                    && (AISGComm.msg_in.payload[2] == 0x40))
                                {
                                    // The return code sits at index 3, after the prefix and the
                                    // echoed 0x40.
                                    if (AISGComm.msg_in.payload[3] == 0)
                                    {
                                        return InvokeProcedure.enumRetVal.no_error;
                                    }
                                    else if (AISGComm.msg_in.payload[3] == 0x0b)
                                    {
                                        return InvokeProcedure.enumRetVal.fail_retcode;
                                    }
                                }
                                else
                                {
                                    return InvokeProcedure.enumRetVal.invalid_response;
                                }
                            }
                            // An alarm indication advances AckNo and sets Busy so the next call
                            // polls.
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DEVICE_ALARM_INDICATION))
                            {
                                CSLog.Output.LogTest.Warning("device alarm indication");
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCRespRR:
                            /* during command execution device is busy
                             * but it can respond to link layer */
                            if ((AISGComm.msg_in.frameType == AISGComm.FrameType.frmtHDLCRespRR) && (((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo))
                            {
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCCmdDISC:
                            //Device is disconnected
                            Disconnected = true;
                            return InvokeProcedure.enumRetVal.disconnected;
                    }

                }

                // Also reached when the return code was neither 0 nor 0x0b.
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            else
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }

        }
        /// <summary>
        /// Lazily created delegate for the factory-mode unlock.
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeUnlockFactoryMode
        {
            get
            {
                if (_invokeUnlockFactoryMode == null)
                {
                    _invokeUnlockFactoryMode = new Device.InvokeProcedureDelegate(UnlockFactoryMode);
                }
                return _invokeUnlockFactoryMode;
            }
        }

        /// <summary>
        /// Cached delegate for reading a motor's current sensor position, created by
        /// InvokeGetPhysicalPosition.
        /// </summary>
        private Device.InvokeProcedureDelegate _invokeGetPhysicalPosition = null;
        /// <summary>
        /// Reads a motor's current sensor position through proprietary command 0xd3, followed by
        /// the motor number. The little-endian value in bytes 5–6 is stored as
        /// CurrentSensorPosition on the subunit given by the 1-based subunitNr. args[0] must be a
        /// GetPhysicalPositionArgs.
        /// </summary>
        InvokeProcedure.enumRetVal GetPhysicalPosition(System.Collections.Generic.List<Object> args)
        {
            GetPhysicalPositionArgs param = (GetPhysicalPositionArgs)args[0];
            byte[] ANcmd = Utils.stringToBytes("AN");
            byte[] CPcmd = Utils.stringToBytes("CP");
            
            if (!Disconnected)
            {
                // Create command message
                if (!Busy)
                {
                    SeqNo = (byte)((SeqNo + 1) & 0x07);
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdI;
                    AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);

                    //RCU Enhance Command (Proprietary)
                    for (int i = 0; i < ANcmd.Length; i++)
                    {
                        AISGComm.aisgMsgOutAddOctet(ANcmd[i], 0);
                    }
                    AISGComm.aisgMsgOutAddOctet(0xd3, 0);   // Get sensor moto position command
                    // The motor number is truncated to one octet.
                    AISGComm.aisgMsgOutAddOctet((byte)param.MotoNum, 0);
                }
                else
                {
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdRR;
                }

                //AISG frame
                AISGComm.msg_out.address = Address;
                AISGComm.msg_out.seqNo = SeqNo;
                AISGComm.msg_out.ackNo = AckNo;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();

                // Waits 500 for the position reply.
                AISGComm.SendMsgWithTimeOut(500);

                if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
                {
                    switch (AISGComm.msg_in.frameType)
                    {
                        case AISGComm.FrameType.frmtHDLCCmdI:
                            //Decode response message
                            int retVal = AISGComm.decodeMsgIn(this);
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DECODEMSG_NO_ERROR))
                            {
                                //AISG frame
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                //Command not in progress
                                Busy = false;
                                //Restart poll timer
                                PollStopWatch.Restart();

                                // Needs more than 4 bytes for the return code at index 4 and a
                                // 0x90 endpoint. Bytes 5 and 6 are read without a further length
                                // check.
                                if ((AISGComm.msg_in.payload.Length > 4) && (AISGComm.msg_in.ep == 0x90))
                                {
                                    if (((AISGComm.msg_in.payload[0] == ANcmd[0] && AISGComm.msg_in.payload[1] == ANcmd[1])
                                    || (AISGComm.msg_in.payload[0] == CPcmd[0] && AISGComm.msg_in.payload[1] == CPcmd[1]))
                                        && (AISGComm.msg_in.payload[2] == 0xd3))
                                    {
                                        // As with the range read, the return code is at index 4.
                                        if (AISGComm.msg_in.payload[4] == 0)
                                        {
                                            byte[] value = new byte[2] { AISGComm.msg_in.payload[5], AISGComm.msg_in.payload[6] };
                                            
                                            // The 1-based subunitNr is turned into a list index.
                                            // For example, bytes 0x2C, 0x01 become position 300.
                                            Subunits[param.subunitNr - 1].CurrentSensorPosition = Convert.ToInt32(ConvertBytesToInt(value));

                                            return InvokeProcedure.enumRetVal.no_error;
                                        }
                                        else if (AISGComm.msg_in.payload[4] == 0x0b)
                                        {
                                            // 0x0b at index 4 means the device refused the
                                            // position read.
                                            return InvokeProcedure.enumRetVal.fail_retcode;
                                        }
                                    }
                                }
                                else
                                {
                                    return InvokeProcedure.enumRetVal.invalid_response;
                                }
                            }
                            // An alarm indication advances AckNo and sets Busy so the next call
                            // polls.
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DEVICE_ALARM_INDICATION))
                            {
                                CSLog.Output.LogTest.Warning("device alarm indication");
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCRespRR:
                            /* during command execution device is busy
                             * but it can respond to link layer */
                            if ((AISGComm.msg_in.frameType == AISGComm.FrameType.frmtHDLCRespRR) && (((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo))
                            {
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCCmdDISC:
                            //Device is disconnected
                            Disconnected = true;
                            return InvokeProcedure.enumRetVal.disconnected;
                    }

                }

                // Shared exit for missing, garbled or unmatched replies.
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            else
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }

        }
        /// <summary>
        /// Lazily created delegate for the current position read.
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeGetPhysicalPosition
        {
            get
            {
                if (_invokeGetPhysicalPosition == null)
                {
                    _invokeGetPhysicalPosition = new Device.InvokeProcedureDelegate(GetPhysicalPosition);
                }
                return _invokeGetPhysicalPosition;
            }
        }

        /// <summary>
        /// Carries the 1-based subunit number and the motor number for GetPhysicalPosition.
        /// </summary>
        public class GetPhysicalPositionArgs
        {
            public int subunitNr
            {
                get;
                set;
            }

            public int MotoNum
            {
                get;
                set;
            }

            public GetPhysicalPositionArgs(int subunitNr, int MotoNum)
            {
                this.subunitNr = subunitNr;
                this.MotoNum = MotoNum;
            }
        }

        /// <summary>
        /// Cached delegate for moving a motor to a sensor position, created by
        /// InvokeSetPhysicalPosition.
        /// </summary>
        private Device.InvokeProcedureDelegate _invokeSetPhysicalPosition = null;
        /// <summary>
        /// Commands a motor to a new sensor position through proprietary command 0xd4. The command
        /// carries the motor number and a 16-bit little-endian position. Only the device's return
        /// code at index 4 is examined; no position is read back or stored. args[0] must be a
        /// SetPhysicalPositionArgs.
        /// </summary>
        InvokeProcedure.enumRetVal SetPhysicalPosition(System.Collections.Generic.List<Object> args)
        {
            SetPhysicalPositionArgs param = (SetPhysicalPositionArgs)args[0];
            byte[] ANcmd = Utils.stringToBytes("AN");
            byte[] CPcmd = Utils.stringToBytes("CP");

            if (!Disconnected)
            {
                // Create command message
                if (!Busy)
                {
                    SeqNo = (byte)((SeqNo + 1) & 0x07);
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdI;
                    AISGComm.aisgMsgOutAddEp(0x90, enumAISGVersion.enumAISG20);

                    //RCU Enhance Command (Proprietary)
                    for (int i = 0; i < ANcmd.Length; i++)
                    {
                        AISGComm.aisgMsgOutAddOctet(ANcmd[i], 0);
                    }
                    AISGComm.aisgMsgOutAddOctet(0xd4, 0);   // Set sensor moto position command
                    AISGComm.aisgMsgOutAddOctet((byte)param.MotoNum, 0);
                    // The position is sent low byte first, the same order ConvertBytesToInt reads
                    // back. For example, 1000 is sent as 0xE8, 0x03.
                    AISGComm.aisgMsgOutAddOctet((byte)(param.NewPosition & 0xff), 0);
                    // Only 16 bits are sent. For example, 70000 (0x11170) goes out as 0x70, 0x11,
                    // so values outside 0 to 65535 do not survive.
                    AISGComm.aisgMsgOutAddOctet((byte)((param.NewPosition >> 8) & 0xff), 0);
                }
                else
                {
                    AISGComm.msg_out.frameType = AISGComm.FrameType.frmtHDLCCmdRR;
                }

                //AISG frame
                AISGComm.msg_out.address = Address;
                AISGComm.msg_out.seqNo = SeqNo;
                AISGComm.msg_out.ackNo = AckNo;
                AISGComm.msg_out.pf = 1;
                AISGComm.msg_out.parameters = new AISGComm.Identifier();

                // Waits 500 for the device to acknowledge the move.
                AISGComm.SendMsgWithTimeOut(500);

                if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
                {
                    switch (AISGComm.msg_in.frameType)
                    {
                        case AISGComm.FrameType.frmtHDLCCmdI:
                            //Decode response message
                            int retVal = AISGComm.decodeMsgIn(this);
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DECODEMSG_NO_ERROR))
                            {
                                //AISG frame
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                //Command not in progress
                                Busy = false;
                                //Restart poll timer
                                PollStopWatch.Restart();

                                // Needs more than 4 bytes for the return code at index 4 and a
                                // 0x90 endpoint.
                                if ((AISGComm.msg_in.payload.Length > 4) && (AISGComm.msg_in.ep == 0x90))
                                {
                                    if (((AISGComm.msg_in.payload[0] == ANcmd[0] && AISGComm.msg_in.payload[1] == ANcmd[1])
                                    || (AISGComm.msg_in.payload[0] == CPcmd[0] && AISGComm.msg_in.payload[1] == CPcmd[1]))
                                        && (AISGComm.msg_in.payload[2] == 0xd4))
                                    {
                                        // Code 0 only confirms that the command was accepted; the
                                        // new position is not read back here.
                                        if (AISGComm.msg_in.payload[4] == 0)
                                        {
                                            return InvokeProcedure.enumRetVal.no_error;
                                        }
                                        else if (AISGComm.msg_in.payload[4] == 0x0b)
                                        {
                                            // 0x0b at index 4 means the device refused the move.
                                            return InvokeProcedure.enumRetVal.fail_retcode;
                                        }
                                    }
                                }
                                else
                                {
                                    return InvokeProcedure.enumRetVal.invalid_response;
                                }
                            }
                            // An alarm indication advances AckNo and sets Busy so the next call
                            // polls.
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DEVICE_ALARM_INDICATION))
                            {
                                CSLog.Output.LogTest.Warning("device alarm indication");
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCRespRR:
                            /* during command execution device is busy
                             * but it can respond to link layer */
                            if ((AISGComm.msg_in.frameType == AISGComm.FrameType.frmtHDLCRespRR) && (((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo))
                            {
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        case AISGComm.FrameType.frmtHDLCCmdDISC:
                            //Device is disconnected
                            Disconnected = true;
                            return InvokeProcedure.enumRetVal.disconnected;
                    }

                }

                // Shared exit for missing, garbled or unmatched replies.
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            else
            {
                return InvokeProcedure.enumRetVal.fail_retcode;
            }

        }
        /// <summary>
        /// Lazily created delegate for the position move.
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeSetPhysicalPosition
        {
            get
            {
                if (_invokeSetPhysicalPosition == null)
                {
                    _invokeSetPhysicalPosition = new Device.InvokeProcedureDelegate(SetPhysicalPosition);
                }
                return _invokeSetPhysicalPosition;
            }
        }

        /// <summary>
        /// Carries the subunit number, the motor number and the target position for
        /// SetPhysicalPosition.
        /// </summary>
        public class SetPhysicalPositionArgs
        {
            public int subunitNr
            {
                get;
                set;
            }

            public int MotoNum
            {
                get;
                set;
            }

            public int NewPosition
            {
                get;
                set;
            }

            public SetPhysicalPositionArgs(int subunitNr, int MotoNum, int NewPosition)
            {
                this.subunitNr = subunitNr;
                this.NewPosition = NewPosition;
                this.MotoNum = MotoNum;
            }
        }

        /// <summary>
        /// Brings the device onto the bus in a fixed order: address assignment, 3GPP release
        /// negotiation starting from Release 6, SNRM, and a device-info read. Next comes setup of a
        /// single subunit, then either device enable under AISG 1.1 or alarm subscription
        /// otherwise. A failing step sets NotResponding and returns 1 at once; returning 0 means
        /// every required step passed.
        /// </summary>
        public override int connectToBus()
        {
            // A nonzero result from assignAddress counts as no response. The steps after it are
            // skipped, because the device has no working address yet.
            NotResponding = assignAddress() == 0 ? false : true;
            if (NotResponding)
                return 1;

            Negotiate3GPPRelease(enum3GPPRelease.Release_6);
            // SNRM puts the HDLC link into normal response mode, so it comes after the address
            // exists and before any I-frame command is sent.
            SNRM();

            // The device-info read must return an enum value that converts to 0. Anything else,
            // including busy or timeout results, aborts the connection.
            NotResponding = ((int)invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) == 0) ? false : true;
            if (NotResponding)
                return 1;


            // Any earlier subunit list is discarded and replaced by exactly one subunit named "1".
            // GetDeviceData and GetTilt rely on that element existing at index 0.
            Subunits = new List<RETSubunit>();
            Subunits.Clear();
            Subunits.Add(new RETSubunit("1"));

            // AISG 1.1 devices need an explicit enable step; later versions instead subscribe to
            // alarms.
            if (AISGVersion == enumAISGVersion.enumAISG11)
            {
                NotResponding = ((int)invokeProcedure(InvokeEnableDevice, TIMEOUT_MSEC, null) == 0) ? false : true;
                if (NotResponding)
                    return 1;
            }
            else
            {
                NotResponding = ((int)invokeProcedure(InvokeAlarmSubscribe, TIMEOUT_MSEC, null) == 0) ? false : true;
                if (NotResponding)
                    return 1;

                // The product number is upper-cased before the match, so any case of "COMMRET"
                // counts.
                if (ProdNr.ToUpper().Contains("COMMRET"))//read only available AISG RET device
                {
                    // The unlock result is ignored, so a refused or failed unlock does not fail
                    // the connection.
                    invokeProcedure(InvokeUnlockFactoryMode, TIMEOUT_MSEC, null);
                }
            }

            // 0 is returned only after every required step reported success.
            return 0;
        }
    }
}
