/*
 * Drives a multi-antenna tilt device over the AISG link. It connects the device to the bus, reads
 * how many antennas the device has, reads or sets each antenna's tilt, and reads or clears each
 * antenna's alarms. Each procedure is a private method exposed through a cached delegate property,
 * and connectToBus passes these delegates to invokeProcedure with a timeout in a fixed order.
 * Every procedure uses the device's SeqNo, AckNo, Busy and Disconnected state and overwrites the
 * shared AISGComm msg_out and msg_in buffers. Per-antenna results go into the Subunits list, which
 * the tilt and alarm procedures index by a 1-based subunit number, so getNumberAntennas has to
 * fill it first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SolleNix.AISG
{
    /// <summary>
    /// An AISG device with several antenna subunits; it holds the Subunits list and the lazily
    /// created procedure delegates below.
    /// </summary>
    [Serializable]
    public class MRETDevice: Device
    {
        #region public properties
        /// <summary>
        /// Backing list for Subunits; getNumberAntennas rebuilds it, and the alarm and tilt
        /// procedures index it with subunitNr - 1, so subunit 1 is element 0.
        /// </summary>
        private IList<MRETSubunit> _subunits;
        public IList<MRETSubunit> Subunits
        {
            get { return _subunits; }
            set { _subunits = value; }
        }
        #endregion

        #region private actions
        /// <summary>
        /// Each delegate field stays null until its Invoke property is first read, then holds the
        /// bound private method so later reads return the same delegate instance.
        /// </summary>
        private InvokeProcedureDelegate _invokeGetNumberAntennas = null;
        private InvokeProcedureDelegate _invokeMRETGetActiveAlarms = null;
        private InvokeProcedureDelegate _invokeMRETClearActiveAlarms = null;
        private InvokeProcedureDelegate _invokeAntennaGetTilt = null;
        private InvokeProcedureDelegate _invokeAntennaSetTilt = null;
        #endregion

        #region public constructors
        /// <summary>
        /// Starts with an empty Subunits list; antennas are added when getNumberAntennas gets a
        /// good reply, which connectToBus requests for AISG 2.0 devices.
        /// </summary>
        public MRETDevice(string deviceID, byte address)
            : base(deviceID, address)
        {
            UniqueID = deviceID;
            Address = address;
            DeviceType = enumDeviceType.enumMRETDevice;
            Subunits = new List<MRETDevice.MRETSubunit>();
            Subunits.Clear();
        }

        /// <summary>
        /// The copy rebuilds Subunits from src_device. Only UniqueID and Address are passed to the
        /// base.
        /// </summary>
        public MRETDevice(MRETDevice src_device)
            : base(src_device.UniqueID, src_device.Address)
        {
            DeviceType = enumDeviceType.enumMRETDevice;
            Subunits = new List<MRETDevice.MRETSubunit>();
            Subunits.Clear();
            // Each source subunit goes through the MRETSubunit(Subunit) constructor, so the copy
            // holds new subunit objects and adding or removing entries in one device's list leaves
            // the other's list as it was.
            foreach (var item in src_device.Subunits)
            {
                Subunits.Add(new MRETSubunit(item));
            }
        }
        #endregion
        #region private procedures
        /// <summary>
        /// Asks the device for its antenna count and rebuilds Subunits from the answer. Returns
        /// no_error or fail_retcode from the device's return code, busy while the device has not
        /// finished, disconnected only when already flagged, and invalid_response for no reply, a
        /// garbled or unmatched frame, or a payload too short to use.
        /// </summary>
        private InvokeProcedure.enumRetVal getNumberAntennas(List<object> args)
        {
            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;
            // While Busy is set from an earlier busy reply, no new command is built; the pending
            // command is polled with Receive Ready under the same SeqNo until the device answers.
            if (!Busy)
            {
                // SeqNo counts modulo 8 in three bits: from 7 it wraps to 0. Only a new command
                // advances it, and a Receive Ready poll leaves it unchanged.
                SeqNo = (byte)((SeqNo + 1) & 0x7);
                AISGComm.msg_out.frameType = 0;  // format type, always AISG message type
                AISGComm.aisgMsgOutAddEp(136, AISGVersion);  // get number of subunits
            }
            else
            {
                AISGComm.msg_out.frameType = 1;   // Receive Ready
            }
            // These header fields are written for both frame types, so a Receive Ready poll
            // carries the same SeqNo and AckNo as the command it waits on.
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;  // always 1
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // Sends the frame on COMPort and waits for a reply; the second argument is the
            // timeout, 500 here against 300 and 200 in the alarm procedures.
            AISGComm.SendMsgWithTimeOut(COMPort, 500);
            // With no reply or a garbled one, all reply handling is skipped and the method ends
            // with invalid_response, though SeqNo has already advanced for a new command.
            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                // Frame type 0 carries the device's response; decodeMsgIn parses it into msg_in
                // for this device, and the result is tested for flag 32 (correct response) and
                // flag 16 (alarm indication).
                if (AISGComm.msg_in.frameType == 0)
                {
                    int return_val = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(return_val, 32))
                    {
                        // correct response
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        // Clearing Busy makes the next call build a new command instead of a
                        // Receive Ready poll.
                        Busy = false;
                        PollStopWatch.Restart();    // a good response, sw restart
                        // The return code in payload[0] needs one byte; the antenna count in
                        // payload[1] is read only when the payload holds it.
                        if (AISGComm.msg_in.payload.Length > 0)
                        {
                            if (AISGComm.msg_in.payload[0] == (byte)AISGComm.Return_Code.OK && AISGComm.msg_in.payload.Length > 1)
                            {
                                // The old list is dropped only here, after an OK reply that
                                // includes the count byte; a FAIL or short reply keeps the
                                // previous subunits.
                                Subunits.Clear();
                                // A count of 0 still yields one subunit "t1", so index subunitNr -
                                // 1 = 0 stays valid; a count of 3 yields "t1", "t2" and "t3".
                                if (AISGComm.msg_in.payload[1] == 0)
                                {
                                    Subunits.Add(new MRETSubunit("t1"));
                                }
                                else
                                {
                                    // The loop bound is a byte of at most 255, so the byte counter
                                    // i stops before it could wrap.
                                    for (byte i = 0; i < AISGComm.msg_in.payload[1]; i++)
                                        Subunits.Add(new MRETSubunit("t" + (i + 1).ToString()));
                                }

                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[0] == (byte)AISGComm.Return_Code.FAIL)
                            {
                                return InvokeProcedure.enumRetVal.fail_retcode;
                            }
                        }
                    }
                    // Also reached when a correct response had an unusable payload; AckNo has then
                    // already advanced, and unless flag 16 is set too the method ends with
                    // invalid_response.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(return_val, 16))
                    {
                        // device alarm indiciation
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        // An alarm indication is acknowledged by advancing AckNo and reported as
                        // busy, so the next call polls with Receive Ready instead of sending the
                        // command again.
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 1)
                {
                    // busy (rr)
                    if (((SeqNo + 1) & 0x7) == (int)AISGComm.msg_in.ackNo)
                    {
                        // this is the correct response to my command, the device is busy
                        Busy = true;
                        // The ackNo test above accepts a Receive Ready only when it equals SeqNo +
                        // 1 modulo 8, so with SeqNo 7 the device must answer 0; any other ackNo
                        // ends in invalid_response.
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
            }
            // Covers every reply not matched above; unlike the other procedures, a type 0xF frame
            // does not set Disconnected here.
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Binds getNumberAntennas once and returns the cached delegate, which connectToBus passes
        /// to invokeProcedure with null arguments.
        /// </summary>
        public InvokeProcedureDelegate InvokeGetNumberAntennas
        {
            get
            {
                if (_invokeGetNumberAntennas == null)
                { _invokeGetNumberAntennas = getNumberAntennas; }
                return _invokeGetNumberAntennas;
            }
        }

        /// <summary>
        /// Reads the active alarms of one subunit into that subunit's alarms list. args[0] must be
        /// an mretGetActiveAlarmsArgs; the cast runs before the Disconnected check, so a null,
        /// empty or wrongly typed list throws even for a disconnected device. The Busy, SeqNo and
        /// AckNo handshake matches getNumberAntennas.
        /// </summary>
        private InvokeProcedure.enumRetVal mretGetActiveAlarms(List<object> args)
        {
            mretGetActiveAlarmsArgs invoke_args = (mretGetActiveAlarmsArgs)args[0];
            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x7);
                AISGComm.msg_out.frameType = 0;  // format type, always AISG message type
                AISGComm.aisgMsgOutAddEp(135, AISGVersion);  // get active alarms
                // The subunit number goes out as one octet, so only the low 8 bits of subunitNr
                // are sent.
                AISGComm.aisgMsgOutAddOctet((byte)invoke_args.subunitNr, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 1;   // Receive Ready
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;  // always 1
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 300);
            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    int return_val = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(return_val, 32))
                    {
                        // correct response
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = false;
                        PollStopWatch.Restart();    // a good response, sw restart
                        // The reply echoes the subunit number in payload[0] and carries the return
                        // code in payload[1]; a reply for another subunit falls through to the
                        // alarm check and then to invalid_response.
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == invoke_args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == (byte)AISGComm.Return_Code.OK)
                                {
                                    // With a 1-based subunitNr, subunit 2 uses Subunits[1]; a
                                    // number of 0 or above the subunit count throws here, after
                                    // AckNo has already advanced.
                                    Subunits[invoke_args.subunitNr - 1].alarms.Clear();
                                    // Each byte after the return code becomes one alarm entry:
                                    // payload {1, OK, a, b} gives subunit 1 the two alarms a and
                                    // b, and payload {1, OK} leaves its list empty.
                                    for (int i = 2; i < AISGComm.msg_in.payload.Length; i++)
                                    {
                                        Subunits[invoke_args.subunitNr - 1].alarms.Add(AISGComm.msg_in.payload[i]);
                                    }
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)AISGComm.Return_Code.FAIL)
                                {
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }

                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(return_val, 16))
                    {
                        // device alarm indiciation
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 1 && ((SeqNo + 1) & 0x7) == (int)AISGComm.msg_in.ackNo)
                {
                    // busy (rr), this is the correct response to my command, the device is busy
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;
                }
                else if (AISGComm.msg_in.frameType == 0xF)
                {
                    // Once Disconnected is set, each procedure in this class returns disconnected
                    // at its start without sending anything.
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Binds mretGetActiveAlarms once and returns the cached delegate; the caller must supply
        /// an mretGetActiveAlarmsArgs as args[0].
        /// </summary>
        public InvokeProcedureDelegate InvokeMRETGetActiveAlarms
        {
            get
            {
                if (_invokeMRETGetActiveAlarms == null)
                { _invokeMRETGetActiveAlarms = mretGetActiveAlarms; }
                return _invokeMRETGetActiveAlarms;
            }
        }

        /// <summary>
        /// Asks the device to clear the active alarms of one subunit and, on an OK reply, empties
        /// that subunit's local alarms list too; args[0] must be an mretClearActiveAlarmsArgs, cast
        /// before the Disconnected check as in mretGetActiveAlarms.
        /// </summary>
        private InvokeProcedure.enumRetVal mretClearActiveAlarms(List<object> args)
        {
            mretClearActiveAlarmsArgs invoke_args = (mretClearActiveAlarmsArgs)args[0];
            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x7);
                AISGComm.msg_out.frameType = 0;  // format type
                AISGComm.aisgMsgOutAddEp(134, AISGVersion);  // clear active alarms
                AISGComm.aisgMsgOutAddOctet((byte)invoke_args.subunitNr, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 1;  // RR
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;  // always 1
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 200);
            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    int return_val = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(return_val, 32))
                    {
                        // correct response
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = false;
                        PollStopWatch.Restart();    // a good response, sw restart
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == invoke_args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == (byte)AISGComm.Return_Code.OK)
                                {
                                    // Only on OK is the local list cleared; a FAIL or a reply for
                                    // another subunit leaves the old entries in place.
                                    Subunits[invoke_args.subunitNr - 1].alarms.Clear();
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)AISGComm.Return_Code.FAIL)
                                {
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }


                        }

                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(return_val, 16))
                    {
                        // device alarm indiciation
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 1 && ((SeqNo + 1) & 0x7) == (int)AISGComm.msg_in.ackNo)
                {
                    // busy (rr), this is the correct response to my command, the device is busy
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;
                }
                else if (AISGComm.msg_in.frameType == 0xF)
                {
                    // A type 0xF frame flags the device Disconnected, so later calls stop at their
                    // first check.
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Binds mretClearActiveAlarms once and returns the cached delegate.
        /// </summary>
        public InvokeProcedureDelegate InvokeMRETClearActiveAlarms
        {
            get
            {
                if (_invokeMRETClearActiveAlarms == null)
                { _invokeMRETClearActiveAlarms = mretClearActiveAlarms; }
                return _invokeMRETClearActiveAlarms;
            }
        }

        /// <summary>
        /// Reads one subunit's tilt into its TiltValue; args[0] must be an antennaGetTiltArgs, and
        /// subunitNr is 1-based as in the alarm procedures.
        /// </summary>
        private InvokeProcedure.enumRetVal antennaGetTilt(List<object> args)
        {
            antennaGetTiltArgs invoke_args = (antennaGetTiltArgs)args[0];
            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x7);
                AISGComm.msg_out.frameType = 0;  // format type, always AISG message type
                AISGComm.aisgMsgOutAddEp(130, AISGVersion);  // get tilt
                AISGComm.aisgMsgOutAddOctet((byte)invoke_args.subunitNr, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 1;   // Receive Ready
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;  // always 1
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);
            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    int return_val = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(return_val, 32))
                    {
                        // correct response
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = false;
                        PollStopWatch.Restart();    // a good response, sw restart
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == invoke_args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == (byte)AISGComm.Return_Code.OK)
                                {
                                    if (AISGComm.msg_in.payload.Length == 4)
                                    {
                                        // The tilt arrives little-endian in payload[2..3]: bytes
                                        // 0x2C, 0x01 give 0x012C = 300, and 0xF6, 0xFF give -10
                                        // (signed 16-bit). Only a payload of exactly
                                        // four bytes is accepted; any other length falls through
                                        // to the alarm check and then to invalid_response, leaving
                                        // TiltValue unchanged.
                                        Subunits[invoke_args.subunitNr - 1].TiltValue = (short)(AISGComm.msg_in.payload[2] | (AISGComm.msg_in.payload[3] << 8));
                                        return InvokeProcedure.enumRetVal.no_error;
                                    }
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)AISGComm.Return_Code.FAIL)
                                {
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }

                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(return_val, 16))
                    {
                        // device alarm indiciation
                        CSLog.Output.LogTest.Warning("device alarm indication");
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 1 && ((SeqNo + 1) & 0x7) == (int)AISGComm.msg_in.ackNo)
                {
                    // busy (rr), this is the correct response to my command, the device is busy
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;
                }
                else if (AISGComm.msg_in.frameType == 0xF)
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Binds antennaGetTilt once and returns the cached delegate.
        /// </summary>
        public InvokeProcedureDelegate InvokeAntennaGetTilt
        {
            get
            {
                if (_invokeAntennaGetTilt == null)
                    _invokeAntennaGetTilt = antennaGetTilt;
                return _invokeAntennaGetTilt;
            }
        }

        /// <summary>
        /// Sends a new tilt for one subunit; no_error means only that the device answered OK, and
        /// the local TiltValue is not updated here, so it keeps its old value until antennaGetTilt
        /// runs.
        /// </summary>
        private InvokeProcedure.enumRetVal antennaSetTilt(List<object> args)
        {
            antennaSetTiltArgs invoke_args = (antennaSetTiltArgs)args[0];
            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;
            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x7);
                AISGComm.msg_out.frameType = 0;  // format type, always AISG message type
                AISGComm.aisgMsgOutAddEp(129, AISGVersion);  // set tilt
                AISGComm.aisgMsgOutAddOctet((byte)invoke_args.subunitNr, 0);
                // NewTilt goes out little-endian in two octets after the subunit number: 45 gives
                // 0x2D, 0x00 and -25 gives 0xE7, 0xFF. Only the low 16 bits are sent, so 70000
                // (0x11170) goes out as 0x70, 0x11.
                AISGComm.aisgMsgOutAddOctet((byte)(invoke_args.NewTilt & 0xFF), 0);
                AISGComm.aisgMsgOutAddOctet((byte)((invoke_args.NewTilt >> 8) & 0xFF), 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 1;   // Receive Ready
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;  // always 1
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);
            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    int return_val = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(return_val, 32))
                    {
                        // correct response
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = false;
                        PollStopWatch.Restart();    // a good response, sw restart
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == invoke_args.subunitNr)
                            {
                                // Any other return code byte ends in invalid_response, after AckNo
                                // has already advanced and Busy was cleared.
                                if (AISGComm.msg_in.payload[1] == (byte)AISGComm.Return_Code.OK)
                                {
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if (AISGComm.msg_in.payload[1] == (byte)AISGComm.Return_Code.FAIL)
                                {
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }

                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(return_val, 16))
                    {
                        // device alarm indiciation
                        CSLog.Output.LogTest.Warning("device alarm indication");
                        AckNo = (byte)((AckNo + 1) & 0x7);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 1 && ((SeqNo + 1) & 0x7) == (int)AISGComm.msg_in.ackNo)
                {
                    // busy (rr), this is the correct response to my command, the device is busy
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;
                }
                else if (AISGComm.msg_in.frameType == 0xF)
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Binds antennaSetTilt once and returns the cached delegate; the caller must supply an
        /// antennaSetTiltArgs as args[0].
        /// </summary>
        public InvokeProcedureDelegate InvokeAntennaSetTilt
        {
            get
            {
                if (_invokeAntennaSetTilt == null)
                    _invokeAntennaSetTilt = antennaSetTilt;
                return _invokeAntennaSetTilt;
            }
        }
        #endregion
        /// <summary>
        /// Brings the device onto the bus and reads its setup, returning 0 on success and 1 when a
        /// required step fails, with NotResponding set to match. Address assignment, release
        /// negotiation, SNRM and GetInfo run in that order, and if GetInfo fails the whole sequence
        /// is tried once more. Only AISG 2.0 devices subscribe to alarms and fetch the antenna
        /// count, so for other versions Subunits keeps its earlier contents.
        /// </summary>
        public override int connectToBus(enum3GPPRelease threeGPP = enum3GPPRelease.Release_19)
        {
            NotResponding = assignAddress() != 0;
            if (NotResponding) return 1;

            Negotiate3GPPRelease(threeGPP);
            SNRM();

            // The result is cast to uint, so any nonzero result from invokeProcedure counts as not
            // responding.
            NotResponding = (uint)invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != 0;
            if (NotResponding)
            {
                // try connect once again
                NotResponding = assignAddress() != 0;
                if (NotResponding) return 1;

                Negotiate3GPPRelease(threeGPP);
                SNRM();

                NotResponding = (uint)invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != 0;
            }
            if (NotResponding) return 1;

            if (AISGVersion == enumAISGVersion.enumAISG20)
            {
                NotResponding = (uint)invokeProcedure(InvokeAlarmSubscribe, TIMEOUT_MSEC, null) != 0;
                if (NotResponding) return 1;

                //use GetNumberAntennae function instead of getInfo to get number of antennae
                NotResponding = (uint)invokeProcedure(InvokeGetNumberAntennas, TIMEOUT_MSEC, null) != 0;
                if (NotResponding) return 1;

                // For products matched by Global.IsCOMMRET, the configuration reads run after a
                // factory-mode unlock and their results are ignored; the relock runs only when
                // Unlocked is false afterwards.
                if (Global.IsCOMMRET(ProdNr))
                {
                    invokeProcedure(InvokeUnlockFactoryMode, TIMEOUT_MSEC, null);
                    invokeProcedure(InvokeGetProtocolMode, TIMEOUT_MSEC, null);
                    invokeProcedure(InvokeGetAntennaConfigData, TIMEOUT_MSEC, null);
                    invokeProcedure(InvokeGetAntennaDriveConfig, TIMEOUT_MSEC, null);
                    if (Unlocked == false) invokeProcedure(InvokeLockFactoryMode, TIMEOUT_MSEC, null);
                }
            }
            return 0;
        }

        /// <summary>
        /// Repeats the connect sequence of connectToBus with the release fixed at Release_19 and
        /// without the antenna count or configuration reads; for matching products it unlocks
        /// factory mode and does not lock it again. Returns 0 or 1 as connectToBus does.
        /// </summary>
        public override int reconnectToBusWithUnlock()
        {
            NotResponding = assignAddress() != 0;
            if (NotResponding) return 1;

            Negotiate3GPPRelease(enum3GPPRelease.Release_19);
            SNRM();

            NotResponding = (uint)invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != 0;
            if (NotResponding)
            {
                // try connect once again
                NotResponding = assignAddress() != 0;
                if (NotResponding) return 1;

                Negotiate3GPPRelease(enum3GPPRelease.Release_19);
                SNRM();

                NotResponding = (uint)invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC, null) != 0;
            }
            if (NotResponding) return 1;

            if (AISGVersion == enumAISGVersion.enumAISG20)
            {
                NotResponding = (uint)invokeProcedure(InvokeAlarmSubscribe, TIMEOUT_MSEC, null) != 0;
                if (NotResponding) return 1;

                if (Global.IsCOMMRET(ProdNr))
                {
                    invokeProcedure(InvokeUnlockFactoryMode, TIMEOUT_MSEC, null);
                }
            }
            return 0;
        }

        /// <summary>
        /// One antenna of the device. TiltValue holds the signed 16-bit value read from the device.
        /// </summary>
        [Serializable]
        public class MRETSubunit : Subunit
        {
            /// <summary>
            /// Creates a subunit named by the given string, such as "t1" from getNumberAntennas;
            /// SupportedFunctions starts at 0 and TiltValue at 0.
            /// </summary>
            public MRETSubunit(string subunitNr)
                : base(subunitNr)
            {

            }

            /// <summary>
            /// Takes the base fields from any Subunit, and SupportedFunctions and TiltValue only
            /// when src is itself an MRETSubunit; for a plain Subunit both keep their 0 defaults.
            /// </summary>
            public MRETSubunit(Subunit src)
                : base(src)
            {
                MRETSubunit m = src as MRETSubunit;
                if (m != null)
                {
                    SupportedFunctions = m.SupportedFunctions;
                    TiltValue = m.TiltValue;
                }
            }
            public byte SupportedFunctions { get; set; } = 0;
            /// <summary>
            /// When set by antennaGetTilt, the 16-bit value is sign-extended, so it lies between
            /// -32768 and 32767.
            /// </summary>
            public int TiltValue { get; set; }
        }


        /// <summary>
        /// Argument passed as args[0] to mretGetActiveAlarms; subunitNr is 1-based and sent as one
        /// octet.
        /// </summary>
        public class mretGetActiveAlarmsArgs
        {
            public int subunitNr { get; set; }
            public mretGetActiveAlarmsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }
        /// <summary>
        /// Argument passed as args[0] to mretClearActiveAlarms; subunitNr follows the same 1-based
        /// rule.
        /// </summary>
        public class mretClearActiveAlarmsArgs
        {
            public int subunitNr { get; set; }
            public mretClearActiveAlarmsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }

        /// <summary>
        /// Argument passed as args[0] to antennaGetTilt; the reply must echo this subunitNr to be
        /// accepted.
        /// </summary>
        public class antennaGetTiltArgs
        {
            public int subunitNr { get; set; }
            public antennaGetTiltArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }
        }

        /// <summary>
        /// Argument passed as args[0] to antennaSetTilt; only the low 16 bits of NewTilt are sent.
        /// </summary>
        public class antennaSetTiltArgs
        {
            public int subunitNr { get; set; }
            public int NewTilt { get; set; }
            public antennaSetTiltArgs(int subunitNr, int NewTilt)
            {
                this.subunitNr = subunitNr;
                this.NewTilt = NewTilt;
            }
        }


    }
}
