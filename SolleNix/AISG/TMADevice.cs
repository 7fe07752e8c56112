/*
 * Drives a TMA device over an AISG link. Each private procedure builds one request in the shared
 * AISGComm.msg_out and sends it on this device's COM port. It then reads the reply from
 * AISGComm.msg_in and stores the result in the matching TMASubunit. The procedures are handed to
 * invokeProcedure through lazily cached InvokeProcedureDelegate properties. SeqNo, AckNo, Busy and
 * Disconnected are shared by all procedures and carry frame numbering and pending state from call
 * to call. connectToBus must run first: it addresses and activates the device and fills Subunits,
 * which the subunit procedures index by number minus one.
 */
using System;
using System.Collections.Generic;
using static SolleNix.AISG.Device;
using static SolleNix.AISG.InvokeProcedure;
using static SolleNix.AISG.Fields;
using static SolleNix.AISG.AISGComm;


namespace SolleNix.AISG
{
    /// <summary>
    /// Adds TMA subunit state and the TMA procedures to Device. Subunits starts empty. connectToBus
    /// fills it with a single subunit for AISG 1.1, or with the count the device returns to
    /// GetNumberSubunits.
    /// </summary>
    [Serializable()]
    public class TMADevice : Device
    {
        private IList<TMASubunit> _subunits;
        /// <summary>
        /// Subunit numbers on the wire start at 1, so entry i holds subunit i + 1. The setter
        /// replaces the list outright, so a caller holding the old list no longer sees this
        /// device's updates.
        /// </summary>
        public IList<TMASubunit> Subunits { get { return _subunits; } set { _subunits = value; } }

        /// <summary>
        /// Sets UniqueID and Address again after the base constructor and fixes DeviceType to
        /// enumTMADevice. Subunits stays empty until connectToBus or tmaGetNumberSubunits fills it.
        /// </summary>
        public TMADevice(string deviceID, byte address) : base(deviceID, address)
        {
            this.UniqueID = deviceID;
            this.Address = address;

            this.DeviceType = enumDeviceType.enumTMADevice;

            Subunits = new List<TMASubunit>();
            this.Subunits.Clear();
        }

        // 
        // Deep copy constructor
        // It constructs new objects instead of copying references
        // 
        public TMADevice (TMADevice src_device) :
            base(src_device.UniqueID, src_device.Address)
        {
            // Only the identifier and address go to the base constructor, so DeviceType has to be
            // set again here.
            this.DeviceType = enumDeviceType.enumTMADevice;
            this.Subunits = new List<TMASubunit>();
            this.Subunits.Clear();
            // Each subunit is rebuilt through TMASubunit(Subunit), so the copy holds new subunit
            // objects rather than references to those of src_device. The TMA fields are carried
            // over by that constructor.
            foreach (TMASubunit curr_subunit in src_device.Subunits)
            { this.Subunits.Add(new TMASubunit(curr_subunit)); }
        }

