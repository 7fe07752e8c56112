/*
 * Runs the bus-level AISG exchanges for one Device. These cover link setup (address assignment,
 * 3GPP release negotiation, SNRM), teardown, and the procedures GetInfo, AlarmSubscribe,
 * UnlockFactoryMode and DeviceEnable. Every method fills the shared AISGComm.msg_out, sends it
 * with SendMsgWithTimeOut, and then reads AISGComm.msg_in and the aisg_no_reply and messageGarbled
 * flags, so exchanges with different devices must not overlap. The procedures are exposed as
 * cached delegates matching invokeProcedure's parameter. Each call sends either a new request or,
 * while Busy, an rr_frame poll. After disconnectFromBus, SNRM must run before any procedure will
 * touch the bus again.
 */
using System;
using System.Collections.Generic;

namespace Swap_Configuration.AISG
{
    public partial class Device
    {
        /*********************************** PollStopWatch Timer ***********************************************/
        public PollStopwatchTimer PollStopWatch = new PollStopwatchTimer();

        /*********************************** Connect Methods ***************************************************/
        public int disconnectFromBus()
        {
            // The first frame is an XID on the broadcast address 0xff, carrying a fixed unique ID
            // and this device's address. Its reply is not checked.
            AISGComm.msg_out.address = 0xff;
            AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.xid_frame;
            AISGComm.msg_out.seqNo = 0;
            AISGComm.msg_out.ackNo = 0;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
            AISGComm.msg_out.parameters.user.unique_id = Utils.stringToBytes("ZZ0");
            AISGComm.msg_out.parameters.user.hdlc_address = _address;
            AISGComm.SendMsgWithTimeOut(150); // Set Address command
            Utils.sleep(200);

            // The second frame goes to the device's own address with reset_device set. The method
            // then blocks for 3000 ms, marks the device Disconnected, and returns 0 whatever
            // happened on the bus.
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.xid_frame;
            AISGComm.msg_out.seqNo = 0;
            AISGComm.msg_out.ackNo = 0;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
            AISGComm.msg_out.parameters.user.reset_device = true;
            AISGComm.SendMsgWithTimeOut(150);
            Utils.sleep(3000);
            Disconnected = true;
            return 0;
        }

        public int assignAddress()
        {
            // Broadcast XID carrying UniqueID and the address to assign. The reply content is
            // never inspected: the result is 1 when nothing answered and 0 otherwise.
            AISGComm.msg_out.address = 0xff;
            AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.xid_frame;
            AISGComm.msg_out.seqNo = 0;
            AISGComm.msg_out.ackNo = 0;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
            AISGComm.msg_out.parameters.user.unique_id = Utils.stringToBytes(this.UniqueID);
            AISGComm.msg_out.parameters.user.hdlc_address = _address;
            AISGComm.SendMsgWithTimeOut(150); // Set Address command
            if (AISGComm.aisg_no_reply)
                return 1;
            return 0;
        }

        public int Negotiate3GPPRelease(enum3GPPRelease _3gppRelease = enum3GPPRelease.Release_6)
		{
			// The parameter shadows the field of the same name, which is why the update below
			// writes this._3gppRelease. The method returns 1 only when there is no reply or the
			// reply is garbled. It returns 0 otherwise, even when the stored release stays
			// unchanged.
			AISGComm.msg_out.address = this.Address;
            AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.xid_frame;
            AISGComm.msg_out.seqNo = 0;
            AISGComm.msg_out.ackNo = 0;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
            AISGComm.msg_out.parameters.user.release_id = (byte)_3gppRelease;
            AISGComm.SendMsgWithTimeOut(150);
            if (AISGComm.aisg_no_reply || AISGComm.messageGarbled)
                return 1;
            // The stored release changes only if the reply is an XID or rsp frame that echoes
            // exactly the requested value. For example, asking for Release_8 and getting 6 back
            // leaves ThreeGPPRelease as it was.
            if (
                (AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.xid_frame
                    || AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.rsp_frame)
                && (int)_3gppRelease == AISGComm.msg_in.parameters.user.release_id
                )
            {
                this._3gppRelease = (enum3GPPRelease)AISGComm.msg_in.parameters.user.release_id;
            }
            return 0;
        }

