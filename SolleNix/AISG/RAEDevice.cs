using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace SolleNix.AISG
{
    [Serializable]
    public class RAEDevice : Device
    {
        [Serializable]
        public class RAESubunit : Subunit
        {
            public byte SupportedFunctions { get; set; } = 0;

            public string WeightingFactorInfo { get; set; } = String.Empty;

            public string WeightingFactorVer { get; set; } = String.Empty;

            public int EleTiltSmaplePointsNum { get; set; } = 0;

            public string EleTiltDeg { get; set; } = String.Empty;

            public int BroadcaseBeamwidthNum { get; set; } = 0;

            public string BroadcaseBeamwidthDeg { get; set; } = String.Empty;

            public int FreqBandNum { get; set; } = 0;

            public String FreqBands { get; set; } = String.Empty;

            public int RFPortNum { get; set; } = 0;

            public int AdvancedParams { get; set; } = 0;

            public String AmplitudePgase { get; set; } = String.Empty;


            public byte FailCode { get; set; } = 0;

            public RAESubunit(string subunitNr)
                : base(subunitNr)
            {

            }

            public RAESubunit(Subunit src)
                : base(src)
            {
                RAESubunit s = src as RAESubunit;
                if (s != null)
                {
                    SupportedFunctions = s.SupportedFunctions;
                    WeightingFactorInfo = s.WeightingFactorInfo;
                    WeightingFactorVer = s.WeightingFactorVer;
                    EleTiltSmaplePointsNum = s.EleTiltSmaplePointsNum;
                    EleTiltDeg = s.EleTiltDeg;
                    BroadcaseBeamwidthNum = s.BroadcaseBeamwidthNum;
                    BroadcaseBeamwidthDeg = s.BroadcaseBeamwidthDeg;
                    FreqBandNum = s.FreqBandNum;
                    FreqBands = s.FreqBands;
                    RFPortNum = s.RFPortNum;
                    AdvancedParams = s.AdvancedParams;
                    AmplitudePgase = s.AmplitudePgase;
                    FailCode = s.FailCode;
                }
            }
        }

        private IList<RAESubunit> _subunits;
        public IList<RAESubunit> Subunits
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

        public RAEDevice(string deviceID, byte address)
          : base(deviceID, address)
        {
            UniqueID = deviceID;
            Address = address;
            DeviceType = enumDeviceType.enumRAEDevice;
            Subunits = new List<RAESubunit>();
            // Clear on a newly created list has no effect.
            Subunits.Clear();
        }

        /// <summary>
        /// The copy gets fresh RAESubunit objects built through the Subunit copy constructor.
        /// Base-level members other than the ID, address and device type come only from the base
        /// constructor.
        /// </summary>
        public RAEDevice(RAEDevice src_device)
           : base(src_device.UniqueID, src_device.Address)
        {
            DeviceType = enumDeviceType.enumRAEDevice;
            Subunits = new List<RAESubunit>();
            Subunits.Clear();
            foreach (RAESubunit subunit in src_device.Subunits)
            {
                // The subunit copy constructor copies the Subunit part, then the RAE-specific values.
                Subunits.Add(new RAESubunit(subunit));
            }
        }

        #region invokeProcedures
        private InvokeProcedureDelegate _invokeRAEGetNumberSubunits = null;
        private InvokeProcedureDelegate _invokeRAEGetActiveAlarms = null;
        private InvokeProcedureDelegate _invokeRAEClearActiveAlarms = null;
        private InvokeProcedureDelegate _invokeRAEGetSupportedFunctions = null;
        private InvokeProcedureDelegate _invokeRAEGetDeviceData = null;
        private InvokeProcedureDelegate _invokeRAEGetWeightingFactors = null;

        private InvokeProcedure.enumRetVal raeGetNumberSubunits(List<Object> args)
        {
            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }

            if (!Busy)
            {
                // A new request advances the 3-bit send sequence number, which wraps 7 to 0. When
                // Busy is set, the last frame is not resent. Instead, an RR poll (frameType 1)
                // asks the device for the pending reply, so SeqNo must not move.
                SeqNo = (byte)((SeqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0;
                AISGComm.aisgMsgOutAddEp((byte)AISGComm.APDUtype.RAEGetNumberSubunits, AISGVersion);
            }
            else
            {
                AISGComm.msg_out.frameType = 1; // RAW polling
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = (byte)AISGComm.pf_bit.RESPONSE;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);

            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    int retval = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(retval, AISGComm.RECEIVED_OK_BIT))
                    {
                        // The receive counter advances only after a decoded information frame is
                        // accepted, wrapping modulo 8 like SeqNo. Skipping this step would make
                        // the next frame acknowledge the wrong sequence.
                        AckNo = (byte)((AckNo + 1) & 0x07);
                        Busy = false;
                        // A successful reply resets the poll timer, so keep-alive polling is
                        // measured from the last real exchange.
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length > 0)
                        {
                            if (AISGComm.msg_in.payload[0] == 0)
                            {
                                //OK
                                if (AISGComm.msg_in.payload.Length < 2)
                                {
                                    // A success code without the count octet is rejected before
                                    // the list is touched, so the old subunits survive.
                                    return InvokeProcedure.enumRetVal.invalid_response;
                                }
                                // The list is rebuilt from the reported count, and subunits are
                                // numbered from "1". A count of 0 leaves the list empty, after
                                // which every per-subunit call would index out of range. Any
                                // alarms or fields stored on the previous subunit objects are
                                // dropped.
                                this.Subunits.Clear();
                                for (int i = 0; i < AISGComm.msg_in.payload[1]; i++)
                                {
                                    Subunits.Add(new RAESubunit((i + 1).ToString()));
                                }

                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[0] == (int)AISGComm.RETCODE.RAE_RETURN_CODES.ret_codes_missing_parameter)
                            {
                                // FAIL
                                return InvokeProcedure.enumRetVal.fail_retcode;
                            }
                        }
                    }
                    // A busy-flagged reply still consumes the device's frame, so AckNo advances.
                    // Busy then makes the next call poll with RR instead of sending a new request.
                    if (AISGComm.CheckErrorInDecodeMsgInResult(retval, AISGComm.RECEIVED_BUSY_BIT))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x07);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 1) // RR
                {
                    // An RR whose ackNo equals SeqNo+1 means the device has taken the request but
                    // has no answer yet, so the call stays busy.
                    if ((byte)((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
            }
            // No reply, a garbled frame, a mismatched subunit, or an unlisted return code all end
            // here.
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// The delegate is created once and cached, so repeated calls return the same instance.
        /// </summary>
        public InvokeProcedureDelegate InvokeRAEGetNumberSubunits
        {
            get
            {
                if (_invokeRAEGetNumberSubunits == null)
                {
                    _invokeRAEGetNumberSubunits = new InvokeProcedureDelegate(raeGetNumberSubunits);
                }
                return (_invokeRAEGetNumberSubunits);
            }
        }

        public class raeGetActiveAlarmsArgs
        {
            public raeGetActiveAlarmsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }

            public int subunitNr
            {
                get;
                set;
            }
        }

        private InvokeProcedure.enumRetVal raeGetActiveAlarms(List<Object> args)
        {
            // args[0] must be a raeGetActiveAlarmsArgs, or the cast throws. subunitNr is 1-based
            // and must be within Subunits, because it is used as subunitNr - 1 to index the list.
            raeGetActiveAlarmsArgs my_args = (raeGetActiveAlarmsArgs)args[0];

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }

            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0;
                AISGComm.aisgMsgOutAddEp((byte)AISGComm.APDUtype.RAEGetActiveAlarms, AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)my_args.subunitNr, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 1; // RAW polling
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = (byte)AISGComm.pf_bit.RESPONSE;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 300);

            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    int retval = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(retval, AISGComm.RECEIVED_OK_BIT))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x07);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            // The reply must echo the requested subunit number. A reply for
                            // another subunit falls through to invalid_response.
                            if (AISGComm.msg_in.payload[0] == my_args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0)
                                {
                                    //OK
                                    this.Subunits[my_args.subunitNr - 1].alarms.Clear();
                                    for (int i = 2; i < AISGComm.msg_in.payload.Length; i++)
                                    {
                                        switch (AISGComm.msg_in.payload[i])
                                        {
                                            case (byte)AISGComm.alarmId.failVSWR:
                                            case (byte)AISGComm.alarmId.tiltFailCurrent:
                                            case (byte)AISGComm.alarmId.tiltFailCalibration:
                                            case (byte)AISGComm.alarmId.tiltFailEarth:
                                            case (byte)AISGComm.alarmId.pushButtonStuck:
                                                this.Subunits[my_args.subunitNr - 1].alarms.Add(AISGComm.msg_in.payload[i]);
                                                break;
                                            default:
                                                // Any octet outside the five listed alarm ids
                                                // rejects the whole reply.
                                                return InvokeProcedure.enumRetVal.invalid_response;
                                        }
                                    }

                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if ( AISGComm.msg_in.payload[1] == (int)AISGComm.RETCODE.RAE_RETURN_CODES.ret_codes_missing_parameter)
                                {
                                    // FAIL
                                    if (AISGComm.msg_in.payload.Length > 2)
                                    {
                                        // The return code is converted to a string, but the result
                                        // is not stored or returned.
                                        Byte retCode = AISGComm.msg_in.payload[2];
                                        String message = AISGComm.RETCODE.ConvertToString(retCode, "");
                                    }
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(retval, AISGComm.RECEIVED_BUSY_BIT))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x07);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 1) // RR
                {
                    if ((byte)((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15) // DM
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        public InvokeProcedureDelegate InvokeRAEGetActiveAlarms
        {
            get
            {
                if (_invokeRAEGetActiveAlarms == null)
                {
                    _invokeRAEGetActiveAlarms = new InvokeProcedureDelegate(raeGetActiveAlarms);
                }
                return (_invokeRAEGetActiveAlarms);
            }
        }

        public class raeClearActiveAlarmsArgs
        {
            public raeClearActiveAlarmsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }

            public int subunitNr
            {
                get;
                set;
            }
        }

        private InvokeProcedure.enumRetVal raeClearActiveAlarms(List<Object> args)
        {
            raeClearActiveAlarmsArgs my_args = (raeClearActiveAlarmsArgs)args[0];

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }

            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0;
                AISGComm.aisgMsgOutAddEp((byte)AISGComm.APDUtype.RAEClearActiveAlarms, AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)my_args.subunitNr, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 1; // RAW polling
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = (byte)AISGComm.pf_bit.RESPONSE;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 200);

            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    int retval = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(retval, AISGComm.RECEIVED_OK_BIT))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x07);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == my_args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0)
                                {
                                    //OK
                                    this.Subunits[my_args.subunitNr-1].alarms.Clear();
                                    return InvokeProcedure.enumRetVal.no_error;
                                }
                                else if ( AISGComm.msg_in.payload[1] == (int)AISGComm.RETCODE.RAE_RETURN_CODES.ret_codes_missing_parameter)
                                {
                                    // FAIL
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(retval, AISGComm.RECEIVED_BUSY_BIT))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x07);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 1) // RR
                {
                    if ((byte)((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15) // DM
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        public InvokeProcedureDelegate InvokeRAEClearActiveAlarms
        {
            get
            {
                if (_invokeRAEClearActiveAlarms == null)
                {
                    _invokeRAEClearActiveAlarms = new InvokeProcedureDelegate(raeClearActiveAlarms);
                }
                return (_invokeRAEClearActiveAlarms);
            }
        }

        public class raeGetSupportedFunctionsArgs
        {
            public raeGetSupportedFunctionsArgs(int subunitNr)
            {
                this.subunitNr = subunitNr;
            }

            public int subunitNr
            {
                get;
                set;
            }
        }

        private InvokeProcedure.enumRetVal raeGetSupportedFunctions(List<Object> args)
        {
            raeGetSupportedFunctionsArgs my_args = (raeGetSupportedFunctionsArgs)args[0];

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }

            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0;
                AISGComm.aisgMsgOutAddEp((byte)AISGComm.APDUtype.RAEGetSupportedFunctions, AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)my_args.subunitNr, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 1; // RAW polling
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = (byte)AISGComm.pf_bit.RESPONSE;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 300);

            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    int retval = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(retval, AISGComm.RECEIVED_OK_BIT))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x07);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == my_args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0)
                                {
                                    //OK
                                    if (AISGComm.msg_in.payload.Length == 3)
                                    {
                                        this.Subunits[my_args.subunitNr-1].SupportedFunctions = AISGComm.msg_in.payload[2];
                                        return InvokeProcedure.enumRetVal.no_error;
                                    }
                                }
                                else if ( AISGComm.msg_in.payload[1] == (int)AISGComm.RETCODE.RAE_RETURN_CODES.ret_codes_missing_parameter)
                                {
                                    // FAIL
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(retval, AISGComm.RECEIVED_BUSY_BIT))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x07);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 1) // RR
                {
                    if ((byte)((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15) // DM
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        public InvokeProcedureDelegate InvokeRAEGetSupportedFunctions
        {
            get
            {
                if (_invokeRAEGetSupportedFunctions == null)
                {
                    _invokeRAEGetSupportedFunctions = new InvokeProcedureDelegate(raeGetSupportedFunctions);
                }
                return (_invokeRAEGetSupportedFunctions);
            }
        }

        public class raeGetDeviceDataArgs
        {
            public raeGetDeviceDataArgs(int subunitNr, Fields.enumFieldNo fieldNo)
            {
                this.subunitNr = subunitNr;
                this.fieldNo = fieldNo;
            }

            public int subunitNr
            {
                get;
                set;
            }
            public Fields.enumFieldNo fieldNo
            {
                get;
                set;
            }
        }

        private InvokeProcedure.enumRetVal raeGetDeviceData(List<Object> args)
        {
            raeGetDeviceDataArgs my_args = (raeGetDeviceDataArgs)args[0];

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }

            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0;
                AISGComm.aisgMsgOutAddEp((byte)AISGComm.APDUtype.RAEGetDeviceData, AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)my_args.subunitNr, 0);
                AISGComm.aisgMsgOutAddOctet((byte)my_args.fieldNo, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 1; // RAW polling
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = (byte)AISGComm.pf_bit.RESPONSE;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);

            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    int retval = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(retval, AISGComm.RECEIVED_OK_BIT))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x07);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == my_args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0)
                                {
                                    //OK
                                    if (AISGComm.msg_in.payload.Length == Fields.getFieldLength(my_args.fieldNo, enumAISGVersion.enumAISG20) + 2)
                                    {
                                        // The field is created and added on first read. Later
                                        // reads overwrite the raw value of the same Fields object
                                        // in place.
                                        Fields fields = Subunits[my_args.subunitNr - 1].getField(my_args.fieldNo);
                                        if (fields == null)
                                        {
                                            fields = new Fields();
                                            fields.FieldNo = my_args.fieldNo;
                                            Subunits[my_args.subunitNr - 1].fields.Add(fields);
                                        }
                                        fields.CopyRawValue(AISGComm.msg_in.payload, 2, Fields.getFieldLength(my_args.fieldNo, enumAISGVersion.enumAISG20));
                                        return InvokeProcedure.enumRetVal.no_error;
                                    }
                                }
                                else if ( AISGComm.msg_in.payload[1] == (int)AISGComm.RETCODE.RAE_RETURN_CODES.ret_codes_missing_parameter)
                                {
                                    // FAIL
                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(retval, AISGComm.RECEIVED_BUSY_BIT))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x07);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 1) // RR
                {
                    if ((byte)((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15) // DM
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        public InvokeProcedureDelegate InvokeRAEGetDeviceData
        {
            get
            {
                if (_invokeRAEGetDeviceData == null)
                {
                    _invokeRAEGetDeviceData = new InvokeProcedureDelegate(raeGetDeviceData);
                }
                return (_invokeRAEGetDeviceData);
            }
        }

        public class raeGetWeightingFactorArgs
        {
            public raeGetWeightingFactorArgs(int subunitNr, Fields.enumWeightingFactorFieldNo fieldNo)
            {
                this.subunitNr = subunitNr;
                this.fieldNo = fieldNo;
            }

            public int subunitNr
            {
                get;
                set;
            }
            public Fields.enumWeightingFactorFieldNo fieldNo
            {
                get;
                set;
            }
        }

        /// <summary>
        /// This returns true only when the bytes after offset form one or more complete records.
        /// For example, length 8, offset 2 and recordSize 3 give 6 data bytes, which is two records
        /// and returns true. Length 2 gives 0 data bytes and returns false, so callers reject empty
        /// lists as well as trailing partial records.
        /// </summary>
        private static bool hasWholeRecords(int length, int offset, int recordSize)
        {
            int dataLength = length - offset;
            return dataLength > 0 && dataLength % recordSize == 0;
        }

        private InvokeProcedure.enumRetVal raeGetWeightingFactor(List<Object> args)
        {
            raeGetWeightingFactorArgs my_args = (raeGetWeightingFactorArgs)args[0];

            if (Disconnected)
            {
                return InvokeProcedure.enumRetVal.disconnected;
            }

            if (!Busy)
            {
                SeqNo = (byte)((SeqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0;
                AISGComm.aisgMsgOutAddEp((byte)AISGComm.APDUtype.RAEGetWeightingFactor, AISGVersion);
                AISGComm.aisgMsgOutAddOctet((byte)my_args.subunitNr, 0);
                AISGComm.aisgMsgOutAddOctet((byte)my_args.fieldNo, 0);
            }
            else
            {
                AISGComm.msg_out.frameType = 1; // RAW polling
            }

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = (byte)AISGComm.pf_bit.RESPONSE;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // Weighting-factor replies may be large lists, so this waits 3000 ms instead of the
            // few hundred used by the other procedures.
            AISGComm.SendMsgWithTimeOut(COMPort, 3000);

            if (AISGComm.aisg_no_reply == false && AISGComm.messageGarbled == false)
            {
                if (AISGComm.msg_in.frameType == 0)
                {
                    int retval = AISGComm.decodeMsgIn(this);
                    if (AISGComm.CheckErrorInDecodeMsgInResult(retval, AISGComm.RECEIVED_OK_BIT))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x07);
                        Busy = false;
                        PollStopWatch.Restart();
                        if (AISGComm.msg_in.payload.Length > 1)
                        {
                            if (AISGComm.msg_in.payload[0] == my_args.subunitNr)
                            {
                                if (AISGComm.msg_in.payload[1] == 0)
                                {
                                    //OK
                                    var data = new byte[0];
                                    // bandName accumulates the text form of whichever list field
                                    // is being decoded.
                                    string bandName = string.Empty;
                                    int index = 2;
                                    switch (my_args.fieldNo)
                                    {

                                        case Fields.enumWeightingFactorFieldNo.enumWeightingFactorInfo:
                                            {
                                                // Everything after the subunit and return-code
                                                // octets is treated as text. A payload of exactly 2
                                                // bytes yields an empty array, which is passed to
                                                // the converter.
                                                data = new byte[AISGComm.msg_in.payload.Length - 2];
                                                Array.Copy(AISGComm.msg_in.payload, 2, data, 0, AISGComm.msg_in.payload.Length - 2);
                                                Subunits[my_args.subunitNr - 1].WeightingFactorInfo = Utils.ConvertBytesToString(data);
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        case Fields.enumWeightingFactorFieldNo.enumWeightingFactorVer:
                                            {
                                                data = new byte[AISGComm.msg_in.payload.Length - 2];
                                                Array.Copy(AISGComm.msg_in.payload, 2, data, 0, AISGComm.msg_in.payload.Length - 2);
                                                Subunits[my_args.subunitNr - 1].WeightingFactorVer = Utils.ConvertBytesToString(data);
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        case Fields.enumWeightingFactorFieldNo.enumEleTiltSmaplePointsNum:
                                            {
                                                if (AISGComm.msg_in.payload.Length <= index)
                                                {
                                                    return InvokeProcedure.enumRetVal.invalid_response;
                                                }
                                                Subunits[my_args.subunitNr - 1].EleTiltSmaplePointsNum = AISGComm.msg_in.payload[index++];
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        case Fields.enumWeightingFactorFieldNo.enumEleTiltDeg:
                                            {
                                                // This requires at least one whole 2-byte record
                                                // after the subunit and return-code octets. The
                                                // do/while below reads a record before testing the
                                                // length, so an empty payload would throw.
                                                if (!hasWholeRecords(AISGComm.msg_in.payload.Length, index, 2))
                                                {
                                                    return InvokeProcedure.enumRetVal.invalid_response;
                                                }
                                                do
                                                {
                                                    data = new byte[2] { AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++] };
                                                    // Each 16-bit record is read little-endian by
                                                    // BitConverter on this platform, in tenths of a
                                                    // degree. For example, bytes 0x2C 0x01 give 300,
                                                    // which is printed as "30.0".
                                                    bandName += (Convert.ToDouble(BitConverter.ToInt16(data, 0)) / 10).ToString("0.0");
                                                    // The exact equality works only because
                                                    // hasWholeRecords has already proven that the data
                                                    // after offset 2 is a nonzero multiple of 2. If that
                                                    // check were loosened, an odd length would step past
                                                    // the end and the loop would read out of range.
                                                    if (index == AISGComm.msg_in.payload.Length)
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        bandName += ",";
                                                    }
                                                } while (true);

                                                Subunits[my_args.subunitNr - 1].EleTiltDeg = bandName;
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        case Fields.enumWeightingFactorFieldNo.enumBroadcaseBeamwidthNum:
                                            {
                                                if (AISGComm.msg_in.payload.Length <= index)
                                                {
                                                    return InvokeProcedure.enumRetVal.invalid_response;
                                                }
                                                Subunits[my_args.subunitNr - 1].BroadcaseBeamwidthNum = AISGComm.msg_in.payload[index++];
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        case Fields.enumWeightingFactorFieldNo.enumBroadcaseBeamwidthDeg:
                                            {
                                                if (!hasWholeRecords(AISGComm.msg_in.payload.Length, index, 2))
                                                {
                                                    return InvokeProcedure.enumRetVal.invalid_response;
                                                }
                                                do
                                                {
                                                    data = new byte[2] { AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++] };
                                                    bandName += BitConverter.ToInt16(data, 0).ToString();
                                                    // This uses >= while the tilt loop uses ==. Both
                                                    // stop correctly only because the record-size check
                                                    // already guarantees an even number of data bytes.
                                                    if (index >= AISGComm.msg_in.payload.Length)
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        bandName += ",";
                                                    }
                                                } while (true);

                                                Subunits[my_args.subunitNr - 1].BroadcaseBeamwidthDeg = bandName;
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        case Fields.enumWeightingFactorFieldNo.enumFreqBandNum:
                                            {
                                                if (AISGComm.msg_in.payload.Length <= index)
                                                {
                                                    return InvokeProcedure.enumRetVal.invalid_response;
                                                }
                                                Subunits[my_args.subunitNr - 1].FreqBandNum = AISGComm.msg_in.payload[index++];
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        case Fields.enumWeightingFactorFieldNo.enumFreqBands:
                                            {
                                                // Each band is two 16-bit values, low and high,
                                                // stored in tenths of a MHz. For example, bytes 0x60
                                                // 0x1B decode to 7008, which is shown as "700.8
                                                // MHz".
                                                if (!hasWholeRecords(AISGComm.msg_in.payload.Length, index, 4))
                                                {
                                                    return InvokeProcedure.enumRetVal.invalid_response;
                                                }
                                                int count = 0;
                                                bandName = "\r\nBand | LowFreq | HighFreq\r\n";
                                                do
                                                {
                                                    count++;
                                                    data = new byte[2] { AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++] };
                                                    // BitConverter.ToUInt16 is unsigned, so raw values
                                                    // above 32767 stay positive frequencies.
                                                    // The division by 10 turns tenths into MHz.
                                                    string lf = (Convert.ToDouble(BitConverter.ToUInt16(data, 0)) / 10).ToString("0.0");

                                                    data = new byte[2] { AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++] };
                                                    string hf = (Convert.ToDouble(BitConverter.ToUInt16(data, 0)) / 10).ToString("0.0");

                                                    bandName += string.Format("Band_{0} | {1} MHz | {2} MHz\r\n", count, lf, hf);
                                                } while (index < AISGComm.msg_in.payload.Length);
                                                Subunits[my_args.subunitNr - 1].FreqBands = bandName;
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        case Fields.enumWeightingFactorFieldNo.enumRFPortNum:
                                            {
                                                if (AISGComm.msg_in.payload.Length <= index)
                                                {
                                                    return InvokeProcedure.enumRetVal.invalid_response;
                                                }
                                                Subunits[my_args.subunitNr - 1].RFPortNum = AISGComm.msg_in.payload[index++];
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        case Fields.enumWeightingFactorFieldNo.enumAdvancedParams:
                                            {
                                                // This needs exactly two bytes after the return
                                                // code. Any extra trailing bytes are ignored.
                                                if (AISGComm.msg_in.payload.Length < index + 2)
                                                {
                                                    return InvokeProcedure.enumRetVal.invalid_response;
                                                }
                                                data = new byte[2] { AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++] };
                                                Subunits[my_args.subunitNr - 1].AdvancedParams = BitConverter.ToInt16(data, 0);
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        case Fields.enumWeightingFactorFieldNo.enumAmplitudePgase:
                                            {
                                                // Each port record is 3 bytes: one amplitude byte
                                                // followed by a little-endian 16-bit phase value.
                                                if (!hasWholeRecords(AISGComm.msg_in.payload.Length, index, 3))
                                                {
                                                    return InvokeProcedure.enumRetVal.invalid_response;
                                                }
                                                int count = 0;

                                                bandName = "\r\nRF_Port | Amplitude | Degree\r\n";
                                                do
                                                {
                                                    count++;

                                                    double amplituce = Convert.ToDouble(AISGComm.msg_in.payload[index++]);

                                                    data = new byte[2] { AISGComm.msg_in.payload[index++], AISGComm.msg_in.payload[index++] };
                                                    double pgase = Convert.ToDouble(BitConverter.ToInt16(data, 0));

                                                    // Amplitude is shown in hundredths and phase in
                                                    // tenths of a degree. For example, amplitude byte
                                                    // 150 and phase 0x84 0x03 (900) give "1.50 | 90.0".
                                                    bandName += string.Format("RFPort{0} | {1} | {2} \r\n", count, (amplituce / 100).ToString("0.00"), (pgase / 10).ToString("0.0"));
                                                } while (index < AISGComm.msg_in.payload.Length);
                                                Subunits[my_args.subunitNr - 1].AmplitudePgase = bandName;
                                                return InvokeProcedure.enumRetVal.no_error;
                                            }
                                        default:
                                            // Field numbers not listed above are acknowledged as
                                            // success without storing anything.
                                            return InvokeProcedure.enumRetVal.no_error;
                                    }
                                }
                                else if (AISGComm.msg_in.payload[1] == (int)AISGComm.RETCODE.RAE_RETURN_CODES.ret_codes_missing_parameter)
                                {
                                    if (AISGComm.msg_in.payload.Length > 2)
                                    {
                                        // The third octet is kept as the subunit's FailCode so
                                        // callers can show why the device refused. A 2-byte
                                        // failure reply leaves the previous FailCode in place.
                                        Subunits[my_args.subunitNr - 1].FailCode = AISGComm.msg_in.payload[2];
                                    }

                                    return InvokeProcedure.enumRetVal.fail_retcode;
                                }
                            }
                        }
                    }
                    if (AISGComm.CheckErrorInDecodeMsgInResult(retval, AISGComm.RECEIVED_BUSY_BIT))
                    {
                        AckNo = (byte)((AckNo + 1) & 0x07);
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 1) // RR
                {
                    if ((byte)((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
                    {
                        Busy = true;
                        return InvokeProcedure.enumRetVal.busy;
                    }
                }
                else if (AISGComm.msg_in.frameType == 15) // DM
                {
                    Disconnected = true;
                    return InvokeProcedure.enumRetVal.disconnected;
                }
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        public InvokeProcedureDelegate InvokeRAEGetWeightingFactors
        {
            get
            {
                if (_invokeRAEGetWeightingFactors == null)
                {
                    _invokeRAEGetWeightingFactors = new InvokeProcedureDelegate(raeGetWeightingFactor);
                }
                return (_invokeRAEGetWeightingFactors);
            }
        }

        #endregion

        /// <summary>
        /// Returns 0 on success and 1 on any failure. If the device does not answer GetInfo after
        /// the first address assignment and link setup, the whole sequence is retried once.
        /// </summary>
        public override int connectToBus(enum3GPPRelease threeGPP = enum3GPPRelease.Release_19)
        {
            NotResponding = assignAddress() != 0;
            if (NotResponding) return 1;

            Negotiate3GPPRelease(threeGPP);
            SNRM();

            NotResponding = (uint)invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC) != 0;

            if (NotResponding)
            {
                NotResponding = assignAddress() != 0;
                if (NotResponding) return 1;

                Negotiate3GPPRelease(threeGPP);
                SNRM();
                NotResponding = (uint)invokeProcedure(InvokeGetInfo, TIMEOUT_MSEC) != 0;
            }

            if (NotResponding) return 1;

            bool err;
            // AISG 1.1 has no subunit count procedure. A single subunit is named after the last
            // character of UniqueID, which must therefore be non-empty.
            if (AISGVersion == enumAISGVersion.enumAISG11)
            {
                NotResponding = err = ((uint)invokeProcedure(InvokeEnableDevice, TIMEOUT_MSEC) != 0);
                if (err) return 1;

                // only one subunit
                Subunits = new List<RAESubunit>();
                Subunits.Add(new RAESubunit(UniqueID.Substring(UniqueID.Length - 1, 1)));
            }
            else
            {
                // AISG 2.0 devices must be subscribed to alarms before the subunit count is read.
                // Either failure marks the device as not responding.
                NotResponding = err = ((uint)invokeProcedure(InvokeAlarmSubscribe, TIMEOUT_MSEC) != 0);
                if (err) return 1;

                NotResponding = err = ((uint)invokeProcedure(InvokeRAEGetNumberSubunits, TIMEOUT_MSEC) != 0);
                if (err) return 1;
            }

            return 0;
        }
    }
}