        /// <summary>
        /// Asks the device how many subunits it has and rebuilds Subunits to match. It reads
        /// nothing from args, so connectToBus can pass null. Payload byte 0 is the return code and
        /// byte 1 the count. For example, payload {0, 2} clears Subunits and adds subunits built
        /// from "1" and "2". There is no FRMR branch here, so an FRMR reply ends in
        /// invalid_response without setting Disconnected.
        /// </summary>
        private InvokeProcedure.enumRetVal tmaGetNumberSubunits(List<object> args)
        {
            // Disconnected is set by an FRMR reply in the other procedures. While it holds, no
            // frame is sent and the procedure returns immediately.
            if (Disconnected) { return InvokeProcedure.enumRetVal.disconnected; }
            // A fresh request advances the 3-bit send number modulo 8, so 7 becomes 0, and carries
            // the procedure. While Busy, the earlier request is still pending, so only an RR poll
            // goes out and SeqNo is kept.
            if (!Busy) 
            { SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = (byte)enumFrameType.enumTypeI;
                // This request has no parameter octets after the procedure code.
                AISGComm.aisgMsgOutAddEp((byte)121, AISGVersion); // GetNumberSubunits
            } 
            else { AISGComm.msg_out.frameType = (byte)(enumFrameType.enumTypeRR); }
            AISGComm.msg_out.address = this.Address;
            AISGComm.msg_out.seqNo = this.SeqNo;
            AISGComm.msg_out.ackNo = this.AckNo;
            // The poll bit is set, so the device is asked to answer this frame.
            AISGComm.msg_out.pf = (byte)(1);
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // After this call, aisg_no_reply and messageGarbled tell whether a usable reply
            // arrived. msg_in is read only when neither is set.
            AISGComm.SendMsgWithTimeOut(this.COMPort, 500);
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeI))
                {
                    int parsing_msg = AISGComm.decodeMsgIn(this);
                    // When the check against form_bad_message returns true, the reply is taken as
                    // received. AckNo advances modulo 8 to acknowledge it, Busy ends so the next
                    // call sends a new request, and PollStopWatch restarts.
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.form_bad_message))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // The count is read only when byte 1 exists. The else-if binds to the
                        // inner if, so it is tested whenever byte 0 is not an accepted reply with
                        // a count.
                        if (AISGComm.msg_in.payload.Length > 0)
                            if (AISGComm.msg_in.payload[0] == 0 && AISGComm.msg_in.payload.Length > 1) // function accepted successfully
                            {
                                Subunits.Clear();
                                // payload[1] is re-read on each pass and bounds the count to 0
                                // through 255. A count of 0 leaves Subunits empty but still
                                // returns no_error.
                                for (int index=0; index < AISGComm.msg_in.payload[1]; index++)
                                { Subunits.Add(new TMASubunit((index+1).ToString())); }
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[0] == (byte)(enumFunctionErrorCode.enumFunctionNotAccepted))
                            { return (InvokeProcedure.enumRetVal.fail_retcode); }    
                    }

                    // Reached when the form_bad_message check fails or the payload matched no
                    // return branch. With particle_rejected, AckNo still advances, but Busy is set
                    // so the next call polls with RR instead of resending.
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.particle_rejected))
                    { AckNo = (byte)((AckNo + 1) & 7); Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeRR))
                {
                    if ((byte)((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }
            }
            // Any other outcome ends here: no reply, a garbled reply, an unexpected frame type, or
            // a payload that matched no branch.
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Creates the delegate on the first read and returns that same instance on every later
        /// read. invokeProcedure receives it in place of the private method.
        /// </summary>
        public InvokeProcedureDelegate InvokeTMAGetNumberSubunits
        {
            get 
            {
                if (_invokeTMAGetNumberSubunits == null)
                { _invokeTMAGetNumberSubunits = new InvokeProcedureDelegate(tmaGetNumberSubunits); }
                return _invokeTMAGetNumberSubunits;
            }
        }

        /// <summary>
        /// Cache behind InvokeTMAGetNumberSubunits, null until the property is first read.
        /// </summary>
        private InvokeProcedureDelegate _invokeTMAGetNumberSubunits = null;

        // 
        // Call this procedure to get all active alarms. 
        // This function was implemented as per AISG v2.0 specifications.
        // 
        private InvokeProcedure.enumRetVal tmaGetActiveAlarms(List<object> args)
        {
            // The only argument is a tmaGetActiveAlarmsArgs in args[0]. A null list, an empty list
            // or an element of another type throws here.
            tmaGetActiveAlarmsArgs _args = (tmaGetActiveAlarmsArgs)args[0];

            if (Disconnected) { return InvokeProcedure.enumRetVal.disconnected; }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = (byte)enumFrameType.enumTypeI;
                AISGComm.aisgMsgOutAddEp((byte)120, AISGVersion); // Tma Get Active Alarms
                // The subunit goes out as one octet, numbered from 1 like Subunits index + 1.
                AISGComm.aisgMsgOutAddOctet((byte)(_args.subunitNr), 0);
            } 
            else
            { AISGComm.msg_out.frameType = (byte)(enumFrameType.enumTypeRR); }
            AISGComm.msg_out.address = this.Address;
            AISGComm.msg_out.seqNo = this.SeqNo;
            AISGComm.msg_out.ackNo = this.AckNo;
            AISGComm.msg_out.pf = (byte)(1);
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // This procedure waits with a timeout argument of 300, compared with 500 for
            // GetNumberSubunits.
            AISGComm.SendMsgWithTimeOut(this.COMPort, 300);
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeI))
                {
                    int parsing_msg = AISGComm.decodeMsgIn(this);
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.form_bad_message))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // The reply layout is subunit number, return code, then one byte per
                        // alarm. A reply naming another subunit matches nothing here and ends in
                        // invalid_response unless the particle_rejected check applies.
                        if (AISGComm.msg_in.payload.Length > 1)
                            if (AISGComm.msg_in.payload[0] == _args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0) // function accepted successfully
                                {
                                    // Stored alarms are replaced rather than merged. subunitNr 1
                                    // maps to Subunits[0], so Subunits must already hold that
                                    // subunit.
                                    Subunits[_args.subunitNr - 1].alarms.Clear();
                                    for (int index = 2; index < AISGComm.msg_in.payload.Length; index++)
                                    {
                                        // Only the three listed alarm codes are taken. The first
                                        // other code returns invalid_response, and alarms read
                                        // before it stay stored. For example, payload {1, 0, a, x}
                                        // with a listed and x not keeps a and returns
                                        // invalid_response.
                                        if ((AISGComm.msg_in.payload[index] != (byte)(enumRemoteUnitAlarm.enumCommunicationFailure)) &&
                                           (AISGComm.msg_in.payload[index] != (byte)(enumRemoteUnitAlarm.enumMotorSystemFailure)) &&
                                           (AISGComm.msg_in.payload[index] != (byte)(enumRemoteUnitAlarm.enumTMAFailure)))
                                            return InvokeProcedure.enumRetVal.invalid_response;
                                        else
                                            Subunits[_args.subunitNr - 1].alarms.Add(AISGComm.msg_in.payload[index]);
                                    }
                                    // A two-byte reply carries no alarm bytes. It leaves the
                                    // subunit's alarm list empty and still returns no_error.
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)enumFunctionErrorCode.enumFunctionNotAccepted) // cannot be executed now
                                {
                                    return (InvokeProcedure.enumRetVal.fail_retcode);
                                }
                            }
                    }

                    // Reached also when an accepted reply ends in a return code other than 0 or
                    // enumFunctionNotAccepted. AckNo has then already advanced once above.
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.particle_rejected))
                    { AckNo = (byte)((AckNo + 1) & 7); Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeRR))
                {
                    // The device acknowledged the request but has not answered yet, so Busy makes
                    // the next invocation poll with RR.
                    if ((byte)((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeFRMR))
                { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
            }
            // An FRMR frame is handled just above by setting Disconnected. Every procedure in this
            // class then returns disconnected at its first check.
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Argument holder for tmaGetActiveAlarms, passed as the single element of the args list.
        /// subunitNr starts at 1.
        /// </summary>
        public class tmaGetActiveAlarmsArgs
        {
            public int subunitNr { get; set; }

            public tmaGetActiveAlarmsArgs (int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }

        /// <summary>
        /// Same lazy caching as InvokeTMAGetNumberSubunits, bound to tmaGetActiveAlarms.
        /// </summary>
        public InvokeProcedureDelegate InvokeTMAGetActiveAlarms
        {
            get 
            {
                if (_invokeTMAGetActiveAlarms == null)
                { _invokeTMAGetActiveAlarms = new InvokeProcedureDelegate(tmaGetActiveAlarms); }
                return _invokeTMAGetActiveAlarms;
            }
        }

        /// <summary>
        /// Cache behind InvokeTMAGetActiveAlarms.
        /// </summary>
        private InvokeProcedureDelegate _invokeTMAGetActiveAlarms = null;

        // 
        // Call this procedure to clear all active alarms. 
        // When a command is sent to a subunit to clear its alarms, all alarms are removed, 
        // regardless of the nature of the alarms, or their severity.
        // This function was implemented as per AISG v2.0 specifications.
        // 
        private InvokeProcedure.enumRetVal tmaClearActiveAlarms(List<object> args)
        {
            // Expects a tmaClearActiveAlarmsArgs as args[0]. Other list contents throw, as in
            // tmaGetActiveAlarms.
            tmaClearActiveAlarmsArgs _args = (tmaClearActiveAlarmsArgs)args[0];

            if (Disconnected) { return InvokeProcedure.enumRetVal.disconnected; }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = (byte)enumFrameType.enumTypeI;
                AISGComm.aisgMsgOutAddEp((byte)119, AISGVersion); // Tma Clear Active Alarms
                // The subunit octet is the only parameter, so the device clears every alarm of
                // that subunit.
                AISGComm.aisgMsgOutAddOctet((byte)(_args.subunitNr), 0);
            }
            else
            { AISGComm.msg_out.frameType = (byte)(enumFrameType.enumTypeRR); }
            AISGComm.msg_out.address = this.Address;
            AISGComm.msg_out.seqNo = this.SeqNo;
            AISGComm.msg_out.ackNo = this.AckNo;
            AISGComm.msg_out.pf = (byte)(1);
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // This procedure uses the shortest timeout argument in the class, 200.
            AISGComm.SendMsgWithTimeOut(this.COMPort, 200);
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeI))
                {
                    int parsing_msg = AISGComm.decodeMsgIn(this);
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.form_bad_message))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // Only the subunit echo and the return code are read. Any bytes after them
                        // are ignored.
                        if (AISGComm.msg_in.payload.Length > 1)
                            if (AISGComm.msg_in.payload[0] == _args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0) // function accepted successfully
                                {
                                    // The local list is emptied only after the device reports
                                    // success. After fail_retcode the stored alarms are left as
                                    // they were.
                                    Subunits[_args.subunitNr - 1].alarms.Clear();
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)enumFunctionErrorCode.enumFunctionNotAccepted) // cannot be executed now
                                {
                                    return (InvokeProcedure.enumRetVal.fail_retcode);
                                }
                            }
                    }

                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.particle_rejected))
                    { AckNo = (byte)((AckNo + 1) & 7); Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeRR))
                {
                    if ((byte)((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeFRMR))
                { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
            }
            // With no accepted reply, the local alarm list is untouched.
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Argument holder for tmaClearActiveAlarms. subunitNr starts at 1 and must match the
        /// number the device echoes back.
        /// </summary>
        public class tmaClearActiveAlarmsArgs
        {
            public int subunitNr { get; set; }

            public tmaClearActiveAlarmsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }

        /// <summary>
        /// Lazily cached delegate for tmaClearActiveAlarms, used by clearAllActiveAlarms.
        /// </summary>
        public InvokeProcedureDelegate InvokeTMAClearActiveAlarms
        {
            get
            {
                if (_invokeTMAClearActiveAlarms == null)
                { _invokeTMAClearActiveAlarms = new InvokeProcedureDelegate(tmaClearActiveAlarms); }
                return _invokeTMAClearActiveAlarms;
            }
        }

        /// <summary>
        /// Cache behind InvokeTMAClearActiveAlarms.
        /// </summary>
        private InvokeProcedureDelegate _invokeTMAClearActiveAlarms = null;

        // 
        // Call this procedure to get the supported features like TMA min/max gain.
        // This function was implemented as per AISG v2.0 specifications.
        // 
        private InvokeProcedure.enumRetVal tmaGetSupportedFunctions(List<object> args)
        {
            // Expects a tmaGetSupportedFunctionsArgs as args[0].
            tmaGetSupportedFunctionsArgs _args = (tmaGetSupportedFunctionsArgs)args[0];

            if (Disconnected) { return InvokeProcedure.enumRetVal.disconnected; }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = (byte)enumFrameType.enumTypeI;
                AISGComm.aisgMsgOutAddEp((byte)122, AISGVersion); // Tma Get Supported Functions
                // The subunit octet selects which subunit's gain limits are returned.
                AISGComm.aisgMsgOutAddOctet((byte)(_args.subunitNr), 0);
            }
            else
            { AISGComm.msg_out.frameType = (byte)(enumFrameType.enumTypeRR); }
            AISGComm.msg_out.address = this.Address;
            AISGComm.msg_out.seqNo = this.SeqNo;
            AISGComm.msg_out.ackNo = this.AckNo;
            AISGComm.msg_out.pf = (byte)(1);
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(this.COMPort, 300);
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeI))
                {
                    int parsing_msg = AISGComm.decodeMsgIn(this);
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.form_bad_message))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // Checks for the subunit echo and return code before the length-specific
                        // check below.
                        if (AISGComm.msg_in.payload.Length > 1)
                            if (AISGComm.msg_in.payload[0] == _args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0) // function accepted successfully
                                {
                                    // Only an exact 6-byte reply is taken. It holds subunit,
                                    // return code, payload[2] (not stored), then minimum gain,
                                    // maximum gain and gain resolution. Any other length falls
                                    // through to invalid_response.
                                    if (AISGComm.msg_in.payload.Length == 6)
                                    {
                                        Subunits[_args.subunitNr - 1].MinGain = AISGComm.msg_in.payload[3];
                                        Subunits[_args.subunitNr - 1].MaxGain = AISGComm.msg_in.payload[4];
                                        Subunits[_args.subunitNr - 1].GainRes = AISGComm.msg_in.payload[5];
                                        return InvokeProcedure.enumRetVal.no_error;
                                    }
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)enumFunctionErrorCode.enumFunctionNotAccepted) // cannot be executed now
                                {
                                    // A refusal marks all three limits as -1. Device bytes range
                                    // from 0 to 255, so -1 never collides with a real value.
                                    Subunits[_args.subunitNr - 1].MinGain = -1;
                                    Subunits[_args.subunitNr - 1].MaxGain = -1;
                                    Subunits[_args.subunitNr - 1].GainRes = -1;
                                    return (InvokeProcedure.enumRetVal.fail_retcode);
                                }
                            }
                    }

                    // Busy handling matches the other procedures. The limits keep their previous
                    // values until an answer arrives.
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.particle_rejected))
                    { AckNo = (byte)((AckNo + 1) & 7); Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeRR))
                {
                    // The RR check uses the SeqNo set when the request was first built, since
                    // polls never advance it.
                    if ((byte)((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeFRMR))
                { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
            }
            // The gain limits keep their previous values on this path.
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Argument holder for tmaGetSupportedFunctions. subunitNr starts at 1.
        /// </summary>
        public class tmaGetSupportedFunctionsArgs
        {
            public int subunitNr { get; set; }

            public tmaGetSupportedFunctionsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }

        /// <summary>
        /// Lazily cached delegate for tmaGetSupportedFunctions.
        /// </summary>
        public InvokeProcedureDelegate InvokeTMAGetSupportedFunctions
        {
            get
            {
                if (_invokeTMAGetSupportedFunctions == null)
                { _invokeTMAGetSupportedFunctions = new InvokeProcedureDelegate(tmaGetSupportedFunctions); }
                return _invokeTMAGetSupportedFunctions;
            }
        }

        /// <summary>
        /// Cache behind InvokeTMAGetSupportedFunctions.
        /// </summary>
        private InvokeProcedureDelegate _invokeTMAGetSupportedFunctions = null;

        // 
        // Call this procedure to get the mode for specific subunit.
        // This function was implemented as per AISG v2.0 specifications.
        // 
        private InvokeProcedure.enumRetVal tmaGetMode(List<object> args)
        {
            // Expects a tmaGetModeArgs as args[0].
            tmaGetModeArgs _args = (tmaGetModeArgs)args[0];

            if (Disconnected) { return InvokeProcedure.enumRetVal.disconnected; }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = (byte)enumFrameType.enumTypeI;
                AISGComm.aisgMsgOutAddEp((byte)113, AISGVersion); // Tma Get Mode
                // The subunit octet is the only parameter.
                AISGComm.aisgMsgOutAddOctet((byte)(_args.subunitNr), 0);
            }
            else
            { AISGComm.msg_out.frameType = (byte)(enumFrameType.enumTypeRR); }
            AISGComm.msg_out.address = this.Address;
            AISGComm.msg_out.seqNo = this.SeqNo;
            AISGComm.msg_out.ackNo = this.AckNo;
            AISGComm.msg_out.pf = (byte)(1);
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(this.COMPort, 300);
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeI))
                {
                    int parsing_msg = AISGComm.decodeMsgIn(this);
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.form_bad_message))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length > 1)
                            if (AISGComm.msg_in.payload[0] == _args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0) // function accepted successfully
                                {
                                    // The mode is the single byte after the return code, so the
                                    // reply must be exactly 3 bytes. The cast to enumTMAMode
                                    // accepts any byte, even one with no named member.
                                    if (AISGComm.msg_in.payload.Length == 3)
                                    {
                                        Subunits[_args.subunitNr - 1].Mode = (enumTMAMode)AISGComm.msg_in.payload[2];
                                        return InvokeProcedure.enumRetVal.no_error;
                                    }
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)enumFunctionErrorCode.enumFunctionNotAccepted) // cannot be executed now
                                {
                                    // After a refusal, a later read of Mode sees enumUnknown
                                    // rather than the previous mode.
                                    Subunits[_args.subunitNr - 1].Mode = enumTMAMode.enumUnknown;
                                    return (InvokeProcedure.enumRetVal.fail_retcode);
                                }
                            }
                    }

                    // Mode is left unchanged on this path and on every other path that does not
                    // return no_error or fail_retcode.
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.particle_rejected))
                    { AckNo = (byte)((AckNo + 1) & 7); Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeRR))
                {
                    if ((byte)((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeFRMR))
                { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
            }
            // Mode keeps its previous value here.
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Argument holder for tmaGetMode. subunitNr starts at 1.
        /// </summary>
        public class tmaGetModeArgs
        {
            public int subunitNr { get; set; }

            public tmaGetModeArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }

        /// <summary>
        /// Lazily cached delegate for tmaGetMode.
        /// </summary>
        public InvokeProcedureDelegate InvokeTMAGetMode
        {
            get
            {
                if (_invokeTMAGetMode == null)
                { _invokeTMAGetMode = new InvokeProcedureDelegate(tmaGetMode); }
                return _invokeTMAGetMode;
            }
        }

        /// <summary>
        /// Cache behind InvokeTMAGetMode.
        /// </summary>
        private InvokeProcedureDelegate _invokeTMAGetMode = null;

        // 
        // Call this procedure to set the mode for specific subunit 
        // When performing a gain setting with an AECU/ALD, it is good practice to start with
        // a Mode Setting command secified to Calibration followed by Motor Gain Settings and finish
        // with a Mode Setting command specified for Auto Operation.
        // This function was implemented as per AISG v2.0 specifications.
        // 
        private InvokeProcedure.enumRetVal tmaSetMode(List<object> args)
        {
            // Expects a tmaSetModeArgs as args[0].
            tmaSetModeArgs _args = (tmaSetModeArgs)args[0];

            if (Disconnected) { return InvokeProcedure.enumRetVal.disconnected; }
            // enumUnknown is refused locally with invalid_argument before SeqNo changes or
            // anything is sent. It is also the value tmaGetMode stores after a refusal.
            if (_args.mode == enumTMAMode.enumUnknown) { return InvokeProcedure.enumRetVal.invalid_argument; }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = (byte)enumFrameType.enumTypeI;
                AISGComm.aisgMsgOutAddEp((byte)112, AISGVersion); // Tma Set Mode
                AISGComm.aisgMsgOutAddOctet((byte)(_args.subunitNr), 0);
                // The mode octet is the enum's numeric value, sent after the subunit octet.
                AISGComm.aisgMsgOutAddOctet((byte)(_args.mode), 0);
            }
            else
            { AISGComm.msg_out.frameType = (byte)(enumFrameType.enumTypeRR); }
            AISGComm.msg_out.address = this.Address;
            AISGComm.msg_out.seqNo = this.SeqNo;
            AISGComm.msg_out.ackNo = this.AckNo;
            AISGComm.msg_out.pf = (byte)(1);
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(this.COMPort, 300);
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeI))
                {
                    int parsing_msg = AISGComm.decodeMsgIn(this);
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.form_bad_message))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // This procedure never indexes Subunits, so it runs even when Subunits has
                        // no entry for subunitNr.
                        if (AISGComm.msg_in.payload.Length > 1)
                            if (AISGComm.msg_in.payload[0] == _args.subunitNr)
                            {
                                // Success does not update the stored Mode. A later tmaGetMode is
                                // needed before the subunit shows the new mode.
                                if (AISGComm.msg_in.payload[1] == 0) // function accepted successfully
                                {
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)enumFunctionErrorCode.enumFunctionNotAccepted) // cannot be executed now
                                {
                                    return (InvokeProcedure.enumRetVal.fail_retcode);
                                }
                            }
                    }

                    // While Busy, the next call sends only an RR poll. It does not resend the
                    // mode, even if the caller passes a different one.
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.particle_rejected))
                    { AckNo = (byte)((AckNo + 1) & 7); Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeRR))
                {
                    if ((byte)((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeFRMR))
                { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
            }
            // Invalid replies leave both the device mode and the stored Mode unknown to this code.
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Argument holder for tmaSetMode, carrying the 1-based subunit number and the mode to
        /// send.
        /// </summary>
        public class tmaSetModeArgs
        {
            public int subunitNr { get; set; }
            public enumTMAMode mode { get; set; }

            public tmaSetModeArgs(int subunitNr, enumTMAMode mode)
            {
                this.subunitNr = subunitNr;
                this.mode = mode;
            }
        }

        /// <summary>
        /// Lazily cached delegate for tmaSetMode.
        /// </summary>
        public InvokeProcedureDelegate InvokeTMASetMode
        {
            get
            {
                if (_invokeTMASetMode == null)
                { _invokeTMASetMode = new InvokeProcedureDelegate(tmaSetMode); }
                return _invokeTMASetMode;
            }
        }

        /// <summary>
        /// Cache behind InvokeTMASetMode.
        /// </summary>
        private InvokeProcedureDelegate _invokeTMASetMode = null;

        // 
        // Call this procedure to get the gain for specific subunit 
        // This function was implemented as per AISG v2.0 specifications.
        // 
        private InvokeProcedure.enumRetVal tmaGetGain(List<object> args)
        {
            // Expects a tmaGetGainArgs as args[0].
            tmaGetGainArgs _args = (tmaGetGainArgs)args[0];

            if (Disconnected) { return InvokeProcedure.enumRetVal.disconnected; }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = (byte)enumFrameType.enumTypeI;
                AISGComm.aisgMsgOutAddEp((byte)115, AISGVersion); // Tma Get Gain
                // The subunit octet is the only parameter.
                AISGComm.aisgMsgOutAddOctet((byte)(_args.subunitNr), 0);
            }
            else
            { AISGComm.msg_out.frameType = (byte)(enumFrameType.enumTypeRR); }
            AISGComm.msg_out.address = this.Address;
            AISGComm.msg_out.seqNo = this.SeqNo;
            AISGComm.msg_out.ackNo = this.AckNo;
            AISGComm.msg_out.pf = (byte)(1);
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(this.COMPort, 300);
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeI))
                {
                    int parsing_msg = AISGComm.decodeMsgIn(this);
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.form_bad_message))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length > 1)
                            if (AISGComm.msg_in.payload[0] == _args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0) // function accepted successfully
                                {
                                    // The gain is the single byte after the return code, so it is
                                    // stored as 0 to 255. For example, payload {1, 0, 24} sets
                                    // GainFigure of subunit 1 to 24.
                                    if (AISGComm.msg_in.payload.Length == 3)
                                    {
                                        Subunits[_args.subunitNr - 1].GainFigure = AISGComm.msg_in.payload[2];
                                        return InvokeProcedure.enumRetVal.no_error;
                                    }
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)enumFunctionErrorCode.enumFunctionNotAccepted) // cannot be executed now
                                {
                                    // -1 marks the gain as unknown after a refusal and cannot
                                    // clash with a device byte.
                                    Subunits[_args.subunitNr - 1].GainFigure = -1;
                                    return (InvokeProcedure.enumRetVal.fail_retcode);
                                }
                            }
                    }

                    // GainFigure is left unchanged when the device is busy or the reply is
                    // rejected.
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.particle_rejected))
                    { AckNo = (byte)((AckNo + 1) & 7); Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeRR))
                {
                    if ((byte)((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeFRMR))
                { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
            }
            // GainFigure keeps its previous value here.
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Argument holder for tmaGetGain. subunitNr starts at 1.
        /// </summary>
        public class tmaGetGainArgs
        {
            public int subunitNr { get; set; }

            public tmaGetGainArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }

        /// <summary>
        /// Lazily cached delegate for tmaGetGain.
        /// </summary>
        public InvokeProcedureDelegate InvokeTMAGetGain
        {
            get
            {
                if (_invokeTMAGetGain == null)
                { _invokeTMAGetGain = new InvokeProcedureDelegate(tmaGetGain); }
                return _invokeTMAGetGain;
            }
        }

        /// <summary>
        /// Cache behind InvokeTMAGetGain.
        /// </summary>
        private InvokeProcedureDelegate _invokeTMAGetGain = null;

        /// <summary>
        /// Sets the gain figure of the subunit.
        /// 
        /// If writing this field for a combined device sets both subunits, then the command is acted or not on both subunits. If it is action, both subunits give a response, whether they have accepted it or not.
        ///  
        /// The Motor shall also include a status byte(SB) field as defined in 3GPP TS 25.460 section 6.2.3.3 that may be used to indicate a changed alarm condition.
        /// 
        /// This function was implemented as per AISG v2.0 specifications.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private InvokeProcedure.enumRetVal tmaSetGain(List<object> args)
        {
            // Expects a tmaSetGainArgs as args[0].
            tmaSetGainArgs _args = (tmaSetGainArgs)args[0];

            if (Disconnected) { return InvokeProcedure.enumRetVal.disconnected; }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = (byte)enumFrameType.enumTypeI;
                AISGComm.aisgMsgOutAddEp((byte)114, AISGVersion); // Tma Set Gain
                AISGComm.aisgMsgOutAddOctet((byte)(_args.subunitNr), 0);
                // gainFigure is already a byte and goes out as sent. It is not compared with the
                // stored MinGain, MaxGain or GainRes.
                AISGComm.aisgMsgOutAddOctet((_args.gainFigure), 0);
            }
            else
            { AISGComm.msg_out.frameType = (byte)(enumFrameType.enumTypeRR); }
            AISGComm.msg_out.address = this.Address;
            AISGComm.msg_out.seqNo = this.SeqNo;
            AISGComm.msg_out.ackNo = this.AckNo;
            AISGComm.msg_out.pf = (byte)(1);
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(this.COMPort, 300);
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeI))
                {
                    int parsing_msg = AISGComm.decodeMsgIn(this);
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.form_bad_message))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        // Only the subunit echo and return code are checked. Any further reply
                        // bytes are not read.
                        if (AISGComm.msg_in.payload.Length > 1)
                            if (AISGComm.msg_in.payload[0] == _args.subunitNr)
                            {
                                // Success does not update the stored GainFigure. tmaGetGain must
                                // be called to refresh it.
                                if (AISGComm.msg_in.payload[1] == 0) // function accepted successfully
                                {
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)enumFunctionErrorCode.enumFunctionNotAccepted) // cannot be executed now
                                {
                                    return (InvokeProcedure.enumRetVal.fail_retcode);
                                }
                            }
                    }

                    // A pending set is completed only by later RR polls, not by sending the gain
                    // again.
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.particle_rejected))
                    { AckNo = (byte)((AckNo + 1) & 7); Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeRR))
                {
                    if ((byte)((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeFRMR))
                { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
            }
            // Returned also when another subunit answers, such as the second subunit of a combined
            // device.
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Argument holder for tmaSetGain, carrying the 1-based subunit number and the raw gain
        /// byte.
        /// </summary>
        public class tmaSetGainArgs
        {
            public int subunitNr { get; set; }
            public byte gainFigure { get; set; }

            public tmaSetGainArgs(int subunitNr, byte gainFigure)
            {
                this.subunitNr = subunitNr;
                this.gainFigure = gainFigure;
            }
        }

        /// <summary>
        /// Lazily cached delegate for tmaSetGain.
        /// </summary>
        public InvokeProcedureDelegate InvokeTMASetGain
        {
            get
            {
                if (_invokeTMASetGain == null)
                { _invokeTMASetGain = new InvokeProcedureDelegate(tmaSetGain); }
                return _invokeTMASetGain;
            }
        }

        /// <summary>
        /// Cache behind InvokeTMASetGain.
        /// </summary>
        private InvokeProcedureDelegate _invokeTMASetGain = null;

        /// <summary>
        /// Reads one device data field of a subunit and stores its raw bytes in that subunit's
        /// fields list. Expects a tmaGetDeviceDataArgs as args[0].
        /// </summary>
        private InvokeProcedure.enumRetVal tmaGetDeviceData(List<object> args)
        {
            tmaGetDeviceDataArgs _args = (tmaGetDeviceDataArgs)args[0];

            if (Disconnected) { return InvokeProcedure.enumRetVal.disconnected; }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);
                AISGComm.msg_out.frameType = (byte)enumFrameType.enumTypeI;
                AISGComm.aisgMsgOutAddEp((byte)117, AISGVersion); // Tma Get Device Data
                AISGComm.aisgMsgOutAddOctet((byte)(_args.subunitNr), 0);
                // The field number goes out as one octet after the subunit.
                AISGComm.aisgMsgOutAddOctet((byte)(_args.fieldNo), 0);
            }
            else
            { AISGComm.msg_out.frameType = (byte)(enumFrameType.enumTypeRR); }
            AISGComm.msg_out.address = this.Address;
            AISGComm.msg_out.seqNo = this.SeqNo;
            AISGComm.msg_out.ackNo = this.AckNo;
            AISGComm.msg_out.pf = (byte)(1);
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // Uses the same timeout argument, 500, as GetNumberSubunits.
            AISGComm.SendMsgWithTimeOut(this.COMPort, 500);
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeI))
                {
                    int parsing_msg = AISGComm.decodeMsgIn(this);
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.form_bad_message))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length > 1)
                            if (AISGComm.msg_in.payload[0] == _args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0) // function accepted successfully
                                {
                                    // The expected length is the field's AISG 2.0 length plus the
                                    // two header bytes, whatever AISGVersion is. For example, a
                                    // field of length 4 needs a 6-byte payload. Other lengths end
                                    // in invalid_response.
                                    if (AISGComm.msg_in.payload.Length == Fields.getFieldLength(_args.fieldNo, enumAISGVersion.enumAISG20) + 2)
                                    {
                                        // If getField finds no entry for this number, a new Fields
                                        // is created with this number and appended before the
                                        // copy.
                                        Fields field = Subunits[_args.subunitNr - 1].getField(_args.fieldNo);
                                        if (field == null)
                                        {
                                            field = new Fields();
                                            field.FieldNo = _args.fieldNo;
                                            Subunits[_args.subunitNr - 1].fields.Add(field);
                                        }
                                        // Copies the field's length in bytes starting at payload
                                        // index 2, which skips the subunit and return code.
                                        field.CopyRawValue(AISGComm.msg_in.payload, 2, Fields.getFieldLength(_args.fieldNo, enumAISGVersion.enumAISG20));
                                        return InvokeProcedure.enumRetVal.no_error;
                                    }
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)enumFunctionErrorCode.enumFunctionNotAccepted) // cannot be executed now
                                {
                                    // A refusal leaves any stored field value as it was.
                                    return (InvokeProcedure.enumRetVal.fail_retcode);
                                }
                            }
                    }

                    // A rejected or busy reply leaves the field untouched.
                    if (CheckErrorInDecodeMsgInResult(parsing_msg, (int)enumParsingMsgErrors.particle_rejected))
                    { AckNo = (byte)((AckNo + 1) & 7); Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeRR))
                {
                    if ((byte)((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo) { Busy = true; return InvokeProcedure.enumRetVal.busy; }
                }

                else if (AISGComm.msg_in.frameType == (byte)(enumFrameType.enumTypeFRMR))
                { Disconnected = true; return InvokeProcedure.enumRetVal.disconnected; }
            }

            // The subunit's fields list is unchanged on this path.
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Argument holder for tmaGetDeviceData. subunitNr starts at 1, and fieldNo selects both
        /// the request octet and the expected reply length.
        /// </summary>
        public class tmaGetDeviceDataArgs
        {
            public int subunitNr { get; set; }
            public enumFieldNo fieldNo { get; set; }

            public tmaGetDeviceDataArgs(int subunitNr, enumFieldNo fieldNo)
            {
                this.subunitNr = subunitNr;
                this.fieldNo = fieldNo;
            }
        }

        /// <summary>
        /// Lazily cached delegate for tmaGetDeviceData.
        /// </summary>
        public InvokeProcedureDelegate InvokeTMAGetDeviceData
        {
            get
            {
                if (_invokeTMAGetDeviceData == null)
                { _invokeTMAGetDeviceData = new InvokeProcedureDelegate(tmaGetDeviceData); }
                return _invokeTMAGetDeviceData;
            }
        }

        /// <summary>
        /// Cache behind InvokeTMAGetDeviceData.
        /// </summary>
        private InvokeProcedureDelegate _invokeTMAGetDeviceData = null;

        /// <summary>
        /// Per-subunit TMA state filled by the procedures above. tmaGetMode sets Mode, tmaGetGain
        /// sets GainFigure, and tmaGetSupportedFunctions sets MinGain, MaxGain and GainRes. The
        /// alarms and fields lists come from the Subunit base.
        /// </summary>
        [Serializable()]
        public class TMASubunit : Subunit
        {
            /// <summary>
            /// Starts at 0. In this file it is assigned only by the copy constructor.
            /// </summary>
            public byte SupportedFunctions { get; set; } = 0;

            /// <summary>
            /// subunitNr is the text form of the subunit number, such as "2" from GetNumberSubunits
            /// or the last character of UniqueID for AISG 1.1.
            /// </summary>
            public TMASubunit(string subunitNr) : base(subunitNr)
            {
            }

            /// <summary>
            /// Accepts any Subunit. When src is a TMASubunit, the TMA fields are copied as well.
            /// Otherwise they keep their default values.
            /// </summary>
            public TMASubunit(Subunit src) : base(src)
            {
                TMASubunit tma_src = src as TMASubunit;
                if (tma_src != null)
                {
                    SupportedFunctions = tma_src.SupportedFunctions;
                    Mode = tma_src.Mode;
                    GainFigure = tma_src.GainFigure;
                    MinGain = tma_src.MinGain;
                    MaxGain = tma_src.MaxGain;
                    GainRes = tma_src.GainRes;
                }
            }

            /// <summary>
            /// The gain values are held as int, so they can store device bytes 0 to 255 or -1 after
            /// a refusal.
            /// </summary>
            public enumTMAMode Mode { get; set; }
            public int GainFigure { get; set; }
            public int MinGain { get; set; }
            public int MaxGain { get; set; }
            public int GainRes { get; set; }
        }
        // 
        // Class TMADevice Methods
        // 
        public override int connectToBus(enum3GPPRelease threeGPP = enum3GPPRelease.Release_19)
        {
            // A non-zero result from assignAddress means the device could not be addressed.
            // NotResponding is set and 1 is returned.
            NotResponding = (assignAddress() != 0);
            if (NotResponding) { return (1); }
            // Release negotiation and SNRM link setup come before GetInfo, the first procedure
            // run. A GetInfo failure triggers one full retry of this sequence.
            Negotiate3GPPRelease(threeGPP);
            SNRM();
            NotResponding = (invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != 0);

            // If the device does not respond, it may have lost its address. 
            // It is definitely better try to assign an address and connect again.
            if (NotResponding)
            {
                NotResponding = (assignAddress() != 0);
                if (NotResponding) { return (1); }
                Negotiate3GPPRelease(threeGPP);
                SNRM();
                // There is only one retry. A second failure falls through to the check below.
                NotResponding = (invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != 0);
            }

            // If the device still does not respond, return 1.
            if (NotResponding) { return (1); }

            //
            // Before we can interrogate a TMA or ATR Device we have to activate it. 
            // The same sequence is valid for a single or dual device since the Tma GetNubmerSubunits
            // will differentiate them immediately after activation.
            //
            if (AISGVersion == enumAISGVersion.enumAISG11)
            {
                // AISG 1.1 devices must be enabled first. They then get a fresh list holding a
                // single subunit whose number is the last character of UniqueID, so an ID ending
                // in "1" gives subunit "1". An empty UniqueID makes Substring throw.
                NotResponding = (invokeProcedure(InvokeEnableDevice, TIMEOUT_MSEC, null) != 0);
                if (NotResponding) { return (1); }

                Subunits = new List<TMASubunit>();
                this.Subunits.Add(new TMASubunit(UniqueID.Substring(UniqueID.Length - 1, 1)));
            }
            else
            {
                // Other versions subscribe to alarms first. GetNumberSubunits then rebuilds
                // Subunits from the count the device reports.
                NotResponding = (invokeProcedure(InvokeAlarmSubscribe, TIMEOUT_MSEC, null) != 0);
                if (NotResponding) { return (1); }
                NotResponding = (invokeProcedure(InvokeTMAGetNumberSubunits, TIMEOUT_MSEC, null) != 0);
                if (NotResponding) { return (1); }
            }                
        

            // 0 means the device is connected with Subunits filled. Every failure path above
            // returns 1 with NotResponding set to true.
            return (0);
        }

        /// <summary>
        /// Clears alarms on subunits 1 to Count in order and stops at the first failure. Subunits
        /// cleared before it stay cleared, and 1 is returned.
        /// </summary>
        public int clearAllActiveAlarms()
        {
            for (int curr_subunit = 0; curr_subunit < Subunits.Count; curr_subunit++)
            {
                // invokeProcedure gets the cached delegate, the timeout and a one-element args
                // list. Any non-zero result counts as not responding.
                NotResponding = (invokeProcedure(InvokeTMAClearActiveAlarms, TIMEOUT_MSEC, new List<object> { new tmaClearActiveAlarmsArgs(curr_subunit + 1) }) != 0);
                if (NotResponding) return (1);
            }
            return (0);
        }

        /// <summary>
        /// Refreshes the stored alarms of subunits 1 to Count in order and stops at the first
        /// failure. Subunits read before it keep their new lists.
        /// </summary>
        public int getAllActiveAlarms()
        {
            for (int curr_subunit = 0; curr_subunit < Subunits.Count; curr_subunit++)
            {
                // Each call builds a new args list holding the 1-based number of the current
                // subunit.
                NotResponding = (invokeProcedure(InvokeTMAGetActiveAlarms, TIMEOUT_MSEC, new List<object> { new tmaGetActiveAlarmsArgs(curr_subunit + 1) }) != 0);
                if (NotResponding) return (1);
            }
            return (0);
        }
    }
}
