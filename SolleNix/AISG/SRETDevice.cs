/*
 * Talks to one AISG device with a single subunit over an HDLC link. connectToBus assigns an
 * address, negotiates the release, reads device info, rebuilds the subunit list and then enables
 * the device or subscribes to its alarms. Each procedure is a private method exposed as a lazily
 * cached delegate for invokeProcedure. The procedures read alarms, clear alarms, read tilt and
 * read one data field. Each one builds a frame in the shared AISGComm.msg_out, sends it and
 * decodes AISGComm.msg_in, sharing the modulo-8 SeqNo and AckNo counters and the Busy and
 * Disconnected flags. Results land in Subunits[0], so connectToBus must run before any procedure.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace SolleNix.AISG
{
    [Serializable]
    public class SRETDevice : Device
    {
        /// <summary>
        /// Backing list for Subunits. The procedures read and write only index 0, which
        /// connectToBus adds; the constructor leaves the list empty.
        /// </summary>
        private IList<SRETSubunit> _subunits;
        public IList<SRETSubunit> Subunits
        {
            get { return _subunits; }
            set { _subunits = value; }
        }

        /// <summary>
        /// The base constructor receives the ID and address, and this body assigns them again to
        /// UniqueID and Address. It also tags the device type and starts with an empty subunit
        /// list.
        /// </summary>
        public SRETDevice(string deviceID, byte address) : base(deviceID, address)
        {
            UniqueID = deviceID;
            Address = address;
            DeviceType = enumDeviceType.enumSRETDevice;
            Subunits = new List<SRETSubunit>();
            Subunits.Clear();
        }

        #region InvokeProcedureDelegate

        /// <summary>
        /// Sends command code 4 and, on success, replaces Subunits[0].alarms with the reported
        /// codes. When Busy is set, a receive-ready poll (frame type 1) is sent instead of a new
        /// command, and SeqNo is left unchanged. Return values: disconnected without sending when
        /// Disconnected is set, no_error, fail_retcode, busy, or invalid_response for every other
        /// outcome.
        /// </summary>
        private InvokeProcedure.enumRetVal sretGetActiveAlarms(List<Object> args)
        {
            if (Disconnected == true)
                return InvokeProcedure.enumRetVal.disconnected;
            if (Busy == false)
            {
                // SeqNo counts new commands modulo 8; for example 7 becomes (7 + 1) & 7 = 0. A
                // busy poll keeps the old number, so the device can match the poll to the pending
                // command.
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0;
                // Appends command code 4 with the negotiated AISG version to the outgoing message.
                AISGComm.aisgMsgOutAddEp(4, AISGVersion);
            }
            else AISGComm.msg_out.frameType = 1;

            // The address, both counters and the poll bit are set on both the command path and the
            // poll path, and the parameters are reset on every call.
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // The send waits up to 300 for a reply on this device's COM port and fills
            // AISGComm.msg_in and its status flags.
            AISGComm.SendMsgWithTimeOut(COMPort, 300);

            // A missing or garbled reply skips all decoding and ends in invalid_response.
            if ((AISGComm.aisg_no_reply == false) && (AISGComm.messageGarbled == false))
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    // Only a frame of type 0 carries a response payload, so only that type is
                    // decoded.
                    int decodeMsgInRetVal = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInRetVal, 32))
                    {
                        // AckNo counts received information frames modulo 8, so 7 becomes 0. It
                        // advances before the payload is checked, so the count moves even when the
                        // payload is later rejected.
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        // A good response restarts the poll timer.
                        PollStopWatch.Restart();
                        // Result byte 0 is the return code. Entries from byte 1 on are copied as
                        // alarm codes; a return code alone means no active alarm.
                        if (AISGComm.msg_in.payload.Length > 0)
                        {
                            if (AISGComm.msg_in.payload[0] == 0)
                            {
                                // Clearing first makes the list mirror the latest reply: codes
                                // that are no longer reported disappear. A payload of {0, 5, 7}
                                // leaves alarms {5, 7}.
                                Subunits[0].alarms.Clear();
                                for (int j = 1; j < AISGComm.msg_in.payload.Length; j++)
                                {
                                    Subunits[0].alarms.Add(AISGComm.msg_in.payload[j]);
                                }
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload.Length > 1 && AISGComm.msg_in.payload[1] == 11)
                                return InvokeProcedure.enumRetVal.fail_retcode;
                        }
                    }

                    // This check is reached when the check with 32 fails, and also when it passes
                    // but the payload is not a success reply. It acknowledges the frame and marks
                    // the device busy.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInRetVal, 16))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }

                else
                {
                    // An RR reply whose ack count equals SeqNo + 1 has accepted the frame just
                    // sent but has no result yet. Busy makes the next call poll instead of
                    // resending the command. Example: SeqNo 3 needs ackNo 4.
                    if ((AISGComm.msg_in.frameType == 1) && (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo))
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                    else if (AISGComm.msg_in.frameType == 15)
                    {
                        // Once Disconnected is set, every later procedure call returns
                        // disconnected at once and sends nothing.
                        Disconnected = true;
                        return InvokeProcedure.enumRetVal.disconnected;
                    }
                }
            }

            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Created on first access and then reused, so every caller receives the same delegate
        /// instance bound to this device.
        /// </summary>
        Device.InvokeProcedureDelegate _invokeSRETGetActiveAlarms = null;
        public Device.InvokeProcedureDelegate InvokeSRETGetActiveAlarms
        {
            get
            {
                if (_invokeSRETGetActiveAlarms == null)
                {
                    _invokeSRETGetActiveAlarms = new Device.InvokeProcedureDelegate(sretGetActiveAlarms);
                }
                return _invokeSRETGetActiveAlarms;
            }
        }

        /// <summary>
        /// Same exchange as reading alarms, but with command code 4 replaced by code 6 and a
        /// timeout of 200. Success only empties the local alarm list; the reply payload is not
        /// copied.
        /// </summary>
        private InvokeProcedure.enumRetVal sretClearActiveAlarms(List<Object> args)
        {
            if (Disconnected == true)
                return InvokeProcedure.enumRetVal.disconnected;
            if (Busy == false)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0;
                AISGComm.aisgMsgOutAddEp(6, AISGVersion);
            }
            else AISGComm.msg_out.frameType = 1;

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 200);

            if ((AISGComm.aisg_no_reply == false) && (AISGComm.messageGarbled == false))
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    int decodeMsgInRetVal = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInRetVal, 32))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length > 0)
                        {
                            if (AISGComm.msg_in.payload[0] == 0)
                            {
                                // Local alarms are dropped only after the device reports return
                                // code 0, so a failed clear keeps the last list that was read.
                                Subunits[0].alarms.Clear();
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload.Length > 1 && AISGComm.msg_in.payload[1] == 11)
                                return InvokeProcedure.enumRetVal.fail_retcode;
                        }
                    }

                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInRetVal, 16))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }

                else
                {
                    if ((AISGComm.msg_in.frameType == 1) && (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo))
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                    else if (AISGComm.msg_in.frameType == 15)
                    {
                        Disconnected = true;
                        return InvokeProcedure.enumRetVal.disconnected;
                    }
                }
            }

            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Lazily created and cached, in the same way as the alarm delegates.
        /// </summary>
        Device.InvokeProcedureDelegate _invokeSRETClearActiveAlarms = null;
        public Device.InvokeProcedureDelegate InvokeSRETClearActiveAlarms
        {
            get
            {
                if (_invokeSRETClearActiveAlarms == null)
                {
                    _invokeSRETClearActiveAlarms = new Device.InvokeProcedureDelegate(sretClearActiveAlarms);
                }
                return _invokeSRETClearActiveAlarms;
            }
        }

        /// <summary>
        /// Sends command code 52 with a timeout of 500 and stores the decoded tilt in
        /// Subunits[0].TiltValue. A success needs exactly three payload bytes: the return code plus
        /// two value bytes.
        /// </summary>
        private InvokeProcedure.enumRetVal GetTilt(List<Object> args)
        {
            if (Disconnected == true)
                return InvokeProcedure.enumRetVal.disconnected;
            if (Busy == false)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = 0;
                AISGComm.aisgMsgOutAddEp(52, AISGVersion);
            }
            else AISGComm.msg_out.frameType = 1;

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);

            if ((AISGComm.aisg_no_reply == false) && (AISGComm.messageGarbled == false))
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    int decodeMsgInRetVal = AISGComm.decodeMsgIn(this);

                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInRetVal, 32))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // The check is Length > 0. The failure branch reads payload[1] only when
                        // the payload holds that index.
                        if (AISGComm.msg_in.payload.Length > 0)
                        {
                            if (AISGComm.msg_in.payload[0] == 0)
                            {
                                // A success reply of any other length is not decoded. It falls
                                // through to the check with 16 and otherwise to invalid_response,
                                // and TiltValue keeps its previous value.
                                if (AISGComm.msg_in.payload.Length == 3)
                                {
                                    // Tilt arrives as two payload bytes, low byte first. Example:
                                    // payload {0, 0x2C, 0x01} gives 0x012C = 300. The value is
                                    // signed 16-bit, so bytes 0xF6 and 0xFF give -10.
                                    Subunits[0].TiltValue = (short)(AISGComm.msg_in.payload[1] | (AISGComm.msg_in.payload[2] << 8));
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                            }
                            else if (AISGComm.msg_in.payload.Length > 1 && AISGComm.msg_in.payload[1] == 11)
                                return InvokeProcedure.enumRetVal.fail_retcode;
                        }
                    }

                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeMsgInRetVal, 16))
                    {
                        // Logs a warning before the device is marked busy. The other procedures
                        // take this path without logging.
                        CSLog.Output.LogTest.Warning("device alarm indication");
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else
                {
                    if ((AISGComm.msg_in.frameType == 1) && (((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo))
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                    else if (AISGComm.msg_in.frameType == 15)
                    {
                        Disconnected = true;
                        return InvokeProcedure.enumRetVal.disconnected;
                    }
                }
            }

            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Cached tilt delegate, created on first use.
        /// </summary>
        Device.InvokeProcedureDelegate _invokeGetTilt = null;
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
        /// Cache for the InvokeGetDeviceData delegate.
        /// </summary>
        private Device.InvokeProcedureDelegate _invokeGetDeviceData = null;
        /// <summary>
        /// Reads one data field, chosen by a GetDeviceDataArgs in args[0], and stores its raw bytes
        /// in Subunits[0].fields. The cast means args must hold that type at index 0. The frame
        /// flow matches the other procedures, but this one uses named frame types in a switch.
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
                    // Command 0x0f carries a single octet, the requested field number, as its
                    // parameter.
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

                // This overload takes only the timeout value, 500, with no COM port argument.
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

                                if (AISGComm.msg_in.payload.Length > 0)
                                {
                                    // Here the return code 0x0b is read from payload byte 0, not
                                    // byte 1 as in the other procedures.
                                    if (AISGComm.msg_in.payload[0] == 0x00)
                                    {
                                        if (AISGComm.msg_in.payload.Length > 1)
                                        {
                                            // Reuses the stored entry for this field number or
                                            // appends a new one, so repeated reads update one
                                            // entry instead of adding duplicates.
                                            Fields new_field = Subunits[0].getField(param.fieldNo);
                                            if (new_field == null)
                                            {
                                                new_field = new Fields();
                                                new_field.FieldNo = param.fieldNo;
                                                Subunits[0].fields.Add(new_field);
                                            }
                                            // Copies everything after the return-code byte. The
                                            // field is updated even when the length checks below
                                            // then reject the reply and the call returns
                                            // invalid_response.
                                            new_field.CopyRawValue(AISGComm.msg_in.payload, 1, AISGComm.msg_in.payload.Length - 1);

                                            // Accepts a one-byte value when the field reports a
                                            // null ASCII value and the negotiated 3GPP release is
                                            // between 6 and 10. Such a reply would fail the
                                            // fixed-length check below.
                                            if (new_field.IsFieldValueNull() && new_field.IsASCIIField()
                                                && ((int)ThreeGPPRelease >= 6 && (int)ThreeGPPRelease <= 10) && (AISGComm.msg_in.payload.Length == 2))
                                                return InvokeProcedure.enumRetVal.no_error;

                                            // The payload must be one return-code byte plus the
                                            // field length from the enumAISG20 table. For example,
                                            // a field of length 2 needs a payload of 3 bytes.
                                            if (AISGComm.msg_in.payload.Length == (Fields.getFieldLength(param.fieldNo, enumAISGVersion.enumAISG20) + 1))
                                            {
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        }
                                    }
                                    else if (AISGComm.msg_in.payload[0] == 0x0b)
                                    {
                                        return InvokeProcedure.enumRetVal.fail_retcode;
                                    }
                                }
                            }
                            if (AISGComm.CheckErrorInDecodeMsgInResult(retVal, (int)AISGComm.decodeMsgInError.ERR_DEVICE_ALARM_INDICATION))
                            {
                                AckNo = (byte)((AckNo + 1) & 0x07);
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        // The RR case has the same busy rule as the other procedures. An RR with a
                        // different ack count breaks out of the switch to invalid_response.
                        case AISGComm.FrameType.frmtHDLCRespRR:
                            /* during command execution device is busy
                             * but it can respond to link layer */
                            if ((AISGComm.msg_in.frameType == AISGComm.FrameType.frmtHDLCRespRR) && (((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo))
                            {
                                Busy = true;
                                return InvokeProcedure.enumRetVal.busy;
                            }
                            break;
                        // A DISC frame marks the device disconnected, so later calls stop sending.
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
                return InvokeProcedure.enumRetVal.disconnected;
            }

        }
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
        /// Wraps the field number so it can travel through the List&lt;Object&gt; argument of the
        /// delegate.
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
        #endregion InvokeProcedureDelegate

        /// <summary>
        /// Returns 0 on success and 1 when a required step fails, and sets NotResponding to match.
        /// The order assign address, negotiate release, SNRM, read info is tried up to twice. After
        /// that comes a fresh subunit list, then enable or alarm subscription chosen by AISG
        /// version, and extra reads for products that Global.IsCOMMRET accepts.
        /// </summary>
        public override int connectToBus(enum3GPPRelease threeGPP = enum3GPPRelease.Release_19)
        {
            NotResponding = assignAddress() != 0;
            if (NotResponding)
                return 1;
            Negotiate3GPPRelease(threeGPP);
            SNRM();
            NotResponding = invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != 0;
            // If the info read fails, the whole sequence is repeated once from address assignment.
            // A second failure returns 1.
            if (NotResponding)
            {
                NotResponding = assignAddress() != 0;
                if (NotResponding)
                    return 1;
                Negotiate3GPPRelease(threeGPP);
                SNRM();
                NotResponding = invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != 0;
            }
            if (NotResponding)
                return 1;

            // Replaces any earlier subunits with a single subunit "1", so stored alarms, fields
            // and tilt from a previous connection are dropped.
            Subunits = new List<SRETSubunit>();
            Subunits.Clear();
            Subunits.Add(new SRETSubunit("1"));

            // AISG 1.1 devices are enabled with InvokeEnableDevice. Other versions subscribe to
            // alarms instead. Either failure returns 1.
            if (AISGVersion == enumAISGVersion.enumAISG11)
            {
                NotResponding = invokeProcedure(InvokeEnableDevice, TIMEOUT_MSEC, null) != 0;
                if (NotResponding)
                    return 1;
            }
            else
            {
                NotResponding = invokeProcedure(InvokeAlarmSubscribe, TIMEOUT_MSEC, null) != 0;
                if (NotResponding)
                    return 1;

                if (Global.IsCOMMRET(ProdNr))
                {
                    // The results of these four calls are ignored, so a failure here does not fail
                    // the connect. They run unlocked and are bracketed by the unlock and lock
                    // calls.
                    invokeProcedure(InvokeUnlockFactoryMode, TIMEOUT_MSEC, null);
                    invokeProcedure(InvokeGetProtocolMode, TIMEOUT_MSEC, null);
                    invokeProcedure(InvokeGetAntennaConfigData, TIMEOUT_MSEC, null);
                    invokeProcedure(InvokeGetAntennaDriveConfig, TIMEOUT_MSEC, null);
                    // Factory mode is locked again only when Unlocked is false after the reads.
                    if (!Unlocked)
                        invokeProcedure(InvokeLockFactoryMode, TIMEOUT_MSEC, null);
                }
            }

            return 0;
        }

        /// <summary>
        /// Repeats the connect handshake, always with Release_19, and keeps the existing Subunits
        /// list, so data already read survives the reconnect. The return values mean the same as in
        /// connectToBus.
        /// </summary>
        public override int reconnectToBusWithUnlock()
        {
            NotResponding = assignAddress() != 0;
            if (NotResponding)
                return 1;
            Negotiate3GPPRelease(enum3GPPRelease.Release_19);
            SNRM();
            NotResponding = invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != 0;
            if (NotResponding)
            {
                NotResponding = assignAddress() != 0;
                if (NotResponding)
                    return 1;
                Negotiate3GPPRelease(enum3GPPRelease.Release_19);
                SNRM();
                NotResponding = invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != 0;
            }
            if (NotResponding)
                return 1;

            if (AISGVersion == enumAISGVersion.enumAISG11)
            {
                NotResponding = invokeProcedure(InvokeEnableDevice, TIMEOUT_MSEC, null) != 0;
                if (NotResponding)
                    return 1;
            }
            else
            {
                NotResponding = invokeProcedure(InvokeAlarmSubscribe, TIMEOUT_MSEC, null) != 0;
                if (NotResponding)
                    return 1;

                // For products that Global.IsCOMMRET accepts, factory mode is unlocked and left
                // unlocked. The configuration reads and the relock done in connectToBus are not
                // performed.
                if (Global.IsCOMMRET(ProdNr))
                {
                    invokeProcedure(InvokeUnlockFactoryMode, TIMEOUT_MSEC, null);
                }
            }

            return 0;
        }
        /// <summary>
        /// Subunit with tilt and sensor-position values added to the base subunit data.
        /// </summary>
        [Serializable]
        public class SRETSubunit : Subunit
        {
            public SRETSubunit(string subunitNr) : base(subunitNr)
            {
            }
            /// <summary>
            /// Copies the base data through base(src). The four values here are copied only when
            /// src is itself an SRETSubunit, and otherwise stay at their default of 0.
            /// </summary>
            public SRETSubunit(Subunit src) : base (src)
            {
                SRETSubunit s = src as SRETSubunit;
                if (s != null)
                {
                    TiltValue = s.TiltValue;
                    MaxRetractedSensorPosition = s.MaxRetractedSensorPosition;
                    MaxExtendedSensorPosition = s.MaxExtendedSensorPosition;
                    CurrentSensorPosition = s.CurrentSensorPosition;
                }
            }

            /// <summary>
            /// Written by GetTilt from a sign-extended 16-bit value, so it holds only -32768 to
            /// 32767 from that source.
            /// </summary>
            public int TiltValue { get; set; }
            public long MaxRetractedSensorPosition { get; set; }
            public long MaxExtendedSensorPosition { get; set; }
            public long CurrentSensorPosition { get; set; }
        }
    }
}