        public int SNRM()
        {
            // The reply is not checked, and 0 is always returned.
            AISGComm.msg_out.address = this.Address;
            AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.snrm;
            AISGComm.msg_out.seqNo = 0;
            AISGComm.msg_out.ackNo = 0;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(150);
            // Restarts the counters: AckNo becomes 0, and SeqNo becomes 7 so that the first
            // procedure's (SeqNo + 1) % 8 sends 0. Clearing Busy and Disconnected lets the next
            // procedure send a fresh request.
            this.AckNo = 0;
            this.SeqNo = 7;
            this.Busy = false;
            this.Disconnected = false;
            return 0;
        }

        /// <summary>
        /// InvokeGetInfo creates this on first read and returns the same delegate instance
        /// afterwards. The other Invoke* properties use the same pattern.
        /// </summary>
        InvokeProcedureDelegate _invokeGetInfo = null;

        /*********************************** AISG GetInfo ******************************************************/
        public Device.InvokeProcedureDelegate InvokeGetInfo
        {
            get
            {
                if(_invokeGetInfo == null)
                    _invokeGetInfo = new InvokeProcedureDelegate(this._getInfo);
                return _invokeGetInfo;
            }
        }

        /// <summary>
        /// Performs one step of GetInfo; invokeProcedure calls it repeatedly. It returns
        /// disconnected if the device is marked so. It returns no_error after a ret_ok reply
        /// holding at least four length-prefixed fields, fail_retcode on ret_nok, and busy when the
        /// device acknowledged the request without answering. Everything else, including no reply,
        /// ends as invalid_response.
        /// </summary>
        InvokeProcedure.enumRetVal _getInfo(List<object> args)
        {
            if(Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            if (!Busy)
            {
                // A new request advances SeqNo mod 8, so 7 becomes 0. A poll while Busy keeps the
                // current SeqNo.
                this._seqNo = (byte)((this._seqNo + 1) % 8);
                AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.normal_op;
                AISGComm.aisgMsgOutAddEp((byte)AISGComm.enumProcedures.GET_INFO, this.AISGVersion);
            }
            else
            {
                AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.rr_frame;
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = _seqNo;
            AISGComm.msg_out.ackNo = _ackNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // Waits up to 500 ms for a reply. Afterwards, aisg_no_reply and messageGarbled
            // describe the outcome, and msg_in holds any reply.
            AISGComm.SendMsgWithTimeOut(500);

            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.normal_op)
                {
                    int decodeRet = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRet, (int)(AISGComm.enumResult.no_error)))
                    {
                        // Each normal_op reply that decodes as no_error advances AckNo mod 8,
                        // clears Busy and restarts PollStopWatch, even if the payload is later
                        // rejected.
                        AckNo = (byte)((AckNo + 1) % 8);
                        Busy = false;
                        PollStopWatch.Restart();
                        if(AISGComm.msg_in.payload.Length!=0)
                        {
                            if (AISGComm.msg_in.payload[0] == (byte)enumRetCode.ret_ok)
                            {
                                int headerLength = 1;
                                int aidTypeCodeNr = 0;
                                // Walks up to five length-prefixed fields after the one-byte
                                // return code. Example payload [ret_ok,3,a,b,c,2,x,y,1,z,3,p,q,r]:
                                // headerLength goes 1→5→8→10→14 and reaches the payload length
                                // after four fields, so aidTypeCodeNr ends at 4.
                                for (aidTypeCodeNr = 0; (AISGComm.msg_in.payload.Length > headerLength) && (aidTypeCodeNr < 5); aidTypeCodeNr++)
                                    headerLength += (int)AISGComm.msg_in.payload[headerLength] + 1;

                                // With fewer than four fields the properties stay untouched. The
                                // code then falls through and ends in invalid_response, unless the
                                // busy check below matches.
                                if (aidTypeCodeNr >= 4)
                                {
                                    int index = 1;
                                    // Reads the fields in fixed order: ProdNr, SerialNr, HwVer,
                                    // SwVer. Each is a length byte followed by that many bytes,
                                    // and index moves forward by length + 1 each time.
                                    ProdNr = Utils.bytesToString(AISGComm.msg_in.payload, (index + 1), (int)AISGComm.msg_in.payload[index]);
                                    index += AISGComm.msg_in.payload[index] + 1;
                                    SerialNr = Utils.bytesToString(AISGComm.msg_in.payload, (index + 1), (int)AISGComm.msg_in.payload[index]);
                                    index += AISGComm.msg_in.payload[index] + 1;
                                    HwVer = Utils.bytesToString(AISGComm.msg_in.payload, (index + 1), (int)AISGComm.msg_in.payload[index]);
                                    index += AISGComm.msg_in.payload[index] + 1;
                                    SwVer = Utils.bytesToString(AISGComm.msg_in.payload, (index + 1), (int)AISGComm.msg_in.payload[index]);
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                            }
                            else if (AISGComm.msg_in.payload[0] == (byte)enumRetCode.ret_nok)
                            {
                                return InvokeProcedure.enumRetVal.fail_retcode;
                            }

                        }
                    }
                    // This check is also reached after a no_error decode whose payload was empty
                    // or not accepted. When decodeRet matches busy, AckNo still advances and Busy
                    // is set, so the next call sends an rr_frame poll.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRet, (int)(AISGComm.enumResult.busy)))   // Async mode
                    {
                        AckNo = (byte)((AckNo + 1) % 8);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.rr_frame)
                {
                    // An rr_frame whose ackNo equals (SeqNo + 1) % 8 acknowledges the outstanding
                    // request without answering it, so the step reports busy. Any other ackNo ends
                    // as invalid_response.
                    if (((SeqNo + 1) % 8) == AISGComm.msg_in.ackNo)
                    {
                           Busy = true;
                            return InvokeProcedure.enumRetVal.busy;
                    }
                }
        }
            return InvokeProcedure.enumRetVal.invalid_response;
	    }


