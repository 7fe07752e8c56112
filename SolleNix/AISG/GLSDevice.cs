/*
 * Models a device on an AISG bus that holds one or more subunits with position data, and runs the
 * procedures that read its subunit count, alarms, supported functions and location. Each procedure
 * method builds an outgoing frame in the AISGComm message buffers, sends it on COMPort, then
 * decodes AISGComm.msg_in and writes what it finds into the matching GLSSubunit. All of them read
 * and update the device's SeqNo, AckNo, Busy and Disconnected state and the same AISGComm buffers,
 * so they have to run one at a time. They are reached through lazily cached delegates handed to
 * invokeProcedure, as connectToBus does. connectToBus runs the link setup and then fills Subunits,
 * which the other procedures index by subunit number minus one.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

#pragma warning disable CA2211

namespace SolleNix.AISG
{
    /// <summary>
    /// Extends Device with per-subunit state. SeqNo, AckNo, Busy, Disconnected, Address,
    /// AISGVersion and COMPort, used throughout, are not declared here and come from the base.
    /// </summary>
    [Serializable]
    public class GLSDevice : Device
    {
        /// <summary>
        /// Holds the last values one subunit reported. The position fields keep the raw 32-bit
        /// integers from the reply, and no scaling is applied here.
        /// </summary>
        [Serializable]
        public class GLSSubunit : Subunit
        {
            /// <summary>
            /// Filled only by glsGetSupportedFunctions, from the single data byte of a three-byte
            /// reply.
            /// </summary>
            public byte SupportedFunctions { get; set; } = 0;
            /// <summary>
            /// Written only when a reply carries FAIL_RETCODE and has a third byte. A later
            /// successful reply does not reset it.
            /// </summary>
            public byte FailCode { get; set; } = 0;
            public Int32 Latitude { get; set; } = 0;
            public UInt32 LatitudePrecision { get; set; } = 0;
            public Int32 Longitude { get; set; } = 0;
            public UInt32 LongitudePrecision { get; set; } = 0;
            public Int32 Altitude { get; set; } = 0;
            public UInt32 AltitudePrecision { get; set; } = 0;

            public GLSSubunit(string subunitNr) : base(subunitNr) { }
            /// <summary>
            /// Copies the extra fields only when src really is a GLSSubunit. For a plain Subunit
            /// the as-cast yields null, and these fields keep their zero defaults while base(src)
            /// still does its own copy.
            /// </summary>
            public GLSSubunit(Subunit src) : base(src)
            {
                GLSSubunit s = src as GLSSubunit;
                if (s != null)
                {
                    SupportedFunctions = s.SupportedFunctions;
                    FailCode = s.FailCode;
                    Latitude = s.Latitude;
                    LatitudePrecision = s.LatitudePrecision;
                    Longitude = s.Longitude;
                    LongitudePrecision = s.LongitudePrecision;
                    Altitude = s.Altitude;
                    AltitudePrecision = s.AltitudePrecision;
                }
            }
        }

        private IList<GLSSubunit> _subunits;
        /// <summary>
        /// Every procedure below reads Subunits[subunitNr - 1], so position i must hold subunit i +
        /// 1. glsGetNumberSubunits builds the list in that order, and a list assigned through the
        /// setter has to keep it.
        /// </summary>
        public IList<GLSSubunit> Subunits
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
        /// The device starts with no subunits. connectToBus and glsGetNumberSubunits fill the list
        /// later.
        /// </summary>
        public GLSDevice(string deviceID, byte address) : base(deviceID, address)
        {
            UniqueID = deviceID;
            Address = address;
            DeviceType = enumDeviceType.enumGLSDevice;
            Subunits = new List<GLSSubunit>();
            Subunits.Clear();
        }

        /// <summary>
        /// The copy keeps the ID, address and subunits of the source. The link counters come only
        /// from the base constructor.
        /// </summary>
        public GLSDevice(GLSDevice src_device) : base(src_device.UniqueID, src_device.Address)
        {
            DeviceType = enumDeviceType.enumGLSDevice;
            Subunits = new List<GLSSubunit>();
            Subunits.Clear();
            // Each subunit goes through GLSSubunit(Subunit), so the new device gets its own
            // subunit objects instead of sharing the source's.
            foreach (GLSSubunit subunit in src_device.Subunits)
            {
                Subunits.Add(new GLSSubunit(subunit));
            }
        }

        /************************** SEND FUNCTIONS TO DEVICE **************************/
        #region SendFunctionsToDevice

        private InvokeProcedureDelegate _invokeGLSGetNumberSubunits = null;
        /// <summary>
        /// These fields cache the delegates handed out by the Invoke properties below. Repeated
        /// reads therefore return the same delegate instance.
        /// </summary>
        private InvokeProcedureDelegate _invokeGLSGetActiveAlarms = null;
        private InvokeProcedureDelegate _invokeGLSClearActiveAlarms = null;
        private InvokeProcedureDelegate _invokeGLSGetSupportedFunctions = null;
        private InvokeProcedureDelegate _invokeGLSGetDeviceData = null;

        /**************************** AISG COMMANDS *********************************/
        private InvokeProcedure.enumRetVal glsGetNumberSubunits(List<Object> args)
        {
            // A device already marked disconnected is not sent anything.
            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }
            // If the last exchange left the device busy, the command is not repeated. A
            // receive-ready S-frame is sent instead, and SeqNo stays put so that it still matches
            // the pending request. Only a fresh I-frame takes the next sequence number.
            if (!Busy)
            {
                // Sequence numbers wrap modulo 8, so 6 becomes 7 and 7 becomes 0.
                SeqNo = (byte)((SeqNo + 1) & 0x7);
                AISGComm.msg_out.frameType = AISGComm.FrameType.I_FRAME;
                // Starts the payload with procedure code 0x79 for the current AISG version. Unlike
                // the other procedures, this one sends no subunit number.
                AISGComm.aisgMsgOutAddEp(0x79, AISGVersion);
            }
            else
            {
                AISGComm.msg_out.frameType = AISGComm.FrameType.S_FRAME_RR;
            }
            // The header is filled for both frame kinds, and pf = 1 sets the poll bit so that the
            // device answers.
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;

            // parameters gets a new empty Identifier before every send, so it does not carry over
            // what an earlier procedure set.
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);

            // With no reply or a garbled reply, nothing is decoded and the call ends in
            // invalid_response. Busy and AckNo stay as they were, though an I-frame send has
            // already advanced SeqNo.
            if ((!AISGComm.aisg_no_reply) && (!AISGComm.messageGarbled)) // after send command to device
            {
                if (AISGComm.msg_in.frameType == AISGComm.FrameType.I_FRAME)
                {
                    // The decode result is tested twice: first for a clean decode addressed to
                    // this device, then for the busy case. The second test also runs when the
                    // first passed but the payload led to no return.
                    Int32 error = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(error, AISGComm.DecodeMsgInAndCheckAddressNotError))
                    {
                        // A good I-frame moves AckNo on modulo 8, clears Busy and restarts the
                        // poll stopwatch before the payload is examined. These updates stand even
                        // when the payload then turns out unusable.
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = false;
                        PollStopWatch.Restart();

                        if (AISGComm.msg_in.payload.Length > 0)
                        {
                            // A reply of 0 followed by a count rebuilds the list from scratch. A
                            // count of 3 gives subunits "1", "2" and "3" at indexes 0 to 2, and a
                            // count of 0 leaves the list empty but still returns no_error. The
                            // count is one byte, so at most 255 subunits can be created.
                            if (AISGComm.msg_in.payload[0] == 0 && AISGComm.msg_in.payload.Length > 1)
                            {
                                Subunits.Clear();
                                for (Int32 i = 0; i < AISGComm.msg_in.payload[1]; i++)
                                {
                                    Subunits.Add(new GLSSubunit((i + 1).ToString()));
                                }
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[0] == (byte)AISGComm.OpCode.FAIL_RETCODE)
                                return InvokeProcedure.enumRetVal.fail_retcode;
                        }
                    }
                    // When the decode result passes this second check, the frame is acknowledged
                    // and Busy is set. The next call then sends an RR poll instead of the command.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(error, AISGComm.IsNotAddressNotFoundOrNotBusy))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == AISGComm.FrameType.S_FRAME_RR)
                {
                    // An RR reply counts as busy only when its ackNo is one past SeqNo; for
                    // example, SeqNo 7 needs ackNo 0. Any other RR falls through to
                    // invalid_response.
                    if ((byte)((SeqNo + 1) & 0x7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
            }
            // Every path that did not return above ends here, including a DM frame, which this
            // procedure does not test for.
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Creates the delegate on first read and returns the cached one afterwards.
        /// </summary>
        public InvokeProcedureDelegate InvokeGLSGetNumberSubunits
        {
            get
            {
                if (_invokeGLSGetNumberSubunits == null)
                {
                    _invokeGLSGetNumberSubunits = glsGetNumberSubunits;
                }
                return _invokeGLSGetNumberSubunits;
            }
        }

        /// <summary>
        /// Carries the 1-based subunit number. It is sent as one byte and used as
        /// Subunits[subunitNr - 1], so it must lie between 1 and Subunits.Count.
        /// </summary>
        public class glsGetActiveAlarmsArgs
        {
            public int subunitNr { get; set; }
            public glsGetActiveAlarmsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }
        /// <summary>
        /// Reads the active alarm codes of one subunit with procedure code 0x78. args[0] must be a
        /// glsGetActiveAlarmsArgs, or the cast throws before anything is sent.
        /// </summary>
        private InvokeProcedure.enumRetVal glsGetActiveAlarms(List<Object> args)
        {
            glsGetActiveAlarmsArgs arg = (glsGetActiveAlarmsArgs)args[0];

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x7);
                AISGComm.msg_out.frameType = AISGComm.FrameType.I_FRAME;
                AISGComm.aisgMsgOutAddEp(0x78, AISGVersion);
                // The subunit number follows the procedure code as a single octet.
                AISGComm.aisgMsgOutAddOctet((byte)arg.subunitNr, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = AISGComm.FrameType.S_FRAME_RR;
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;

            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 300);

            if ((!AISGComm.aisg_no_reply) && (!AISGComm.messageGarbled)) // after send command to device
            {
                if (AISGComm.msg_in.frameType == AISGComm.FrameType.I_FRAME)
                {
                    Int32 error = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(error, AISGComm.DecodeMsgInAndCheckAddressNotError))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = false;
                        PollStopWatch.Restart();

                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            // The reply echoes the subunit number in byte 0 and carries a return
                            // code in byte 1. A reply that names another subunit is not stored and
                            // falls through to the busy check.
                            if (AISGComm.msg_in.payload[0] == arg.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0)
                                {
                                    // The alarm list is cleared before parsing. A two-byte reply
                                    // such as 1, 0 therefore leaves subunit 1 with no alarms.
                                    Subunits[arg.subunitNr - 1].alarms.Clear();
                                    for (int i = 2; i < AISGComm.msg_in.payload.Length; i++)
                                    {
                                        // Only these five codes are accepted. Because the list was
                                        // already cleared, an unknown byte stops parsing with the
                                        // earlier codes kept: the payload 1, 0, 0x1f, 0x99 leaves
                                        // just 0x1f and returns invalid_response.
                                        if (AISGComm.msg_in.payload[i] == 0x1f ||
                                            AISGComm.msg_in.payload[i] == 0x1b ||
                                            AISGComm.msg_in.payload[i] == 0x0f ||
                                            AISGComm.msg_in.payload[i] == 0x0e ||
                                            AISGComm.msg_in.payload[i] == 0x1a)
                                            Subunits[arg.subunitNr - 1].alarms.Add(AISGComm.msg_in.payload[i]);
                                        else
                                            return InvokeProcedure.enumRetVal.invalid_response;
                                    }
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)AISGComm.OpCode.FAIL_RETCODE)
                                {
                                    // The fail code is stored only when a third byte is present.
                                    // fail_retcode is returned either way.
                                    if (AISGComm.msg_in.payload.Length > 2)
                                        Subunits[arg.subunitNr - 1].FailCode = AISGComm.msg_in.payload[2];
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(error, AISGComm.IsNotAddressNotFoundOrNotBusy))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == AISGComm.FrameType.S_FRAME_RR)
                {
                    if ((byte)((SeqNo + 1) & 0x7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == AISGComm.FrameType.S_FRAME_DM)
                {
                    // A DM reply marks the device disconnected. Every later procedure call then
                    // returns disconnected at once without sending.
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        public InvokeProcedureDelegate InvokeGLSGetActiveAlarms
        {
            get
            {
                if (_invokeGLSGetActiveAlarms == null)
                {
                    _invokeGLSGetActiveAlarms = glsGetActiveAlarms;
                }
                return _invokeGLSGetActiveAlarms;
            }
        }

        public class glsClearActiveAlarmsArgs
        {
            public int subunitNr { get; set; }
            public glsClearActiveAlarmsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }
        /// <summary>
        /// Asks the device to clear one subunit's active alarms with procedure code 0x77, and
        /// clears the local list once the device confirms. The argument rules are the same as for
        /// glsGetActiveAlarms.
        /// </summary>
        private InvokeProcedure.enumRetVal glsClearActiveAlarms(List<Object> args)
        {
            glsClearActiveAlarmsArgs arg = (glsClearActiveAlarmsArgs)args[0];

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x7);
                AISGComm.msg_out.frameType = AISGComm.FrameType.I_FRAME;
                AISGComm.aisgMsgOutAddEp(0x77, AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)arg.subunitNr, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = AISGComm.FrameType.S_FRAME_RR;
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;

            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 200);

            if ((!AISGComm.aisg_no_reply) && (!AISGComm.messageGarbled)) // after send command to device
            {
                if (AISGComm.msg_in.frameType == AISGComm.FrameType.I_FRAME)
                {
                    Int32 error = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(error, AISGComm.DecodeMsgInAndCheckAddressNotError))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = false;
                        PollStopWatch.Restart();

                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == arg.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0)
                                {
                                    // The local alarms are cleared only after return code 0. On a
                                    // failure they keep the values last read.
                                    Subunits[arg.subunitNr - 1].alarms.Clear();
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)AISGComm.OpCode.FAIL_RETCODE)
                                {
                                    if (AISGComm.msg_in.payload.Length > 2)
                                        Subunits[arg.subunitNr - 1].FailCode = AISGComm.msg_in.payload[2];
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(error, AISGComm.IsNotAddressNotFoundOrNotBusy))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == AISGComm.FrameType.S_FRAME_RR)
                {
                    if ((byte)((SeqNo + 1) & 0x7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == AISGComm.FrameType.S_FRAME_DM)
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        public InvokeProcedureDelegate InvokeGLSClearActiveAlarms
        {
            get
            {
                if (_invokeGLSClearActiveAlarms == null)
                {
                    _invokeGLSClearActiveAlarms = glsClearActiveAlarms;
                }
                return _invokeGLSClearActiveAlarms;
            }
        }

        public class glsGetSupportedFunctionsArgs
        {
            public int subunitNr { get; set; }
            public glsGetSupportedFunctionsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }
        /// <summary>
        /// Reads one subunit's supported-functions byte with procedure code 0x7A, using the same
        /// frame handling as the other procedures.
        /// </summary>
        private InvokeProcedure.enumRetVal glsGetSupportedFunctions(List<Object> args)
        {
            glsGetSupportedFunctionsArgs arg = (glsGetSupportedFunctionsArgs)args[0];

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x7);
                AISGComm.msg_out.frameType = AISGComm.FrameType.I_FRAME;
                AISGComm.aisgMsgOutAddEp(0x7A, AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)arg.subunitNr, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = AISGComm.FrameType.S_FRAME_RR;
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;

            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 300);

            if ((!AISGComm.aisg_no_reply) && (!AISGComm.messageGarbled)) // after send command to device
            {
                if (AISGComm.msg_in.frameType == AISGComm.FrameType.I_FRAME)
                {
                    Int32 error = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(error, AISGComm.DecodeMsgInAndCheckAddressNotError))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = false;
                        PollStopWatch.Restart();

                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == arg.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0)
                                {
                                    // Success needs exactly three bytes. Any other length with
                                    // code 0 stores nothing and goes on to the busy check or to
                                    // invalid_response.
                                    if (AISGComm.msg_in.payload.Length == 3)
                                    {
                                        Subunits[arg.subunitNr - 1].SupportedFunctions = AISGComm.msg_in.payload[2];
                                        return InvokeProcedure.enumRetVal.no_error;
                                    }
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)AISGComm.OpCode.FAIL_RETCODE)
                                {
                                    if (AISGComm.msg_in.payload.Length > 2)
                                        Subunits[arg.subunitNr - 1].FailCode = AISGComm.msg_in.payload[2];
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(error, AISGComm.IsNotAddressNotFoundOrNotBusy))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == AISGComm.FrameType.S_FRAME_RR)
                {
                    if ((byte)((SeqNo + 1) & 0x7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == AISGComm.FrameType.S_FRAME_DM)
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        public InvokeProcedureDelegate InvokeGLSGetSupportedFunctions
        {
            get
            {
                if (_invokeGLSGetSupportedFunctions == null)
                {
                    _invokeGLSGetSupportedFunctions = glsGetSupportedFunctions;
                }
                return _invokeGLSGetSupportedFunctions;
            }
        }

        // 0xAB, 0xAD
        public class glsGetDeviceDataArgs
        {
            /// <summary>
            /// command is sent unchanged as the procedure code. The switch below parses replies
            /// only for 0xAB and 0xAD, so any other code stores nothing even when the reply
            /// succeeds.
            /// </summary>
            public int subunitNr { get; set; }
            public byte command { get; set; }
            public glsGetDeviceDataArgs(int subunitNr, byte command)
            {
                this.subunitNr = subunitNr;
                this.command = command;
            }
        }
        /// <summary>
        /// Reads position data for one subunit, with the procedure code taken from the argument
        /// instead of being fixed.
        /// </summary>
        private InvokeProcedure.enumRetVal glsGetDeviceData(List<Object> args)
        {
            glsGetDeviceDataArgs arg = (glsGetDeviceDataArgs)args[0];

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x7);
                AISGComm.msg_out.frameType = AISGComm.FrameType.I_FRAME;
                AISGComm.aisgMsgOutAddEp(arg.command, AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)arg.subunitNr, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = AISGComm.FrameType.S_FRAME_RR;
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;

            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);

            if ((!AISGComm.aisg_no_reply) && (!AISGComm.messageGarbled)) // after send command to device
            {
                if (AISGComm.msg_in.frameType == AISGComm.FrameType.I_FRAME)
                {
                    Int32 error = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(error, AISGComm.DecodeMsgInAndCheckAddressNotError))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = false;
                        PollStopWatch.Restart();

                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == arg.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0)
                                {
                                    // index starts after the subunit byte and the return-code
                                    // byte, and each 4-byte field moves it on by four.
                                    Int32 index = 2;
                                    byte[] tmp = new byte[0];
                                    switch (arg.command)
                                    {
                                        case 0xAB:
                                            // 0xAB needs 16 data bytes after the two header bytes,
                                            // so the payload must be at least 18 bytes long. A
                                            // shorter payload breaks out of the switch without
                                            // touching the subunit, and extra bytes are ignored.
                                            if (AISGComm.msg_in.payload.Length < index + 16)
                                                break;
                                            // BitConverter uses the machine's byte order. On a
                                            // little-endian host the bytes 0x10, 0, 0, 0 give 16.
                                            tmp = new byte[] { AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++] };
                                            Subunits[arg.subunitNr - 1].Latitude = BitConverter.ToInt32(tmp, 0);
                                            tmp = new byte[] { AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++] };
                                            Subunits[arg.subunitNr - 1].LatitudePrecision = BitConverter.ToUInt32(tmp, 0);
                                            tmp = new byte[] { AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++] };
                                            Subunits[arg.subunitNr - 1].Longitude = BitConverter.ToInt32(tmp, 0);
                                            tmp = new byte[] { AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++] };
                                            Subunits[arg.subunitNr - 1].LongitudePrecision = BitConverter.ToUInt32(tmp, 0);
                                            return InvokeProcedure.enumRetVal.no_error;
                                        case 0xAD:
                                            // 0xAD needs 8 data bytes, so the payload must be at
                                            // least 10 bytes long, and it fills only Altitude and
                                            // AltitudePrecision.
                                            if (AISGComm.msg_in.payload.Length < index + 8)
                                                break;
                                            tmp = new byte[] { AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++] };
                                            Subunits[arg.subunitNr - 1].Altitude = BitConverter.ToInt32(tmp, 0);
                                            tmp = new byte[] { AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++] };
                                            Subunits[arg.subunitNr - 1].AltitudePrecision = BitConverter.ToUInt32(tmp, 0);
                                            return InvokeProcedure.enumRetVal.no_error;
                                    }
                                }
                                else if (AISGComm.msg_in.payload[1] == 0xb)
                                {
                                    // Here a return code of 0xb gives fail_retcode, and no
                                    // FailCode is stored.
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(error, AISGComm.IsNotAddressNotFoundOrNotBusy))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == AISGComm.FrameType.S_FRAME_RR)
                {
                    if ((byte)((SeqNo + 1) & 0x7) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == AISGComm.FrameType.S_FRAME_DM)
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        public InvokeProcedureDelegate InvokeGLSGetDeviceData
        {
            get
            {
                if (_invokeGLSGetDeviceData == null)
                {
                    _invokeGLSGetDeviceData = glsGetDeviceData;
                }
                return _invokeGLSGetDeviceData;
            }
        }
        #endregion

        /// <summary>
        /// Brings the device onto the bus and returns 0 on success or 1 on failure, with
        /// NotResponding holding the same outcome. Address assignment, release negotiation, SNRM
        /// and GetInfo run in that order.
        /// </summary>
        public override int connectToBus(enum3GPPRelease threeGPP = enum3GPPRelease.Release_19)
        {
            NotResponding = (assignAddress() != 0);
            if (NotResponding) return (1);

            Negotiate3GPPRelease(threeGPP);
            SNRM();

            NotResponding = (invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != InvokeProcedure.enumRetVal.no_error);
            // If GetInfo fails, the whole sequence from address assignment onward runs once more
            // before the method gives up.
            if (NotResponding)
            {
                NotResponding = (assignAddress() != 0);
                if (NotResponding) return (1);
                Negotiate3GPPRelease(threeGPP);
                SNRM();
                NotResponding = (invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != InvokeProcedure.enumRetVal.no_error);
            }
            if (NotResponding) return (1);

            // An AISG 1.1 device is enabled and given one subunit named by the last character of
            // UniqueID. An ID ending in "2" gives subunit "2" at index 0. UniqueID must not be
            // empty, or Substring throws.
            if (AISGVersion == enumAISGVersion.enumAISG11)
            {
                NotResponding = (invokeProcedure(InvokeEnableDevice, TIMEOUT_MSEC, null) != InvokeProcedure.enumRetVal.no_error);
                if (NotResponding) return (1);
                Subunits = new List<GLSSubunit>();
                Subunits.Add(new GLSSubunit(UniqueID.Substring(UniqueID.Length - 1, 1)));
            }
            else
            {
                // Any other version subscribes to alarms first and then asks for the subunit
                // count, and that reply rebuilds Subunits.
                NotResponding = (invokeProcedure(InvokeAlarmSubscribe, TIMEOUT_MSEC, null) != InvokeProcedure.enumRetVal.no_error);
                if (NotResponding) return (1);

                NotResponding = (invokeProcedure(InvokeGLSGetNumberSubunits, TIMEOUT_MSEC, null) != InvokeProcedure.enumRetVal.no_error);
                if (NotResponding) return (1);
            }
            return (0);
        }
    }
}

#pragma warning restore CA2211
