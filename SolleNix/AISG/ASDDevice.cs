/*
 * Models one bus device and its numbered subunits, and runs its procedures over a serial bus. Each
 * private procedure method builds one outgoing frame in AISGComm's output buffer, sends it, and
 * reads the reply from AISGComm's input buffer. It updates this object's SeqNo, AckNo, Busy and
 * Disconnected state, and the matching Subunits entry. The procedures are reached through lazily
 * created delegate properties, which the base class's invokeProcedure runs with a timeout.
 * connectToBus orders the setup steps and ends by filling Subunits. The per-subunit procedures
 * take 1-based subunit numbers, so they depend on that list being filled first.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SolleNix.AISG
{
    [Serializable]
    public class ASDDevice : Device
    {
        /// <summary>
        /// Holds one entry per subunit, and entry k-1 belongs to subunit number k. The procedure
        /// methods write their decoded results into these entries in place. The subunit count
        /// procedure and connectToBus replace or refill the whole list.
        /// </summary>
        IList<ASDSubunit> _subunits;
        public IList<ASDSubunit> Subunits { get { return _subunits; } set { _subunits = value; } }
        
        /// <summary>
        /// Each delegate field stays null until its property is first read. After that the same
        /// delegate instance is returned on every read.
        /// </summary>
        private Device.InvokeProcedureDelegate _invokeASDGetNumberSubunits = null;
        private Device.InvokeProcedureDelegate _invokeASDGetActiveAlarms = null;
        private Device.InvokeProcedureDelegate _invokeASDClearActiveAlarms = null;
        private Device.InvokeProcedureDelegate _invokeASDGetSupportedFunctions = null;
        private Device.InvokeProcedureDelegate _invokeASDCalibrate = null;
        private Device.InvokeProcedureDelegate _invokeASDGetDeviceData = null;

        /// <summary>
        /// Sets UniqueID and Address again after the base constructor and fixes the device type.
        /// The device starts with an empty subunit list until connectToBus or the subunit count
        /// procedure fills it.
        /// </summary>
        public ASDDevice(string deviceID, byte address) : base(deviceID, address)
        {
            UniqueID = deviceID;
            Address = address;
            DeviceType = enumDeviceType.enumASDDevice;
            Subunits = new List<ASDSubunit>();
            Subunits.Clear();
        }
        /// <summary>
        /// Copies identity and subunits from another device. Each subunit is rebuilt through the
        /// ASDSubunit copy constructor, so the new device shares no subunit objects with the
        /// source. Sequence, ack and busy state are not taken from src_device here.
        /// </summary>
        public ASDDevice(ASDDevice src_device) : base(src_device.UniqueID, src_device.Address)
        {
            DeviceType = enumDeviceType.enumASDDevice;
            Subunits = new List<ASDSubunit>();
            Subunits.Clear();

            foreach (ASDSubunit src_subunit in src_device.Subunits)
            {
                Subunits.Add(new ASDSubunit(src_subunit));
            }
        }
        /// <summary>
        /// Per-subunit values filled from device replies. Tilt and roll values are signed 16-bit
        /// and decoded with BitConverter.ToInt16. Azimuth values are unsigned 16-bit and decoded
        /// with ToUInt16. SupportedFunctions is stored as the raw byte from the reply.
        /// </summary>
        [Serializable]
        public class ASDSubunit : Subunit
        {
            /// <summary>
            /// Every value starts at 0 and keeps it until a matching asdGetDeviceData or
            /// asdGetSupportedFunctions call succeeds for this subunit. A 0 can therefore mean "not
            /// read yet" as well as a real zero.
            /// </summary>
            public Byte SupportedFunctions { get; set; } = 0;
            public Byte FailCode { get; set; } = 0;
            public Int16 TargetMechanicalTilt { get; set; } = 0;
            public Int16 CalculatedTilt { get; set; } = 0;
            public UInt16 TiltPrecision { get; set; } = 0;
            public Int16 LowestCalculatedTilt { get; set; } = 0;
            public Int16 HighestCalculatedTilt { get; set; } = 0;
            public Int16 MechTiltThresholdsUpper { get; set; } = 0;
            public Int16 MechTiltThresholdsLower { get; set; } = 0;
            public UInt16 TargetMechanicalAzimuth { get; set; } = 0;
            public UInt16 CalculatedAzimuth { get; set; } = 0;
            public UInt16 AzimuthPrecision { get; set; } = 0;
            public UInt16 LowestCalculatedAzimuth { get; set; } = 0;
            public UInt16 HighestCalculatedAzimuth { get; set; } = 0;
            public UInt16 MechAzimuthThresholdsUpper { get; set; } = 0;
            public UInt16 MechAzimuthThresholdsLower { get; set; } = 0;
            public Int16 TargetMechanicalRoll { get; set; } = 0;
            public Int16 CalculatedRoll { get; set; } = 0;
            public UInt16 RollPrecision { get; set; } = 0;
            public Int16 LowestCalculatedRoll { get; set; } = 0;
            public Int16 HighestCalculatedRoll { get; set; } = 0;
            public Int16 MechRollThresholdsUpper { get; set; } = 0;
            public Int16 MechRollThresholdsLower { get; set; } = 0;
 
            /// <summary>
            /// subunitNr is the subunit's number as text. asdGetNumberSubunits passes "1", "2", and
            /// so on.
            /// </summary>
            public ASDSubunit(string subunitNr) : base (subunitNr) { }
            /// <summary>
            /// Copies the base part through base(src). The ASD-specific values are copied only when
            /// src really is an ASDSubunit. For a plain Subunit the cast gives null, the method
            /// returns early, and every ASD value stays 0.
            /// </summary>
            public ASDSubunit(Subunit src) : base(src)
            {
                ASDSubunit s = src as ASDSubunit;
                if (s == null)
                    return;
                SupportedFunctions = s.SupportedFunctions;
                FailCode = s.FailCode;
                TargetMechanicalTilt = s.TargetMechanicalTilt;
                CalculatedTilt = s.CalculatedTilt;
                TiltPrecision = s.TiltPrecision;
                LowestCalculatedTilt = s.LowestCalculatedTilt;
                HighestCalculatedTilt = s.HighestCalculatedTilt;
                MechTiltThresholdsUpper = s.MechTiltThresholdsUpper;
                MechTiltThresholdsLower = s.MechTiltThresholdsLower;
                TargetMechanicalAzimuth = s.TargetMechanicalAzimuth;
                CalculatedAzimuth = s.CalculatedAzimuth;
                AzimuthPrecision = s.AzimuthPrecision;
                LowestCalculatedAzimuth = s.LowestCalculatedAzimuth;
                HighestCalculatedAzimuth = s.HighestCalculatedAzimuth;
                MechAzimuthThresholdsUpper = s.MechAzimuthThresholdsUpper;
                MechAzimuthThresholdsLower = s.MechAzimuthThresholdsLower;
                TargetMechanicalRoll = s.TargetMechanicalRoll;
                CalculatedRoll = s.CalculatedRoll;
                RollPrecision = s.RollPrecision;
                LowestCalculatedRoll = s.LowestCalculatedRoll;
                HighestCalculatedRoll = s.HighestCalculatedRoll;
                MechRollThresholdsUpper = s.MechRollThresholdsUpper;
                MechRollThresholdsLower = s.MechRollThresholdsLower;
            }
        }
        #region  GetNumberSubunits
        /// <summary>
        /// Asks the device how many subunits it has and rebuilds Subunits from the answer. This
        /// procedure sends no subunit number, only the procedure code and the AISG version. Unlike
        /// the other procedures it has no branch for a disconnect frame, so such a reply ends as
        /// invalid_response.
        /// </summary>
        private InvokeProcedure.enumRetVal asdGetNumberSubunits(List<object> args)
        {
            // Returns before touching the bus or any shared buffer once the device has been marked
            // disconnected.
            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            // When not busy, a new information frame with the request is built. When busy, the
            // previous request is still pending, so only a receive-ready frame is sent and SeqNo
            // is left unchanged.
            if (!Busy)
            {
                // Sequence numbers live in 3 bits. Adding 1 and masking with 7 wraps them, for
                // example 6 becomes 7 and 7 becomes 0.
                SeqNo = (byte)((SeqNo + 1) & 7);

                AISGComm.msg_out.frameType = (byte)AISGComm.frameTypes.enumInfo;

                AISGComm.aisgMsgOutAddEp(
                    121,
                    AISGVersion);
            }
            else
                AISGComm.msg_out.frameType = (byte)AISGComm.frameTypes.enumReceiveReady;
            // These header fields are set on both paths, so a receive-ready frame carries the same
            // address, sequence number and ack number as the information frame it follows up.
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            // The poll bit is set on every frame sent here, which asks the device to answer this
            // frame.
            AISGComm.msg_out.pf = (byte)AISGComm.poll.enumPFBitSetByMaster;

            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // The send fills AISGComm.msg_in, aisg_no_reply and messageGarbled, and all the checks
            // below read those. Another exchange on the same AISGComm before this method finishes
            // would overwrite them.
            AISGComm.SendMsgWithTimeOut(COMPort, 500);

            // With no reply or a garbled one, nothing is changed and the method falls through to
            // invalid_response. Busy keeps its value, so the next call repeats the same kind of
            // frame.
            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumInfo)
                {
                    // decodeMsgIn is given this device and its result code is tested twice: first
                    // for the no-error case, then for the transient case.
                    int result = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, (int)AISGComm.DecodeMsgInErrors.NoError))
                    {
                        // An accepted information frame advances AckNo modulo 8 and clears Busy,
                        // so the next procedure call starts a new request. PollStopWatch is
                        // restarted on every accepted reply.
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();

                        // payload[0] is the return code, and 0x00 is handled as success. On
                        // success payload[1] is the subunit count, so a success reply needs at
                        // least two bytes.
                        if (AISGComm.msg_in.payload.Length != 0)
                        {
                            if (AISGComm.msg_in.payload[0] == 0x00)
                            {
                                // The old list is dropped and rebuilt from the count. For example,
                                // a payload of { 0x00, 0x03 } gives three fresh subunits named
                                // "1", "2" and "3", with all values at 0.
                                Subunits.Clear();

                                for (int i = 0; i < AISGComm.msg_in.payload[1]; i++)
                                {
                                    Subunits.Add(new ASDSubunit((i + 1).ToString()));
                                }
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[0] == 0x0B)
                            {
                                // A return code of 0x0B maps to fail_retcode. Any other non-zero
                                // code falls through to the transient check and then to
                                // invalid_response.
                                return InvokeProcedure.enumRetVal.fail_retcode;
                            }
                        }
                    }

                    // A transient decode result still counts the frame as received, so AckNo
                    // advances. Busy is set so the next call sends a receive-ready frame instead
                    // of a new request.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, (int)AISGComm.DecodeMsgInErrors.ErrorTransient))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumReceiveReady)
                {
                    // A receive-ready reply counts as busy only when its ack number is one past
                    // our SeqNo modulo 8. For example, with SeqNo 7 the device must send ack 0.
                    // Any other ack number ends as invalid_response.
                    if ((((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo))
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Hands out the cached delegate for the subunit count procedure, which takes no arguments
        /// from the list.
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeASDGetNumberSubunits
        {
            get
            {
                if (_invokeASDGetNumberSubunits == null)
                {
                    _invokeASDGetNumberSubunits = new Device.InvokeProcedureDelegate(asdGetNumberSubunits);
                }
                return _invokeASDGetNumberSubunits;
            }
        }
        #endregion
        #region  ASDGetActiveAlarm
        /// <summary>
        /// Argument wrapper passed as args[0]. subunitNr is 1-based and must match an existing
        /// Subunits entry. When it is sent it is cast to byte, so values above 255 wrap, for
        /// example 256 is sent as 0.
        /// </summary>
        public class asdGetActiveAlarmsArgs
        {
            public int subunitNr { get; set; }
            public asdGetActiveAlarmsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }
        /// <summary>
        /// Reads the active alarm codes of one subunit into that subunit's alarms list. args must
        /// hold an asdGetActiveAlarmsArgs at index 0, or the cast throws before any bus traffic.
        /// </summary>
        private InvokeProcedure.enumRetVal asdGetActiveAlarms(List<object> args)
        {
            asdGetActiveAlarmsArgs myArgs = (asdGetActiveAlarmsArgs)args[0];

            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);

                AISGComm.msg_out.frameType = (byte)AISGComm.frameTypes.enumInfo;

                AISGComm.aisgMsgOutAddEp(
                    120,
                    AISGVersion);
                // The subunit number follows the procedure code as a single octet, so the device's
                // reply can be matched against it below.
                AISGComm.aisgMsgOutAddOctet((byte)myArgs.subunitNr, (byte)AISGComm.OctetCode.enumOctetString);
            }
            else
                AISGComm.msg_out.frameType = (byte)AISGComm.frameTypes.enumReceiveReady;
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = (byte)AISGComm.poll.enumPFBitSetByMaster;

            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            // This procedure waits with 300 where the subunit count procedure uses 500.
            AISGComm.SendMsgWithTimeOut(COMPort, 300);

            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumInfo)
                {
                    int result = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, (int)AISGComm.DecodeMsgInErrors.NoError))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();

                        // The reply layout is payload[0] as the echoed subunit number, payload[1]
                        // as the return code, and any further bytes as alarm codes. A reply for a
                        // different subunit is not applied.
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0x00)
                                {
                                    // The list is cleared before it is filled. A success reply
                                    // with exactly two bytes therefore leaves the subunit with no
                                    // alarms.
                                    Subunits[myArgs.subunitNr - 1].alarms.Clear();
                                    for (int i = 2; i < AISGComm.msg_in.payload.Length; i++)
                                    {
                                        // Each alarm byte must be one of five AOCode values. The
                                        // first byte outside that set stops the loop with
                                        // invalid_response, and the alarms added before it stay in
                                        // the list.
                                        if ((AISGComm.msg_in.payload[i] != (byte)AISGComm.AOCode.enumVSWRError) &&
                                            (AISGComm.msg_in.payload[i] != (byte)AISGComm.AOCode.enumTemperatureCompenstationError) &&
                                            (AISGComm.msg_in.payload[i] != (byte)AISGComm.AOCode.enumTiltError) &&
                                            (AISGComm.msg_in.payload[i] != (byte)AISGComm.AOCode.enumMotorCurrentError) &&
                                            (AISGComm.msg_in.payload[i] != (byte)AISGComm.AOCode.enumVoltageError) )
                                        {
                                            return InvokeProcedure.enumRetVal.invalid_response;
                                        }
                                        // For example, a payload of { 2, 0x00, a, b } with
                                        // accepted codes a and b leaves Subunits[1].alarms holding
                                        // a then b.
                                        Subunits[myArgs.subunitNr - 1].alarms.Add(AISGComm.msg_in.payload[i]);
                                    }
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == 0x0B)
                                {
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }

                    // Reached both for transient results and when a no-error reply did not match
                    // the expected subunit or return code. In the second case the transient test
                    // decides whether it ends as busy or as invalid_response.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, (int)AISGComm.DecodeMsgInErrors.ErrorTransient))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumReceiveReady)
                {
                    if ((((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo))
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumDisconnect)
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }

            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Hands out the cached delegate for the active alarm procedure. Callers must put an
        /// asdGetActiveAlarmsArgs at args[0].
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeASDGetActiveAlarms
        {
            get
            {
                if (_invokeASDGetActiveAlarms == null)
                {
                    _invokeASDGetActiveAlarms = new Device.InvokeProcedureDelegate(asdGetActiveAlarms);
                }
                return _invokeASDGetActiveAlarms;
            }
        }
        #endregion
        #region  ASDClearActiveAlarm
        /// <summary>
        /// Argument wrapper for clearing alarms. subunitNr is 1-based and is sent as a single byte.
        /// </summary>
        public class asdClearActiveAlarmsArgs
        {
            public int subunitNr { get; set; }
            public asdClearActiveAlarmsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }

        /// <summary>
        /// Asks the device to clear the active alarms of one subunit. On success it also empties
        /// that subunit's local alarms list, so the cached list matches the device.
        /// </summary>
        private InvokeProcedure.enumRetVal asdClearActiveAlarms(List<object> args)
        {
            asdClearActiveAlarmsArgs myArgs = (asdClearActiveAlarmsArgs)args[0];

            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);

                AISGComm.msg_out.frameType = (byte)AISGComm.frameTypes.enumInfo;

                AISGComm.aisgMsgOutAddEp(
                    119,
                    AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)myArgs.subunitNr, (byte)AISGComm.OctetCode.enumOctetString);
            }
            else
                AISGComm.msg_out.frameType = (byte)AISGComm.frameTypes.enumReceiveReady;
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = (byte)AISGComm.poll.enumPFBitSetByMaster;

            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            // The clear request uses the shortest wait value in this class, 200.
            AISGComm.SendMsgWithTimeOut(COMPort, 200);

            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumInfo)
                {
                    int result = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, (int)AISGComm.DecodeMsgInErrors.NoError))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();

                        // Only the echoed subunit number and the return code are checked. Any
                        // bytes after the first two are ignored.
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0x00)
                                {
                                    // Subunits is indexed by subunitNr - 1. Subunit 1 is entry 0,
                                    // so the list must already hold that subunit.
                                    Subunits[myArgs.subunitNr - 1].alarms.Clear();
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == 0x0B)
                                {
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }

                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, (int)AISGComm.DecodeMsgInErrors.ErrorTransient))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumReceiveReady)
                {
                    if ((((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo))
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumDisconnect)
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }

            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Hands out the cached delegate for the alarm clear procedure. Callers must put an
        /// asdClearActiveAlarmsArgs at args[0].
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeASDClearActiveAlarms
        {
            get
            {
                if (_invokeASDClearActiveAlarms == null)
                {
                    _invokeASDClearActiveAlarms = new Device.InvokeProcedureDelegate(asdClearActiveAlarms);
                }
                return _invokeASDClearActiveAlarms;
            }
        }
        #endregion
        #region  ASDGetSupportedFunctions
        /// <summary>
        /// Argument wrapper for the supported-functions query. subunitNr is 1-based and is sent as
        /// a single byte.
        /// </summary>
        public class asdGetSupportedFunctionsArgs
        {
            public int subunitNr { get; set; }
            public asdGetSupportedFunctionsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }
        /// <summary>
        /// Reads one byte of supported-function flags for a subunit into its SupportedFunctions
        /// property.
        /// </summary>
        private InvokeProcedure.enumRetVal asdGetSupportedFunctions(List<object> args)
        {
            asdGetSupportedFunctionsArgs myArgs = (asdGetSupportedFunctionsArgs)args[0];

            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);

                AISGComm.msg_out.frameType = (byte)AISGComm.frameTypes.enumInfo;

                AISGComm.aisgMsgOutAddEp(
                    122,
                    AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)myArgs.subunitNr, (byte)AISGComm.OctetCode.enumOctetString);
            }
            else
                AISGComm.msg_out.frameType = (byte)AISGComm.frameTypes.enumReceiveReady;
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = (byte)AISGComm.poll.enumPFBitSetByMaster;

            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            AISGComm.SendMsgWithTimeOut(COMPort, 300);

            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumInfo)
                {
                    int result = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, (int)AISGComm.DecodeMsgInErrors.NoError))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();

                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0x00)
                                {
                                    // A success reply must be exactly three bytes long: subunit
                                    // number, return code and one data byte. A success reply of
                                    // any other length is not stored and ends as busy or
                                    // invalid_response, depending on the transient test.
                                    if (AISGComm.msg_in.payload.Length == 3)
                                    {
                                        // The byte is stored as received, with no bit decoding
                                        // here.
                                        Subunits[myArgs.subunitNr - 1].SupportedFunctions = AISGComm.msg_in.payload[2];
                                        
                                        return InvokeProcedure.enumRetVal.no_error;
                                    }
                                }
                                else if (AISGComm.msg_in.payload[1] == 0x0B)
                                {
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }

                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, (int)AISGComm.DecodeMsgInErrors.ErrorTransient))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumReceiveReady)
                {
                    if ((((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo))
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumDisconnect)
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }

            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Hands out the cached delegate for the supported-functions query. Callers must put an
        /// asdGetSupportedFunctionsArgs at args[0].
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeASDGetSupportedFunctions
        {
            get
            {
                if (_invokeASDGetSupportedFunctions == null)
                {
                    _invokeASDGetSupportedFunctions = new Device.InvokeProcedureDelegate(asdGetSupportedFunctions);
                }
                return _invokeASDGetSupportedFunctions;
            }
        }
        #endregion
        #region  ASDCalibrate
        /// <summary>
        /// Argument wrapper for the calibrate procedure. subunitNr is 1-based and is sent as a
        /// single byte.
        /// </summary>
        public class asdCalibrateArgs
        {
            public int subunitNr { get; set; }
            public asdCalibrateArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }
        /// <summary>
        /// Sends the calibrate request for one subunit and reports only the device's return code.
        /// No subunit values are changed here, even on success.
        /// </summary>
        private InvokeProcedure.enumRetVal asdCalibrate(List<object> args)
        {
            asdCalibrateArgs myArgs = (asdCalibrateArgs)args[0];

            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);

                AISGComm.msg_out.frameType = (byte)AISGComm.frameTypes.enumInfo;

                AISGComm.aisgMsgOutAddEp(
                    128,
                    AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)myArgs.subunitNr, (byte)AISGComm.OctetCode.enumOctetString);
            }
            else
                AISGComm.msg_out.frameType = (byte)AISGComm.frameTypes.enumReceiveReady;
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = (byte)AISGComm.poll.enumPFBitSetByMaster;

            AISGComm.msg_out.parameters = new AISGComm.Identifier();

            // Only one exchange happens per call. A device that answers with a receive-ready frame
            // or a transient result leaves Busy set, and the caller has to call again to collect
            // the final answer.
            AISGComm.SendMsgWithTimeOut(COMPort, 300);

            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumInfo)
                {
                    int result = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, (int)AISGComm.DecodeMsgInErrors.NoError))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();

                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0x00)
                                {
                                    // Success needs only the echoed subunit number and a 0x00
                                    // return code. Any data bytes after them are ignored.
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == 0x0B)
                                {
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }

                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, (int)AISGComm.DecodeMsgInErrors.ErrorTransient))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumReceiveReady)
                {
                    if ((((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo))
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumDisconnect)
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }

            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Hands out the cached delegate for the calibrate procedure. Callers must put an
        /// asdCalibrateArgs at args[0].
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeASDCalibrate
        {
            get
            {
                if (_invokeASDCalibrate == null)
                {
                    _invokeASDCalibrate = new Device.InvokeProcedureDelegate(asdCalibrate);
                }
                return _invokeASDCalibrate;
            }
        }
        #endregion
        #region  ASDGetDeviceData
        /// <summary>
        /// Argument wrapper for asdGetDeviceData. command is sent as the procedure code and also
        /// selects how the reply is parsed. subunitNr is 1-based and sent as one byte.
        /// </summary>
        public class asdGetDeviceDataArgs
        {
            public int subunitNr { get; set; }
            public Byte command { get; set; }
            public asdGetDeviceDataArgs(int subunitNr, Byte command)
            {
                this.subunitNr = subunitNr;
                this.command = command;
            }
        }
        /// <summary>
        /// Runs a caller-chosen read procedure on one subunit and decodes the reply into that
        /// subunit's properties. The same command byte decides both what is sent and which values
        /// are read back.
        /// </summary>
        private InvokeProcedure.enumRetVal asdGetDeviceData(List<object> args)
        {
            asdGetDeviceDataArgs myArgs = (asdGetDeviceDataArgs)args[0];

            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 7);

                AISGComm.msg_out.frameType = (byte)AISGComm.frameTypes.enumInfo;

                // Unlike the other procedures, the procedure code here comes from the arguments,
                // so a command that the switch below does not handle can still be sent.
                AISGComm.aisgMsgOutAddEp(myArgs.command, AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)myArgs.subunitNr, (byte)AISGComm.OctetCode.enumOctetString);
            }
            else
                AISGComm.msg_out.frameType = (byte)AISGComm.frameTypes.enumReceiveReady;
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = (byte)AISGComm.poll.enumPFBitSetByMaster;

            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);

            if (!AISGComm.aisg_no_reply && !AISGComm.messageGarbled)
            {
                if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumInfo)
                {
                    int result = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, (int)AISGComm.DecodeMsgInErrors.NoError))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = false;
                        PollStopWatch.Restart();

                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == myArgs.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0x00)
                                {
                                    // The data starts at index 2, after the echoed subunit number
                                    // and the return code. Each value takes two bytes.
                                    int i = 2;
                                    byte[] byteArray = new byte[0];

                                    // Each case reads a fixed number of 16-bit values and stores
                                    // them in fixed properties. The payload needs 2 + 2·n bytes
                                    // for n values, for example 10 bytes for command 145. Commands
                                    // with no case reach default and end as busy or
                                    // invalid_response, depending on the transient test.
                                    switch (myArgs.command)
                                    {
                                        case 145:
                                            // C# evaluates array initializers left to right, so
                                            // the first i++ takes payload[i] and the second takes
                                            // payload[i+1]. Each read then moves i on by two.
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            // BitConverter uses the host byte order, so on a
                                            // little-endian host the first byte is the low byte.
                                            // For example, the bytes 0xF6 0xFF give -10 as Int16,
                                            // and 0x2C 0x01 give 300.
                                            Subunits[myArgs.subunitNr - 1].CalculatedTilt = BitConverter.ToInt16(byteArray, 0);
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            // The precision value is decoded unsigned, while the
                                            // calculated and range values around it are signed.
                                            // The same bytes 0xFF 0xFF would give 65535 here and
                                            // -1 in the other properties.
                                            Subunits[myArgs.subunitNr - 1].TiltPrecision = BitConverter.ToUInt16(byteArray, 0);
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].LowestCalculatedTilt = BitConverter.ToInt16(byteArray, 0);
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].HighestCalculatedTilt = BitConverter.ToInt16(byteArray, 0);
                                            return InvokeProcedure.enumRetVal.no_error;
                                        // A single signed value at payload[2..3] is stored as
                                        // TargetMechanicalTilt.
                                        case 130:
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].TargetMechanicalTilt = BitConverter.ToInt16(byteArray, 0);
                                            return InvokeProcedure.enumRetVal.no_error;
                                        // The upper threshold is read first, from payload[2..3],
                                        // and the lower one from payload[4..5].
                                        case 147:
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].MechTiltThresholdsUpper = BitConverter.ToInt16(byteArray, 0);
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].MechTiltThresholdsLower = BitConverter.ToInt16(byteArray, 0);
                                            return InvokeProcedure.enumRetVal.no_error;
                                        // Same layout as command 145, but the four values go to
                                        // the roll properties.
                                        case 150:
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].CalculatedRoll = BitConverter.ToInt16(byteArray, 0);
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].RollPrecision = BitConverter.ToUInt16(byteArray, 0);
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].LowestCalculatedRoll = BitConverter.ToInt16(byteArray, 0);
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].HighestCalculatedRoll = BitConverter.ToInt16(byteArray, 0);
                                            return InvokeProcedure.enumRetVal.no_error;
                                        case 149:
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].TargetMechanicalRoll = BitConverter.ToInt16(byteArray, 0); 
                                            return InvokeProcedure.enumRetVal.no_error;
                                        // The upper threshold comes first, as for tilt, and both
                                        // roll thresholds are signed.
                                        case 152:
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].MechRollThresholdsUpper = BitConverter.ToInt16(byteArray, 0);
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].MechRollThresholdsLower = BitConverter.ToInt16(byteArray, 0);
                                            return InvokeProcedure.enumRetVal.no_error;
                                        // Same four-value layout as command 145, but every azimuth
                                        // value is decoded unsigned.
                                        case 155:
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].CalculatedAzimuth = BitConverter.ToUInt16(byteArray, 0);
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].AzimuthPrecision = BitConverter.ToUInt16(byteArray, 0);
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].LowestCalculatedAzimuth = BitConverter.ToUInt16(byteArray, 0);
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].HighestCalculatedAzimuth = BitConverter.ToUInt16(byteArray, 0);
                                            return InvokeProcedure.enumRetVal.no_error;
                                        // A single unsigned value at payload[2..3] is stored as
                                        // TargetMechanicalAzimuth.
                                        case 154:
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].TargetMechanicalAzimuth = BitConverter.ToUInt16(byteArray, 0);
                                            return InvokeProcedure.enumRetVal.no_error;
                                        // The upper threshold is read first, as for tilt and roll,
                                        // and both azimuth thresholds are unsigned.
                                        case 157:
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].MechAzimuthThresholdsUpper = BitConverter.ToUInt16(byteArray, 0);
                                            byteArray = new byte[] { AISGComm.msg_in.payload[i++], AISGComm.msg_in.payload[i++] };
                                            Subunits[myArgs.subunitNr - 1].MechAzimuthThresholdsLower = BitConverter.ToUInt16(byteArray, 0);
                                            return InvokeProcedure.enumRetVal.no_error;
                                        // These three commands count as successful once the echoed
                                        // subunit number and 0x00 return code match. No reply data
                                        // is read or stored for them.
                                        case 160:
                                        case 161:
                                        case 162:
                                            return InvokeProcedure.enumRetVal.no_error;
                                        default:
                                            break;

                                    }
                                }
                                else if (AISGComm.msg_in.payload[1] == 0x0B)
                                {
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }

                    if (AISGComm.CheckErrorInDecodeMsgInResult(result, (int)AISGComm.DecodeMsgInErrors.ErrorTransient))
                    {
                        AckNo = (byte)((AckNo + 1) & 7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumReceiveReady)
                {
                    if ((((SeqNo + 1) & 7) == AISGComm.msg_in.ackNo))
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == (byte)AISGComm.frameTypes.enumDisconnect)
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }
        /// <summary>
        /// Hands out the cached delegate for the device data procedure. Callers must put an
        /// asdGetDeviceDataArgs with the wanted command at args[0].
        /// </summary>
        public Device.InvokeProcedureDelegate InvokeASDGetDeviceData
        {
            get
            {
                if (_invokeASDGetDeviceData == null)
                {
                    _invokeASDGetDeviceData = new Device.InvokeProcedureDelegate(asdGetDeviceData);
                }
                return _invokeASDGetDeviceData;
            }
        }
        #endregion

        /// <summary>
        /// Returns 0 when every setup step succeeds and 1 at the first failure, with NotResponding
        /// set on each step to show whether the last step failed. The steps run in a fixed order:
        /// address assignment, release negotiation, SNRM, then an info request. The results of
        /// Negotiate3GPPRelease and SNRM are not checked here.
        /// </summary>
        public override Int32 connectToBus(enum3GPPRelease threeGPP = enum3GPPRelease.Release_19)
        {
            // Any non-zero result from assignAddress counts as no response. Nothing further is
            // tried after that.
            NotResponding = (assignAddress() != 0);
            if (NotResponding)
                return 1;

            Negotiate3GPPRelease(threeGPP);

            SNRM();

            // Only the info request decides whether the first attempt worked. If it fails, address
            // assignment, negotiation, SNRM and the info request are all repeated once.
            NotResponding = (invokeProcedure(this.InvokeGetInfo, TIMEOUT_MSEC, null) != 0);

            if (NotResponding)
            {
                NotResponding = (assignAddress() != 0);
                if (NotResponding)
                    return 1;

                Negotiate3GPPRelease(threeGPP);

                SNRM();

                NotResponding = (invokeProcedure(this.InvokeGetInfo, TIMEOUT_MSEC, null) != 0);
            }
            // A second failed info request ends the connection attempt with 1. No procedure after
            // this point runs.
            if (NotResponding)
                return 1;

            // The AISG 1.1 path enables the device and builds the subunit list locally. Any other
            // version subscribes to alarms and then asks the device for its subunit count.
            if (AISGVersion == enumAISGVersion.enumAISG11)
            {
                NotResponding = (invokeProcedure(this.InvokeEnableDevice, TIMEOUT_MSEC, null) != 0);
                if (NotResponding)
                    return 1;

                // The single subunit is named after the last character of UniqueID, for example
                // "ABC1234" gives subunit "4". This needs a non-empty UniqueID, because
                // Substring(Length - 1, 1) needs at least one character.
                Subunits = new List<ASDSubunit>();
                Subunits.Add(new ASDSubunit(UniqueID.Substring(UniqueID.Length - 1, 1)));
            }
            else
            {
                NotResponding = (invokeProcedure(this.InvokeAlarmSubscribe, TIMEOUT_MSEC, null) != 0);
                if (NotResponding)
                    return 1;

                // This call replaces Subunits with one fresh entry per reported subunit. All
                // earlier subunit values and alarms are lost on reconnect.
                NotResponding = (invokeProcedure(this.InvokeASDGetNumberSubunits, TIMEOUT_MSEC, null) != 0);
                if (NotResponding)
                    return 1;
            }

            return 0;
        }
    }
}