        InvokeProcedureDelegate _invokeAlarmSubscribe = null;

        public Device.InvokeProcedureDelegate InvokeAlarmSubscribe
        {
            get
            {
                if (_invokeAlarmSubscribe == null)
                    _invokeAlarmSubscribe = new InvokeProcedureDelegate(this._alarmSubscribe);
                return _invokeAlarmSubscribe;
            }
        }

        /// <summary>
        /// Follows the same request-and-poll cycle as _getInfo for ALARM_SUBSCRIBE. Nothing beyond
        /// the return code is read from the payload. Unlike _getInfo, a disc_frame reply marks the
        /// device Disconnected.
        /// </summary>
        InvokeProcedure.enumRetVal _alarmSubscribe(List<object> args)
        {
            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            if (!Busy)
            {
                this._seqNo = (byte)((this._seqNo + 1) % 8);
                AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.normal_op;
                AISGComm.aisgMsgOutAddEp((byte)AISGComm.enumProcedures.ALARM_SUBSCRIBE, (enumAISGVersion)this.AISGVersion);
            }
            else
            {
                AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.rr_frame;
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = _seqNo;
            AISGComm.msg_out.ackNo = _ackNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(500);

            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.normal_op)
                {
                    int decodeRet = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRet, (int)(AISGComm.enumResult.no_error)))
                    {
                        AckNo = (byte)((AckNo + 1) % 8);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length != 0)
                        {
                            if (AISGComm.msg_in.payload[0] == (byte)enumRetCode.ret_ok)
                            {
                               return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[0] == (byte)enumRetCode.ret_nok)
                            {
                                return InvokeProcedure.enumRetVal.fail_retcode;
                            }

                        }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRet, (int)(AISGComm.enumResult.busy)))   // Async mode
                    {
                        AckNo = (byte)((AckNo + 1) % 8);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.rr_frame)
                {
                    if (((SeqNo + 1) % 8) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.disc_frame)
                {
                    // From here on, every procedure returns disconnected until SNRM runs.
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        InvokeProcedureDelegate _invokeUnlockFactoryMode = null;

        /*********************************** AISG Default Set & Factory Mode ***********************************/
        public Device.InvokeProcedureDelegate InvokeUnlockFactoryMode
        {
            get
            {
                if(_invokeUnlockFactoryMode == null)
                    _invokeUnlockFactoryMode = new InvokeProcedureDelegate(this._unlockFactoryMode);
                return _invokeUnlockFactoryMode;
            }
        }

        /// <summary>
        /// The request is always encoded for AISG 2.0, whatever AISGVersion holds. It is followed
        /// by the two ptcl2bytes octets and one set-type octet.
        /// </summary>
        InvokeProcedure.enumRetVal _unlockFactoryMode(List<object> args)
        {		
            // Only ptcl2bytes is sent, but the reply is accepted if its first two bytes match
            // either ptcl2bytes or ptcl3bytes.
            byte[] ptcl2bytes = Utils.stringToBytes("AN");
            byte[] ptcl3bytes = Utils.stringToBytes("CP");

            if(Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            if (!Busy)
            {
                this.SeqNo = (byte)((this.SeqNo + 1) % 8);
                AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.normal_op;
                AISGComm.aisgMsgOutAddEp((byte)AISGComm.enumProcedures.UNLOCK_FACTORY_MODE, enumAISGVersion.enumAISG20);
                for (int i = 0; i < ptcl2bytes.Length; i++)
                {
                    AISGComm.aisgMsgOutAddOctet(ptcl2bytes[i], (byte)AISGComm.enumExitCodes.no_error);
                }
                AISGComm.aisgMsgOutAddOctet(0x40, (byte)AISGComm.enumExitCodes.no_error); // Default Set Type
            }
            else
            {
                AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.rr_frame;
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(500);

            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.normal_op)
                {
                    int decodeRet = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRet, (int)(AISGComm.enumResult.no_error)))
                    {
                        AckNo = (byte)((AckNo + 1) % 8);
                        Busy = false;
                        PollStopWatch.Restart();

                        // The payload must be exactly 4 bytes: two identifier bytes, one byte that
                        // is not inspected, and the return code at index 3. Any other length
                        // returns invalid_response at once, skipping the busy check. A 4-byte
                        // reply that matches neither identifier, or carries another code, falls
                        // through to that check.
                        if (AISGComm.msg_in.payload.Length != 4)
                            return InvokeProcedure.enumRetVal.invalid_response;
                        if ((AISGComm.msg_in.payload[0] == ptcl2bytes[0] && AISGComm.msg_in.payload[1] == ptcl2bytes[1])
                            || (AISGComm.msg_in.payload[0] == ptcl3bytes[0] && AISGComm.msg_in.payload[1] == ptcl3bytes[1]))
                        {
                            if (AISGComm.msg_in.payload[3] == (byte)enumRetCode.ret_ok)
                            {
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[3] == (byte)enumRetCode.ret_nok)
                            {
                                return InvokeProcedure.enumRetVal.fail_retcode;
                            }
                        }
                        
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRet, (int)(AISGComm.enumResult.busy)))// Async mode
                    {
                        AckNo = (byte)((AckNo + 1) % 8);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.rr_frame)
                {
                    if (((SeqNo + 1) % 8) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.disc_frame)
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        InvokeProcedureDelegate _invokeEnableDevice = null;

        /*********************************** AISG Device Enable ************************************************/
        public Device.InvokeProcedureDelegate InvokeEnableDevice
        {
            get
            {
                if(_invokeEnableDevice == null)
                    _invokeEnableDevice = new InvokeProcedureDelegate(this._enableDevice);
                return _invokeEnableDevice;
            }
        }

        /// <summary>
        /// Follows the same cycle for DEVICE_ENABLE, using the device's own AISGVersion in the
        /// request.
        /// </summary>
        InvokeProcedure.enumRetVal _enableDevice(List<object> args)
        {
            if(Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            if (!Busy)
            {
                this._seqNo = (byte)((this._seqNo + 1) % 8);
                AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.normal_op;
                AISGComm.aisgMsgOutAddEp((byte)AISGComm.enumProcedures.DEVICE_ENABLE, this.AISGVersion);
            }
            else
            {
                AISGComm.msg_out.frameType = (byte)AISGComm.enumFrameType.rr_frame;
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = _seqNo;
            AISGComm.msg_out.ackNo = _ackNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // The 200 ms timeout is shorter than the 500 ms the other procedures wait, so a slow
            // reply shows up as aisg_no_reply sooner.
            AISGComm.SendMsgWithTimeOut(200);

            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.normal_op)
                {
                    int decodeRet = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRet, (int)(AISGComm.enumResult.no_error)))
                    {
                        AckNo = (byte)((AckNo + 1) % 8);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length != 0)
                        {
                            if (AISGComm.msg_in.payload[0] == (byte)enumRetCode.ret_ok)
                            {
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[0] == (byte)enumRetCode.ret_nok)
                            {
                                return InvokeProcedure.enumRetVal.fail_retcode;
                            }

                        }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(decodeRet, (int)(AISGComm.enumResult.busy)))   // Async mode
                    {
                        AckNo = (byte)((AckNo + 1) % 8);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.rr_frame)
                {
                    if (((SeqNo + 1) % 8) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.enumFrameType.disc_frame)
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            // Reached when there is no reply, a garbled frame, an unmatched return code, an
            // rr_frame with the wrong ackNo or another frame type. invokeProcedure stops polling
            // on this result.
            return InvokeProcedure.enumRetVal.invalid_response;
        }
    }
}
