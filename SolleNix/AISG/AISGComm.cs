/*
 * Builds AISG HDLC frames, sends them on one serial port and decodes the single reply, then runs
 * bus tasks on top of that: device scan, resets and AISG version changes. A caller fills the
 * shared msg_out (aisgMsgOutAddEp, then aisgMsgOutAddOctet), and SendMsgWithTimeOut encodes it
 * with address, control octet, I-field or XID group and FCS, stuffs and writes it, reads one frame
 * back and decodes it into msg_in. It also sets aisg_no_reply, messageGarbled and badChecksum. All
 * of this state is static and shared, so msg_in and the flags must be read before the next send
 * replaces them. The port lock covers Open and the send itself, but not the filling of msg_out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using SolleNix.Protocol;

namespace SolleNix.AISG
{
    /// <summary>
    /// The AISG/HDLC link layer of the program: one serial bus, one shared outgoing message
    /// (msg_out) and the last received, decoded message (msg_in). Callers fill msg_out, call
    /// SendMsgWithTimeOut and read msg_in and the reply flags.
    /// </summary>
    public static class AISGComm
    {
        /// <summary>
        /// One frame in decoded form. As a struct it is copied on assignment, but the payload array
        /// and the parameters object inside the copy are still the same references.
        /// </summary>
        [Serializable]
        public struct aisg_msg_struct
        {
            /// <summary>
            /// HDLC station address. 0xFF is the broadcast address used by the scan and the resets,
            /// and SendMsgWithTimeOut checks for it to detect a second answering device.
            /// </summary>
            public byte address;
            /// <summary>Normalised control value: 0x00 I, 0x01 RR, 0x0F DM, 0x63 UA, 0x83 SNRM, 0xAF XID.</summary>
            public byte frameType;
            /// <summary>
            /// N(S). Only its low three bits reach the wire through controlOctet, so values wrap
            /// modulo 8.
            /// </summary>
            public byte seqNo;
            /// <summary>
            /// N(R), also masked to three bits in controlOctet.
            /// </summary>
            public byte ackNo;
            /// <summary>
            /// Poll/final flag. Only bit 0 is used, and controlOctet moves it to bit 4 of the
            /// control octet.
            /// </summary>
            public byte pf;
            public byte ep;
            /// <summary>
            /// XID user parameter group. encodeFrame writes it only when frameType is 0xAF and both
            /// the object and its user group are non-null.
            /// </summary>
            public Identifier parameters;
            /// <summary>
            /// I-field parameter octets that follow the procedure code and its 16-bit length.
            /// encodeFrame treats null as empty.
            /// </summary>
            public byte[] payload;
        }

        /// <summary>
        /// Empty subclass so the message struct can hold an HDLCBuf.Identifier. decodeFrame copies
        /// the decoded user group into it.
        /// </summary>
        [Serializable]
        public class Identifier : HDLCBuf.Identifier { }

        /// <summary>
        /// Starts as a default struct with null payload and parameters, which is valid because
        /// encodeFrame and aisgMsgOutAddOctet treat a null payload as empty.
        /// </summary>
        public static aisg_msg_struct msg_out;
        /// <summary>
        /// Starts empty rather than default, so readers such as scanBranch find a non-null payload
        /// and user group even before the first reply arrives.
        /// </summary>
        public static aisg_msg_struct msg_in = emptyMessage();
        /// <summary>
        /// Opened by Open. SendMsgWithTimeOut reopens it when it is closed or its name differs from
        /// the requested port.
        /// </summary>
        public static SerialPort serial_port;
        /// <summary>
        /// Set true at the start of every send and cleared only after a complete frame is read, so
        /// it also stays true when the send throws.
        /// </summary>
        public static bool aisg_no_reply;
        /// <summary>
        /// True for a bad FCS, a frame HDLCBuf cannot decode, or extra bytes after a broadcast
        /// reply. scanBranch reads it as the sign that several devices answered.
        /// </summary>
        public static bool messageGarbled;
        public static bool badChecksum;
        /// <summary>The last frames sent and received, in hex, for a failure report.</summary>
        public static List<string> AISGTraceList = new List<string>();

        private static enumAISGVersion _msgOutVersion = enumAISGVersion.enumAISG20;
        /// <summary>
        /// Serialises Open and whole send/receive cycles. C# locks are reentrant on one thread, so
        /// SendMsgWithTimeOut can call Open while it holds this lock.
        /// </summary>
        private static readonly object _portLock = new object();

        #region Constants

        /// <summary>
        /// These four constants are the same bits that decodeMsgIn sets: 0x20 for the expected
        /// reply and 0x10 for the unsolicited procedure.
        /// </summary>
        public const int RECEIVED_OK_BIT = 0x20;
        public const int RECEIVED_BUSY_BIT = 0x10;
        public const int DecodeMsgInAndCheckAddressNotError = 0x20;
        public const int IsNotAddressNotFoundOrNotBusy = 0x10;

        /// <summary>
        /// Values for aisg_msg_struct.frameType. Several names share one value; controlOctet and
        /// encodeFrame compare against I_FRAME only.
        /// </summary>
        public static class FrameType
        {
            public const byte I_FRAME = 0x00;
            public const byte S_FRAME_RR = 0x01;
            public const byte S_FRAME_DM = 0x0F;
            public const byte frmtHDLCCmdI = 0x00;
            public const byte frmtHDLCCmdRR = 0x01;
            public const byte frmtHDLCRespRR = 0x01;
            public const byte frmtHDLCCmdDISC = 0x0F;
        }

        public const byte FRAME_INFORMATION = 0x00;
        public const byte FRAME_SUPERVISORY = 0x01;
        public const byte FRAME_UNUMBERED = 0x0F;
        /// <summary>
        /// Bit values matching the mismatch bits of the decodeMsgIn result, with 0x10 for the alarm
        /// case.
        /// </summary>
        public const int BIT_FLAG_ACK_NO = 0x01;
        public const int BIT_FLAG_SEQ_NO = 0x02;
        public const int BIT_FLAG_EP = 0x08;
        public const int BIT_FLAG_ALARM = 0x10;

        public enum decodeMsgInError
        {
            ERR_DEVICE_ALARM_INDICATION = 0x10,
            ERR_DECODEMSG_NO_ERROR = 0x20,
        }

        /// <summary>
        /// The decodeMsgIn result bits under readable names, for use with
        /// CheckErrorInDecodeMsgInResult.
        /// </summary>
        public static class decode_MsgIn_Result
        {
            public const int InvalidAckNo = 0x01;
            public const int InvalidSeqNo = 0x02;
            public const int InvalidEP = 0x08;
            public const int AlarmInd = 0x10;
            public const int OK = 0x20;
        }

        /// <summary>
        /// Procedure codes: the AISG 2.0 ones, and the vendor commands sent after "AN" in the
        /// vendor procedure MTP_VENDORSPECIFIC.
        /// </summary>
        public static class EP
        {
            public const byte GetEquipmentData = 0x05;
            public const byte AISG20_DOWNLOAD_START = 0x40;
            public const byte AISG20_DATABLOCK_SEGMENT = 0x41;
            public const byte AISG20_DOWNLOAD_END = 0x42;
            /// <summary>
            /// ConvertFacotryEpToString skips this name by name, so 0x90 is always printed as hex.
            /// </summary>
            public const byte MTP_VENDORSPECIFIC = 0x90;

            /// <summary>
            /// The vendor command codes from 0xA0 to 0xA2 have the same values as the
            /// EP_ASD_AUTOSET constants further down, so a code is only meaningful together with
            /// the procedure that carries it.
            /// </summary>
            public const byte VENDOR_GET_LIVE_COUNTERS = 0x60;
            public const byte VENDORSPECIFIC_GET_TEMP_COUNTERS = 0x61;
            public const byte VENDORSPECIFIC_INIT_LIFE_COUNTERS = 0x63;
            public const byte VENDOR_INIT_TEMP_COUNTERS = 0x64;
            public const byte VENDOR_GET_ANTENNA_HEADER = 0xA0;
            public const byte VENDOR_SET_ANTENNA_HEADER = 0xA1;
            public const byte GET_ANTENNA_INFO = 0xA2;
            public const byte VENDOR_SET_ANTENNA_DATA = 0xA3;
            public const byte VENDOR_GET_ANTENNA_TABLE = 0xA4;
            public const byte VENDOR_SET_ANTENNA_TABLE = 0xA5;
            public const byte VENDOR_RESET_ALLTABLE_MARK = 0xA6;
            public const byte VENDOR_GET_BOOST_MODE = 0xA7;
            public const byte VENDOR_SET_BOOST_MODE = 0xA8;
            public const byte VENDOR_GET_DRIVECONFIG = 0xA9;
            public const byte VENDOR_GETANTENNA_CONFIGDATA = 0xAA;
            public const byte VENDOR_SET_ANTENNA_CONFIGDATA = 0xAB;
            public const byte VENDOR_INIT_OPERATION_DATE = 0xB0;
            public const byte VENDOR_SET_AISG_SN = 0xB1;
            public const byte VENDOR_GET_PCBSN = 0xB4;
            public const byte VENDOR_SET_PCBSN = 0xB5;
            public const byte VENDOR_SET_PRODUCTION_DATE = 0xB6;
            public const byte VENDOR_GET_PRODUCTION_DATE = 0xB7;
            public const byte VENDOR_SET_PROTOCOL_MODE = 0xB8;
            public const byte VENDOR_GET_PROTOCOL_MODE = 0xBA;
            public const byte VENDOR_SET_JAM_RETRIES = 0xBB;
            public const byte FAST_SET_TILT = 0xBC;
            public const byte VENDOR_DOFACTORYCALIBRATION = 0xD0;
            public const byte VENDOR_GET_CALIBRAIONTABLE = 0xD1;
            public const byte VENDOR_GET_SENSOR_POSITION = 0xD3;
            public const byte SET_POSITION = 0xD4;
            public const byte FIND_RANGE = 0xD5;
            public const byte VENDOR_RUN_MOTOR = 0xD6;
            public const byte CRETCalibrateEncoderFromLocationInFlash = 0xD7;
            public const byte VENDOR_GET_INDEX_INDEX = 0xD8;
            public const byte VENDOR_SET_INDEX_INDEX = 0xD9;
            public const byte VENDOR_PING_ACCELEROMETER = 0xDA;
            public const byte VENDOR_ACCELROMETER_CALIBRATE = 0xDB;
            public const byte VENDOR_GET_TELEMETRY = 0xE0;
            public const byte VENDOR_GET_TEMPERATURE = 0xE1;
            public const byte VENDOR_GET_MOTOR_STATISTICS = 0xE3;
            public const byte VENDOR_GET_ENCODER_STATISTICS = 0xE4;
            public const byte VENDOR_GET_POSITION_SENSING = 0xE8;

            /// <summary>
            /// The name of a vendor command, or its hex value.
            /// </summary>
            public static string ConvertFacotryEpToString(byte ep)
            {
                // Every field of EP is a byte constant, so the cast holds for each one. When two
                // names share a value, FirstOrDefault returns whichever field reflection lists
                // first. For example, 0xD4 gives "SET_POSITION" and 0x90 gives "0x90".
                System.Reflection.FieldInfo field = typeof(EP).GetFields().FirstOrDefault(f => f.Name != "MTP_VENDORSPECIFIC" && (byte)f.GetValue(null) == ep);
                return field != null ? field.Name : "0x" + ep.ToString("X2");
            }

            /// <summary>
            /// The name of an AISG 2.0 procedure, or its hex value.
            /// </summary>
            public static string ConvertAISG20EpToString(byte ep)
            {
                // The procedure names are the long ones; I, RR, DM, UA, XID, DONE and FAIL are not.
                System.Reflection.FieldInfo field = typeof(RETCODE).GetFields().FirstOrDefault(f => f.Name.Length > 4 && (byte)f.GetValue(null) == ep);
                return field != null ? field.Name : "0x" + ep.ToString("X2");
            }
        }

        /// <summary>
        /// These enums restate the frameType values 0x00, 0x01 and 0x0F under other names.
        /// </summary>
        public enum FRAMETYPE
        {
            _I = 0x00,
            _S = 0x01,
            _DM = 0x0F,
        }

        public enum frameTypes
        {
            enumInfo = 0x00,
            enumReceiveReady = 0x01,
            enumDisconnect = 0x0F,
        }

        public enum enumfmt
        {
            enumIFrame = 0x00,
            enumSFrame = 0x01,
            enumUFrame = 0x0F,
        }

        public enum POLLFINAL
        {
            F = 1,
        }

        public enum poll
        {
            enumPFBitSetByMaster = 1,
        }

        public enum pf_bit
        {
            RESPONSE = 1,
        }

        /// <summary>
        /// Same bit values as the N(R), N(S) and procedure mismatch bits of decodeMsgIn.
        /// </summary>
        public enum CHECK
        {
            WRONG_ACK = 0x01,
            WRONG_SEQ = 0x02,
            WRONG_EP = 0x08,
        }

        public enum RESPONSECODE
        {
            RESP_ALARM_INDICATION = 0x10,
            RESP_NEGATIVE_COMPLETION = 0x20,
        }

        public enum MsgInResult
        {
            E_AnsInvAckNr = 0x01,
            E_AnsInvSeqNr = 0x02,
            E_AnsInvEP = 0x08,
            E_AnsInvInfoField = 0x10,
            S_AnsGoodMessage = 0x20,
        }

        public enum DecodeMsgInErrors
        {
            ErrorTransient = 0x10,
            NoError = 0x20,
        }

        public enum MsgInDecodeResult
        {
            enumAckNumberMisMatch = 0x01,
            enumSeqNoMisMatch = 0x02,
            enumEPMismatch = 0x08,
            enumDeviceAlarm = 0x10,
            enumResponseCompleted = 0x20,
        }

        public enum READ_TYPE
        {
            READ_INVALID_ACK = 0x01,
            READ_INVALID_SEQ = 0x02,
            READ_INVALID_EP = 0x08,
            READ_FAILURE_IND = 0x10,
            READ_WITH_AIGMMSG_IND = 0x20,
        }

        public enum enumParsingMsgErrors
        {
            particle_rejected = 0x10,
            form_bad_message = 0x20,
        }

        /// <summary>
        /// These enums give 0x00 and 0x0B under other names, the same values as RETCODE.DONE and
        /// RETCODE.FAIL.
        /// </summary>
        public enum Return_Code
        {
            OK = 0x00,
            FAIL = 0x0B,
        }

        public enum OpCode
        {
            FAIL_RETCODE = 0x0B,
        }

        public enum AISG_COMPLETION
        {
            CD_NO_ERROR = 0x00,
            CD_PARAMETERS = 0x0B,
        }

        public enum RETCODE_TYPE
        {
            A_RetCodeAccepted = 0x00,
            F_RetCodeRejected = 0x0B,
        }

        public enum enumAISGResponseCode
        {
            responseCodeOk = 0x00,
            responseCodeErrorMessage = 0x0B,
        }

        public enum enumFunctionErrorCode
        {
            enumFunctionNotAccepted = 0x0B,
        }

        public enum OctetCode
        {
            enumOctetString = 0,
        }

        /// <summary>
        /// Values 0x74, 0x75, 0x77, 0x78 and 0x7A are the same as the EP_ constants declared below.
        /// </summary>
        public enum enumAISGEP
        {
            setTMAMode = 0x70,
            getTMAMode = 0x71,
            setTMAGain = 0x72,
            getTMAGain = 0x73,
            setDeviceData = 0x74,
            getDeviceData = 0x75,
            createTest = 0x76,
            clearActiveAlarm = 0x77,
            getActiveAlarm = 0x78,
            getSupportedFunctions = 0x7A,
        }

        public enum APDUtype
        {
            RAEGetWeightingFactor = 0x73,
            RAEGetDeviceData = 0x75,
            RAEClearActiveAlarms = 0x77,
            RAEGetActiveAlarms = 0x78,
            RAEGetNumberSubunits = 0x79,
            RAEGetSupportedFunctions = 0x7A,
        }

        /// <summary>Alarm codes, from the AISG return code table (AISGParse).</summary>
        public enum alarmId
        {
            tiltFailCurrent = 0x02,
            pushButtonStuck = 0x03,
            tiltFailCalibration = 0x0E,
            failVSWR = 0x11,
            tiltFailEarth = 0x27,
        }

        /// <summary>
        /// Shares 0x02, 0x0E, 0x11 and 0x27 with alarmId, and adds 0x0F.
        /// </summary>
        public enum AOCode
        {
            enumMotorCurrentError = 0x02,
            enumTemperatureCompenstationError = 0x0E,
            enumVoltageError = 0x0F,
            enumVSWRError = 0x11,
            enumTiltError = 0x27,
        }

        public enum enumRemoteUnitAlarm
        {
            enumCommunicationFailure = 0x11,
            enumMotorSystemFailure = 0x1A,
            enumTMAFailure = 0x1B,
        }

        /// <summary>
        /// Procedure codes as plain constants. Values 0xA0 to 0xA2 coincide with vendor command
        /// codes in EP.
        /// </summary>
        public const byte EP_SET_DEVICE_DATA = 0x74;
        public const byte EP_GET_DEVICE_DATA = 0x75;
        public const byte EP_ASD_CLEAR_ACTIVE_ALARMS = 0x77;
        public const byte EP_ASD_GET_ALARM_STATUS = 0x78;
        public const byte EP_ASD_GET_SUPPORTED_FUNCTIONS = 0x7A;
        public const byte EP_ASD_CALIBRATE = 0x80;
        public const byte EP_ASD_SET_TARGET_MECH_TILT = 0x81;
        public const byte EP_ASD_GET_TARGET_MECH_TILT = 0x82;
        public const byte EP_ASD_GET_MECH_TILT = 0x91;
        public const byte EP_ASD_GET_MECH_TILT_THRESHOLDS = 0x93;
        public const byte EP_ASD_SET_TARGET_MECH_ROLL = 0x94;
        public const byte EP_ASD_GET_TARGET_MECH_ROLL = 0x95;
        public const byte EP_ASD_GET_MECH_ROLL = 0x96;
        public const byte EP_ASD_GET_MECH_ROLL_THRESHOLDS = 0x98;
        public const byte EP_ASD_SET_TARGET_MECH_AZIMUTH = 0x99;
        public const byte EP_ASD_GET_TARGET_MECH_AZIMUTH = 0x9A;
        public const byte EP_ASD_GET_MECH_AZIMUTH = 0x9B;
        public const byte EP_ASD_GET_MECH_AZIMUTH_THRESHOLDS = 0x9D;
        public const byte EP_ASD_AUTOSET_MECH_TARGET_TILT = 0xA0;
        public const byte EP_ASD_AUTOSET_MECH_TARGET_ROLL = 0xA1;
        public const byte EP_ASD_AUTOSET_MECH_TARGET_AZIMUTH = 0xA2;

        /// <summary>
        /// Mixes the normalised frame type values (I, RR, DM, UA, XID), the completion codes DONE
        /// and FAIL, and the AISG 2.0 procedure codes. ConvertAISG20EpToString tells the procedure
        /// codes apart from the rest only by name length.
        /// </summary>
        public static class RETCODE
        {
            public enum RAE_RETURN_CODES
            {
                /// <summary>
                /// Same value as FAIL below.
                /// </summary>
                ret_codes_missing_parameter = 0x0B,
            }

            public const byte I = 0x00;
            public const byte RR = 0x01;
            public const byte DM = 0x0F;
            public const byte UA = 0x63;
            public const byte XID = 0xAF;
            public const byte DONE = 0x00;
            public const byte FAIL = 0x0B;
            public const byte Reset = 0x03;
            public const byte Get_Information = 0x05;
            public const byte Selftest = 0x0A;
            public const byte Alarm_Subscribe = 0x12;
            public const byte Antenna_Calibrate = 0x80;
            public const byte Antenna_Set_Tilt = 0x81;
            public const byte Antenna_Get_Tilt = 0x82;
            public const byte Antenna_Set_Device_Data = 0x83;
            public const byte Antenna_Get_Device_Data = 0x84;
            public const byte Antenna_Clear_Active_Alarms = 0x86;
            public const byte Antenna_Get_Alarm_Status = 0x87;
            public const byte Antenna_Get_Number_Antennas = 0x88;

            public static class FAIL_Retcode
            {
                /// <summary>
                /// True for a named AISG return code other than OK.
                /// </summary>
                public static bool validFailRetCodeWithProcedure(byte retCode, byte procedure)
                {
                    // A zero code short-circuits to false without building an Alarm. Any other
                    // code is true only when Alarm's ToString for that code is non-empty.
                    return retCode != 0 && new Alarm(retCode).ToString().Length > 0;
                }
            }

            /// <summary>
            /// The name of a return or alarm code, or its hex value when the code has no name.
            /// </summary>
            public static string ConvertToString(byte retCode, string prodNr)
            {
                // Alarm supplies the name. An empty string falls back to hex, so for example 0x5A
                // with no name gives "0x5A".
                string text = new Alarm(retCode).ToString();
                return text.Length > 0 ? text : "0x" + retCode.ToString("X2");
            }
        }

        #endregion

        #region Message building

        /// <summary>
        /// Starts a new I-field: the procedure code and an empty parameter list. A new payload is
        /// allocated so a saved copy of msg_out keeps its own.
        /// </summary>
        public static void aisgMsgOutAddEp(byte ep, enumAISGVersion version)
        {
            // Must come before any aisgMsgOutAddOctet call for the message, because it drops the
            // octets already added.
            msg_out.ep = ep;
            msg_out.payload = new byte[0];
            // Kept for encodeFrame until the next call, so every later send of msg_out uses this
            // version.
            _msgOutVersion = version;
        }

        /// <summary>
        /// Appends one parameter octet; the format argument is not used on the wire.
        /// </summary>
        public static void aisgMsgOutAddOctet(byte octet, byte format = 0)
        {
            // A null payload, as msg_out has before any aisgMsgOutAddEp call, counts as empty.
            byte[] payload = msg_out.payload ?? new byte[0];
            // Array.Resize allocates a new array when the length changes, so a copy of msg_out
            // taken earlier keeps its shorter payload.
            Array.Resize(ref payload, payload.Length + 1);
            payload[payload.Length - 1] = octet;
            msg_out.payload = payload;
        }

        public static bool CheckErrorInDecodeMsgInResult(int result, int flag)
        {
            // Tests any of the flag bits. For example, a result of 0x22 with flag 0x02 gives true,
            // and with flag 0x01 gives false.
            return (result & flag) != 0;
        }

        /// <summary>
        /// Checks the received I frame against the request and the device's link counters.
        /// 0x20 the reply to the request, 0x10 an alarm indication or other unsolicited procedure,
        /// 0x08 another procedure; 0x02 N(S) is not the expected one, 0x01 N(R) is not.
        /// </summary>
        public static int decodeMsgIn(Device device)
        {
            int result;
            // This test comes first, so a request whose own procedure is 0x07 counts as answered
            // (0x20) and not as unsolicited.
            if (msg_in.ep == msg_out.ep)
            {
                result = 0x20;
            }
            else if (msg_in.ep == 0x07)
            {
                result = 0x10;
            }
            else
            {
                result = 0x08;
            }
            // device.AckNo holds the N(S) expected from the device, so any other value sets 0x02.
            if (msg_in.seqNo != device.AckNo)
            {
                result |= 0x02;
            }
            // The reply must acknowledge the next sequence number modulo 8. For example,
            // device.SeqNo 7 expects ackNo 0. A reply with the right procedure and N(S) but ackNo
            // 5 returns 0x21.
            if (msg_in.ackNo != ((device.SeqNo + 1) & 0x07))
            {
                result |= 0x01;
            }
            return result;
        }

        #endregion

        #region Frames

        /// <summary>
        /// The non-null payload, parameters and user group let callers read msg_in fields without
        /// null checks after a timeout or a garbled frame.
        /// </summary>
        private static aisg_msg_struct emptyMessage()
        {
            aisg_msg_struct msg = new aisg_msg_struct();
            msg.payload = new byte[0];
            msg.parameters = new Identifier();
            msg.parameters.user = new Identifier.USER_GROUP();
            return msg;
        }

        private static byte controlOctet(aisg_msg_struct msg)
        {
            int pf = (msg.pf & 0x01) << 4;
            if (msg.frameType == FrameType.I_FRAME)
            {
                return (byte)(((msg.ackNo & 0x07) << 5) | pf | ((msg.seqNo & 0x07) << 1));
            }
            // S frames have low bits 01. RR with ackNo 2 and pf 1 gives 0x51. DM (0x0F) has low
            // bits 11, so it takes the unnumbered path below.
            if ((msg.frameType & 0x03) == 0x01)
            {
                return (byte)(((msg.ackNo & 0x07) << 5) | pf | msg.frameType);
            }
            // Unnumbered frames only add P/F. For example, XID 0xAF gives 0xBF, SNRM 0x83 gives
            // 0x93 and DM gives 0x1F.
            return (byte)(msg.frameType | pf);
        }

        private static void addParameter(List<byte> field, byte id, byte[] value)
        {
            field.Add(id);
            // The length is one octet, so a value must stay at or below 255 octets to be described
            // correctly.
            field.Add((byte)value.Length);
            field.AddRange(value);
        }

        /// <summary>
        /// The XID user parameter group: only the parameters that are set are written.
        /// </summary>
        private static byte[] encodeUserParams(HDLCBuf.Identifier.USER_GROUP user)
        {
            // Zero numbers and empty arrays count as absent. Parameters are written in this fixed
            // order, so a zero address or zero device type cannot be sent.
            List<byte> group = new List<byte>();
            if (user.unique_id.Length > 0)
            {
                addParameter(group, HDLCBuf.Identifier.USER_GROUP.UNIQUE_ID, user.unique_id);
            }
            if (user.hdlc_address != 0)
            {
                addParameter(group, HDLCBuf.Identifier.USER_GROUP.HDLC_ADDRESS, new[] { user.hdlc_address });
            }
            if (user.bit_mask.Length > 0)
            {
                addParameter(group, HDLCBuf.Identifier.USER_GROUP.BIT_MASK, user.bit_mask);
            }
            if (user.device_type != 0)
            {
                addParameter(group, HDLCBuf.Identifier.USER_GROUP.DEVICE_TYPE, new[] { user.device_type });
            }
            if (user.release_id != 0)
            {
                addParameter(group, HDLCBuf.Identifier.USER_GROUP.RELEASE_ID, new[] { user.release_id });
            }
            if (user.vendor_code.Length > 0)
            {
                addParameter(group, HDLCBuf.Identifier.USER_GROUP.VENDOR_CODE, user.vendor_code);
            }
            if (user.reset_device)
            {
                addParameter(group, HDLCBuf.Identifier.USER_GROUP.RESET_DEVICE, new byte[0]);
            }
            if (user.aisg_version_id != 0)
            {
                addParameter(group, HDLCBuf.Identifier.USER_GROUP.AISG_VERSION_ID, new[] { user.aisg_version_id });
            }
            if (user.device_type_substance.Length > 0)
            {
                addParameter(group, HDLCBuf.Identifier.USER_GROUP.DEVICE_TYPE_SUBSTANCE, user.device_type_substance);
            }
            // The group header is inserted last so that its length octet counts only the
            // parameters. For example, a 2-octet unique ID and a 2-octet mask give 4 + 4 = 8, and
            // the whole group is 11 octets.
            group.InsertRange(0, new[] { HDLCBuf.Identifier.FORMAT_IDENTIFIER, HDLCBuf.Identifier.USER_GROUP_IDENTIFIER, (byte)group.Count });
            return group.ToArray();
        }

        private static int fcs(IEnumerable<byte> bytes)
        {
            // Table-driven reflected CRC. Each octet indexes the table with the low byte of crc
            // XOR octet, and the register shifts right by eight.
            int crc = Checksum.FCS_INITIAL;
            foreach (byte b in bytes)
            {
                crc = (crc >> 8) ^ Checksum.fcs_table((crc ^ b) & 0xFF);
            }
            // The result is the ones' complement truncated to 16 bits.
            return ~crc & 0xFFFF;
        }

        /// <summary>
        /// The frame of a message, with its flags and FCS, before byte stuffing.
        /// </summary>
        public static byte[] encodeFrame(aisg_msg_struct msg, enumAISGVersion version)
        {
            List<byte> frame = new List<byte> { msg.address, controlOctet(msg) };
            if (msg.frameType == FrameType.I_FRAME)
            {
                byte[] payload = msg.payload ?? new byte[0];
                if (version == enumAISGVersion.enumAISG11)
                {
                    // Only the AISG 1.1 layout puts an extra 0x01 octet before the procedure code.
                    frame.Add(0x01);
                }
                frame.Add(msg.ep);
                // The payload length goes low octet first. For example, 3 octets give 03 00 and
                // 300 octets give 2C 01.
                frame.Add((byte)payload.Length);
                frame.Add((byte)(payload.Length >> 8));
                frame.AddRange(payload);
            }
            else if (msg.frameType == 0xAF && msg.parameters != null && msg.parameters.user != null)
            {
                frame.AddRange(encodeUserParams(msg.parameters.user));
            }
            // The FCS covers address through I-field and is appended low octet first. The flags
            // are added afterwards, so they are not part of it.
            int check = fcs(frame);
            frame.Add((byte)check);
            frame.Add((byte)(check >> 8));
            frame.Insert(0, 0x7E);
            frame.Add(0x7E);
            // Example: SNRM to address 3 with pf 1 gives 7E 03 93 followed by the two FCS octets
            // and 7E, before stuffing.
            return frame.ToArray();
        }

        /// <summary>
        /// Escapes 0x7E and 0x7D between the flags as 0x7D, b ^ 0x20.
        /// </summary>
        public static byte[] stuff(byte[] frame)
        {
            // The first and last octets are the flags and pass through unescaped, which assumes at
            // least two octets as encodeFrame always produces.
            List<byte> wire = new List<byte> { frame[0] };
            for (int i = 1; i < frame.Length - 1; i++)
            {
                if (frame[i] == 0x7E || frame[i] == 0x7D)
                {
                    wire.Add(0x7D);
                    // For example, 0x7E inside the frame becomes 7D 5E, and 0x7D becomes 7D 5D.
                    wire.Add((byte)(frame[i] ^ 0x20));
                }
                else
                {
                    wire.Add(frame[i]);
                }
            }
            wire.Add(frame[frame.Length - 1]);
            return wire.ToArray();
        }

        /// <summary>
        /// Decodes an unstuffed frame with its flags and FCS. A bad FCS, fewer than four octets
        /// between the flags, an unknown control octet or a short I-field make it garbled.
        /// </summary>
        public static aisg_msg_struct decodeFrame(byte[] frame, out bool garbled, out bool checksumBad)
        {
            aisg_msg_struct msg = emptyMessage();
            // Strips both flags. For a frame of zero or one octet the body is empty.
            byte[] body = frame.Skip(1).Take(Math.Max(frame.Length - 2, 0)).ToArray();
            // Fewer than four octets cannot hold address, control and a two-octet FCS, so such a
            // frame is rejected before the checksum routine sees it.
            checksumBad = body.Length < 4 || !Checksum.fcsCheck(body);
            garbled = checksumBad;
            if (garbled)
            {
                // On a bad FCS only the empty message is returned, and both flags are true.
                return msg;
            }

            // The FCS octets are dropped before HDLCBuf parses the frame.
            HDLCBuf buf = new HDLCBuf(body.Take(body.Length - 2).ToArray());
            try
            {
                // A failed or out-of-range decode marks the frame garbled, but the fields below
                // are still copied, so a caller can look at partial data. badChecksum stays false
                // in this case.
                garbled = !buf.decode();
            }
            catch (IndexOutOfRangeException)
            {
                garbled = true;
            }
            msg.address = buf.address;
            if (buf.ctl != null)
            {
                // With no control octet decoded, frame type, sequence numbers and P/F stay zero
                // from emptyMessage.
                msg.frameType = (byte)buf.ctl.frameType;
                msg.seqNo = buf.ctl.seqNo;
                msg.ackNo = buf.ctl.ackNo;
                msg.pf = buf.ctl.pf;
            }
            msg.ep = buf.ep;
            msg.payload = buf.payload ?? new byte[0];
            // Only the user group is copied. Without one, msg_in keeps the empty group from
            // emptyMessage.
            if (buf.parameters != null && buf.parameters.user != null)
            {
                msg.parameters.user = buf.parameters.user;
            }
            return msg;
        }

        /// <summary>
        /// Decodes a raw frame for the trace: sets messageGarbled and badChecksum, and leaves
        /// msg_in as it is.
        /// </summary>
        public static void decodeMsgWithRxBuff(byte[] rawFrame)
        {
            // The out arguments write straight into the static flags. The next send resets them.
            decodeFrame(rawFrame, out messageGarbled, out badChecksum);
        }

        #endregion

        #region Serial port

        /// <summary>
        /// Opens the bus port at 9600 8N1, closing the one open before.
        /// </summary>
        public static void Open(string portName)
        {
            lock (_portLock)
            {
                // Closing the previous port releases it before a port with another or the same
                // name is opened.
                if (serial_port != null && serial_port.IsOpen)
                {
                    serial_port.Close();
                }
                serial_port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
                serial_port.Open();
                // Drops anything that arrived before this program started listening, so it cannot
                // be read as a reply.
                serial_port.DiscardInBuffer();
            }
        }

        private static void trace(byte[] frame, AISGParse.Direction direction)
        {
            // Locks the list itself, and keeps only the latest 200 entries by dropping the oldest.
            // Each entry holds time, direction and the unstuffed frame as dash-separated hex.
            lock (AISGTraceList)
            {
                AISGTraceList.Add(DateTime.Now.ToString("HH:mm:ss.fff ") + direction + " " + BitConverter.ToString(frame));
                if (AISGTraceList.Count > 200)
                {
                    AISGTraceList.RemoveAt(0);
                }
            }
            if (Global.EnableAISGTrace)
            {
                // The trace list is always kept, but the interpreted line is logged only when
                // tracing is enabled.
                CSLog.AISG.WriteLine(AISGParse.InterpretFrame(frame, direction, DateTime.Now.ToString("HH:mm:ss.fff")));
            }
        }

        /// <summary>
        /// Reads one flag-delimited frame, unstuffed and with its flags, or null when none is
        /// complete within the time.
        /// </summary>
        private static byte[] readFrame(int timeoutMs)
        {
            List<byte> frame = new List<byte>();
            bool inFrame = false;
            bool escaped = false;
            Stopwatch watch = Stopwatch.StartNew();
            // Octets before the first flag are ignored.
            while (watch.ElapsedMilliseconds < timeoutMs)
            {
                int b;
                try
                {
                    // Each read waits only for the time left, and at least 1 ms, so the total wait
                    // stays close to timeoutMs. A partial frame at timeout is dropped and null is
                    // returned.
                    serial_port.ReadTimeout = Math.Max(1, timeoutMs - (int)watch.ElapsedMilliseconds);
                    b = serial_port.ReadByte();
                }
                catch (TimeoutException)
                {
                    break;
                }
                if (b == 0x7E)
                {
                    // A flag that closes an empty frame only restarts collection. This way
                    // back-to-back flags and idle flags never yield an empty frame.
                    if (inFrame && frame.Count > 0)
                    {
                        // The flags are put back because decodeFrame and trace expect them around
                        // the frame.
                        frame.Insert(0, 0x7E);
                        frame.Add(0x7E);
                        return frame.ToArray();
                    }
                    inFrame = true;
                    frame.Clear();
                }
                else if (inFrame && b == 0x7D)
                {
                    escaped = true;
                }
                else if (inFrame)
                {
                    // Unstuffs the octet after 0x7D. For example, 7D 5E becomes 0x7E.
                    frame.Add((byte)(escaped ? b ^ 0x20 : b));
                    escaped = false;
                }
            }
            return null;
        }

        /// <summary>
        /// Sends msg_out on the named port and waits up to timeoutMs for the reply, which is
        /// decoded into msg_in. aisg_no_reply is set when no complete frame came back; a second
        /// frame right after the first (two devices answering one broadcast) garbles the reply.
        /// </summary>
        public static void SendMsgWithTimeOut(string comPort, int timeoutMs = 500)
        {
            lock (_portLock)
            {
                // Reset before anything can fail, so a timeout or exception leaves the no-reply
                // state with an empty msg_in.
                aisg_no_reply = true;
                messageGarbled = false;
                badChecksum = false;
                msg_in = emptyMessage();
                try
                {
                    if (serial_port == null || !serial_port.IsOpen || serial_port.PortName != comPort)
                    {
                        Open(comPort);
                    }
                    byte[] frame = encodeFrame(msg_out, _msgOutVersion);
                    trace(frame, AISGParse.Direction.Command);
                    // Clears stale bytes right before writing, so an earlier late reply cannot be
                    // taken as the answer to this request.
                    serial_port.DiscardInBuffer();
                    byte[] wire = stuff(frame);
                    serial_port.Write(wire, 0, wire.Length);

                    byte[] reply = readFrame(timeoutMs);
                    if (reply == null)
                    {
                        return;
                    }
                    trace(reply, AISGParse.Direction.Response);
                    bool garbled;
                    bool checksumBad;
                    aisg_msg_struct decoded = decodeFrame(reply, out garbled, out checksumBad);
                    // After a broadcast, any bytes still arriving 50 ms after the first frame mean
                    // a second device answered. scanBranch takes that as a collision and splits
                    // its search.
                    if (msg_out.address == 0xFF)
                    {
                        Utils.sleep(50);
                        garbled |= serial_port.BytesToRead > 0;
                    }
                    // msg_in and the flags are set together only once a frame was read and
                    // decoded.
                    msg_in = decoded;
                    aisg_no_reply = false;
                    messageGarbled = garbled;
                    badChecksum = checksumBad;
                }
                catch (Exception ex)
                {
                    // Any exception, including one from opening the port, is only logged. The
                    // reply state stays as reset above.
                    CSLog.Output.WriteLine("AISG port " + comPort + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends msg_out on the open bus port.
        /// </summary>
        public static void SendMsgWithTimeOut(int timeoutMs)
        {
            // Uses the name of the current port. With no port opened yet, null is passed on to the
            // main overload.
            SendMsgWithTimeOut(serial_port?.PortName, timeoutMs);
        }

        #endregion

        #region Bus tasks

        private static void sendXid(string port, byte address, HDLCBuf.Identifier.USER_GROUP user, int timeoutMs)
        {
            msg_out.address = address;
            msg_out.frameType = 0xAF;
            msg_out.seqNo = 0;
            msg_out.ackNo = 0;
            msg_out.pf = 1;
            msg_out.parameters = new Identifier();
            msg_out.parameters.user = user;
            SendMsgWithTimeOut(port, timeoutMs);
        }

        /// <summary>
        /// Forgets the found devices: those of the open port only, or all of them.
        /// </summary>
        public static void devicesRemoveAll(bool thisPortOnly)
        {
            lock (DeviceTable.Mutex)
            {
                // Iterates over a snapshot, so devices can be removed while the loop runs. With
                // thisPortOnly set but no port open, every device is removed.
                foreach (Device device in DeviceTable.Devices.ToList())
                {
                    if (!thisPortOnly || serial_port == null || device.COMPort == serial_port.PortName)
                    {
                        DeviceTable.Devices.Remove(device);
                    }
                }
            }
        }

        public static void devicesRemoveAll()
        {
            devicesRemoveAll(false);
        }

        public static void vendorScan_task()
        {
            vendorScan_task(serial_port);
        }

        public static void deviceScan_task()
        {
            deviceScan_task(serial_port);
        }

        public static void aisg11Revert_task()
        {
            aisg11Revert();
        }

        private static Device createDevice(byte deviceType, string uniqueId, byte address)
        {
            // An unknown device type gives null, and scanBranch then does not add the device.
            switch ((enumDeviceType)deviceType)
            {
                case enumDeviceType.enumSRETDevice:
                    return new SRETDevice(uniqueId, address);
                case enumDeviceType.enumMRETDevice:
                    return new MRETDevice(uniqueId, address);
                case enumDeviceType.enumTMADevice:
                    return new TMADevice(uniqueId, address);
                case enumDeviceType.enumASDDevice:
                    return new ASDDevice(uniqueId, address);
                case enumDeviceType.enumGLSDevice:
                    return new GLSDevice(uniqueId, address);
                case enumDeviceType.enumRAEDevice:
                    return new RAEDevice(uniqueId, address);
                default:
                    return null;
            }
        }

        /// <summary>
        /// One branch of the device scan: XID to 0xFF with a unique-ID pattern and bit mask, both
        /// aligned to the end of the ID. A clean reply names the one device of the branch; a
        /// garbled one means several answered, so the mask grows by one bit both ways.
        /// </summary>
        private static void scanBranch(string port, byte[] pattern, byte[] mask, int bit)
        {
            HDLCBuf.Identifier.USER_GROUP user = new HDLCBuf.Identifier.USER_GROUP();
            user.unique_id = pattern;
            user.bit_mask = mask;
            sendXid(port, 0xFF, user, 150);
            // No answer means no device matches this pattern, so the branch ends.
            if (aisg_no_reply)
            {
                return;
            }
            if (!messageGarbled)
            {
                string uniqueId = Utils.bytesToString(msg_in.parameters.user.unique_id);
                byte address = DeviceTable.getNextAvailableAddress(port, uniqueId);
                // An address of 0 from DeviceTable means none was assigned, and the device is not
                // added.
                Device device = address == 0 ? null : createDevice(msg_in.parameters.user.device_type, uniqueId, address);
                if (device != null)
                {
                    device.COMPort = port;
                    device.AISGVersion = enumAISGVersion.enumAISG20;
                    lock (DeviceTable.Mutex)
                    {
                        DeviceTable.Devices.Add(device);
                    }
                }
                return;
            }
            // Stops after 256 bits, which is 32 octets of unique ID, bounding the recursion depth.
            if (bit >= 8 * 32)
            {
                return;
            }
            // Grows the arrays to the octet holding the new bit and right-aligns the old ones. For
            // example, bit 9 gives length 2, copies the old octet to index 1, and sets 0x02 at
            // index 0 in the mask, and in the pattern for the "1" branch.
            int length = bit / 8 + 1;
            for (int value = 0; value < 2; value++)
            {
                byte[] nextPattern = new byte[length];
                byte[] nextMask = new byte[length];
                Array.Copy(pattern, 0, nextPattern, length - pattern.Length, pattern.Length);
                Array.Copy(mask, 0, nextMask, length - mask.Length, mask.Length);
                nextMask[length - 1 - bit / 8] |= (byte)(1 << (bit % 8));
                if (value == 1)
                {
                    nextPattern[length - 1 - bit / 8] |= (byte)(1 << (bit % 8));
                }
                scanBranch(port, nextPattern, nextMask, bit + 1);
            }
        }

        /// <summary>
        /// Finds the devices on the bus by the XID device scan and adds each, with the class of
        /// its device type and the next free address, to DeviceTable.
        /// </summary>
        public static void vendorScan_task(SerialPort port)
        {
            if (port == null)
            {
                return;
            }
            // Starts with a one-octet zero pattern and zero mask at bit 0. Each probe waits up to
            // 150 ms, so scan time grows with the number of collisions.
            scanBranch(port.PortName, new byte[] { 0 }, new byte[] { 0 }, 0);
        }

        /// <summary>
        /// Brings each found device of the port onto the bus (address, release, SNRM, information
        /// and subunits) and logs what it is.
        /// </summary>
        public static void deviceScan_task(SerialPort port)
        {
            if (port == null)
            {
                return;
            }
            // Snapshot of this port's devices. connectToBus runs for each one in turn, and
            // NotResponding is read only afterwards for the log line.
            foreach (Device device in DeviceTable.Devices.Where(d => d.COMPort == port.PortName).ToList())
            {
                device.connectToBus();
                CSLog.Output.WriteLine(string.Format("Found {0} {1} {2}{3}", device.ConvertDeviceTypeToString(), device.UniqueID, device.ProdNr,
                    device.NotResponding ? " (not responding)" : ""));
            }
        }

        /// <summary>
        /// Only aisg_version_id is set, so encodeUserParams writes a single parameter. For version
        /// 2 the group is FI, GI, 03, the version ID, 01, 02.
        /// </summary>
        private static HDLCBuf.Identifier.USER_GROUP versionUser(byte aisgVersion)
        {
            HDLCBuf.Identifier.USER_GROUP user = new HDLCBuf.Identifier.USER_GROUP();
            user.aisg_version_id = aisgVersion;
            return user;
        }

        /// <summary>
        /// Resets every device on the bus: XID to 0xFF with the reset parameter. No device answers.
        /// </summary>
        public static void aisg20Reset_Broadcast()
        {
            // Without an open port nothing is sent. The 150 ms wait ends with aisg_no_reply set
            // when no device answers.
            if (serial_port == null)
            {
                return;
            }
            HDLCBuf.Identifier.USER_GROUP user = new HDLCBuf.Identifier.USER_GROUP();
            user.reset_device = true;
            sendXid(serial_port.PortName, 0xFF, user, 150);
        }

        /// <summary>
        /// Resets each found device on its own address; it loses its address and link.
        /// </summary>
        public static void aisg20Reset_task()
        {
            // Each device is addressed on its own port. Disconnected is set whether or not the
            // reset was answered.
            foreach (Device device in DeviceTable.Devices.ToList())
            {
                HDLCBuf.Identifier.USER_GROUP user = new HDLCBuf.Identifier.USER_GROUP();
                user.reset_device = true;
                sendXid(device.COMPort, device.Address, user, 150);
                device.Disconnected = true;
            }
        }

        /// <summary>
        /// Broadcasts the AISG version parameter 1 (AISG 1.1) to all devices.
        /// </summary>
        public static void aisg11Revert()
        {
            // Nothing is sent when no port is open. The broadcast goes out on the open port only.
            if (serial_port != null)
            {
                sendXid(serial_port.PortName, 0xFF, versionUser(1), 150);
            }
        }

        /// <summary>
        /// Broadcasts the AISG version parameter 2 (AISG 2.0) to all devices.
        /// </summary>
        public static void aisg20Revert()
        {
            // Same as aisg11Revert, but with version parameter 2.
            if (serial_port != null)
            {
                sendXid(serial_port.PortName, 0xFF, versionUser(2), 150);
            }
        }

        /// <summary>
        /// Sends the AISG version parameter 1 (AISG 1.1) to each found TMA on its address.
        /// </summary>
        public static void ATM3aisg11Revert()
        {
            // Only devices typed as TMA are addressed, each on its own port and address. Their
            // reply flags are overwritten by the next send.
            foreach (Device device in DeviceTable.Devices.Where(d => d.DeviceType == enumDeviceType.enumTMADevice).ToList())
            {
                sendXid(device.COMPort, device.Address, versionUser(1), 150);
            }
        }

        #endregion
    }
}
