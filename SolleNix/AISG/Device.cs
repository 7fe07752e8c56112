/*
 * Models one device reached over an AISG serial bus and drives the link-level exchanges with it.
 * Each method fills the static outgoing message in AISGComm, sends it on COMPort, and then reads
 * the static incoming message. Setup calls assign an address, negotiate a 3GPP release, send SNRM
 * (which resets the counters) and disconnect. Procedure methods send a new command when the device
 * is idle, or a poll when it is busy. They then update SeqNo/AckNo, Busy and Disconnected, and
 * copy parsed reply fields into properties. invokeProcedure repeats one procedure until it stops
 * answering busy or a timeout passes, and then sets NotResponding. Because every device writes the
 * same static buffers, one exchange must finish before the next begins.
 */
using System;
using System.Collections.Generic;
using static SolleNix.CSLog.Output;

namespace SolleNix.AISG
{
    /// <summary>
    /// Holds the identity, link counters and status flags of a single bus device, and runs the
    /// frame exchanges that keep them current. All traffic goes through the static AISGComm message
    /// buffers, so instances share one outgoing and one incoming message.
    /// </summary>
    [Serializable()]
    public class Device
    {
        public const long TIMEOUT_MSEC = 1000;
        /// <summary>
        /// Signature for alarm notifications: the device id string, whether the alarm is being set
        /// or cleared, and the alarm object.
        /// </summary>
        public delegate void DeviceAlarmUpdateDelegate(string deviecID, bool isSet, Alarm alarmObj);
        /// <summary>
        /// Static event, so one subscription receives alarm updates for every Device instance; the
        /// first argument tells which device is meant.
        /// </summary>
        public static event DeviceAlarmUpdateDelegate DeviceAlarmUpdateEvent = null;

        /// <summary>
        /// Send sequence number in the range 0..7. Each new command raises it by one modulo 8, SNRM
        /// sets it to 7, and syncSeqNo realigns it with the device.
        /// </summary>
        public byte SeqNo
        {
            get { return _seqNo; }
            set { _seqNo = value; }
        }

        /// <summary>
        /// Receive counter in the range 0..7. It is sent as ackNo in every frame and advanced
        /// modulo 8 whenever an information reply is accepted as a normal or abnormal
        /// acknowledgement.
        /// </summary>
        public byte AckNo
        {
            get { return _ackNo; }
            set { _ackNo = value; }
        }

        /// <summary>
        /// Port name passed to every SendMsgWithTimeOut call. The constructor leaves it unset, so
        /// it must be assigned before any bus exchange.
        /// </summary>
        public string COMPort
        {
            get { return pComPort; }
            set { pComPort = value; }
        }

        /// <summary>
        /// Set by the constructor. assignAddress sends it as bytes so the device that owns this id
        /// takes the HDLC address.
        /// </summary>
        public string UniqueID
        {
            get { return _uniqueID; }
            set { _uniqueID = value; }
        }

        string _pcbSn;
        public string PcbSn
        {
            get { return _pcbSn; }
            set { _pcbSn = value; }
        }

        /// <summary>
        /// Port value reported by the protocol-mode procedure (command 186); it stays 0 until that
        /// procedure succeeds.
        /// </summary>
        public byte AISGPort { get; set; } = 0;

        /// <summary>
        /// Both port protocols start as multi-RET and are overwritten only by a successful
        /// protocol-mode reply.
        /// </summary>
        public enumProtocolMode AISGPort1Protocol { get; set; } = enumProtocolMode.enumMultiRET;
        public enumProtocolMode AISGPort2Protocol { get; set; } = enumProtocolMode.enumMultiRET;

        /// <summary>
        /// Filled by the drive-config procedure (command 169), which clears the list and adds one
        /// entry per band on each successful reply.
        /// </summary>
        private IList<AntennaDriveConfig> _driveConfig = new List<AntennaDriveConfig>();
        public IList<AntennaDriveConfig> AntDriveConfigs
        {
            get => _driveConfig;
            set => _driveConfig = value;
        }

        /// <summary>
        /// Replaced with a fresh object by the antenna-config procedure (command 170) before
        /// parsing, so data from an earlier reply never mixes with a new one.
        /// </summary>
        private AntennaConfigData _antConfigData = new AntennaConfigData();
        public AntennaConfigData AntConfigData
        {
            get => _antConfigData;
            set => _antConfigData = value;
        }

        public enumDeviceType DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }

        /// <summary>
        /// Maps the device type to a short label; any enum value not listed yields an empty string
        /// rather than an error.
        /// </summary>
        public string ConvertDeviceTypeToString()
        {
            switch (_deviceType)
            {
                case enumDeviceType.enumMRETDevice:
                    return "MRET";
                case enumDeviceType.enumSRETDevice:
                    return "SRET";
                case enumDeviceType.enumTMADevice:
                    return "TMA";
                case enumDeviceType.enumGLSDevice:
                    return "GLS";
                case enumDeviceType.enumRAEDevice:
                    return "RAE";
                case enumDeviceType.enumASDDevice:
                    return "ASD";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only AISG 1.1 and 2.0 have labels; any other value of the version field falls through to
        /// the fixed unsupported text.
        /// </summary>
        public string ConvertAISG_VersionToString()
        {
            switch (_aisgVersion)
            {
                case enumAISGVersion.enumAISG11:
                    return "1.1";
                case enumAISGVersion.enumAISG20:
                    return "2.0";
            }

            return "Unsupported AISG version";
        }

        /// <summary>
        /// Returns the bare release number as text. Values outside the listed releases, for example
        /// a byte stored by Negotiate3GPPRelease that the enum does not name, give the unsupported
        /// text.
        /// </summary>
        public string Convert3GPP_ReleaseToString()
        {
            switch (_3gppRelease)
            {
                case enum3GPPRelease.Unknow:
                    return "Unknow";
                case enum3GPPRelease.Release_6:
                    return "6";
                case enum3GPPRelease.Release_7:
                    return "7";
                case enum3GPPRelease.Release_8:
                    return "8";
                case enum3GPPRelease.Release_9:
                    return "9";
                case enum3GPPRelease.Release_10:
                    return "10";
                case enum3GPPRelease.Release_11:
                    return "11";
                case enum3GPPRelease.Release_12:
                    return "12";
                case enum3GPPRelease.Release_13:
                    return "13";
                case enum3GPPRelease.Release_14:
                    return "14";
                case enum3GPPRelease.Release_15:
                    return "15";
                case enum3GPPRelease.Release_16:
                    return "16";
                case enum3GPPRelease.Release_17:
                    return "17";
                case enum3GPPRelease.Release_18:
                    return "18";
                case enum3GPPRelease.Release_19:
                    return "19";
                default:
                    return "Unsupported 3GPP release";
            }
        }

        public enumAISGVersion AISGVersion
        {
            get { return _aisgVersion; }
            set { _aisgVersion = value; }
        }

        public enum3GPPRelease ThreeGPPRelease
        {
            get { return _3gppRelease; }
            set { _3gppRelease = value; }
        }

        /// <summary>
        /// Only AISG 1.1 maps to 1.1 bus mode; every other value, including an unassigned version
        /// field, maps to 2.0.
        /// </summary>
        public DeviceInfo.enumBusModeSupport ConvertAISGVersionToBusModeSupport()
        {
            switch (_aisgVersion)
            {
                case enumAISGVersion.enumAISG11:
                    return DeviceInfo.enumBusModeSupport.enumAISG11;
                default:
                    return DeviceInfo.enumBusModeSupport.enumAISG20;
            }
        }

        /// <summary>
        /// Decides encoder support from the product number and software version. ProdNr must be
        /// non-null, because ToUpper runs outside the try block. A version problem, by contrast, is
        /// caught and yields false.
        /// </summary>
        public bool SupportedEncoder()
        {
            // Checked first because "COMMRET2S" also contains "COMMRET2"; without this order that
            // product would reach the version test.
            if (_prodNr.ToUpper().Contains("COMMRET2S"))
            {
                return false;
            }
            // Only these two product families can qualify; every other product number returns
            // false at the end.
            if (_prodNr.ToUpper().Contains("COMMRET2") || _prodNr.ToUpper().Contains("COMMRET3"))
            {
                try
                {
                    // Splits the version on dots, for example "0.45" becomes ["0","45"]. A null
                    // SwVer, a missing minor part or a non-numeric part throws here or below and
                    // ends in the catch.
                    string[] versionNumber = _swVer.Split('.');
                    // Any major version above 0 qualifies regardless of minor, e.g. "1.0" returns
                    // true.
                    if (Convert.ToInt32(versionNumber[0]) > 0)
                    {
                        return true;
                    }
                    // With major 0, the minor must exceed 44: "0.45" gives true, while "0.44" or
                    // "0.44.9" reach the final false.
                    if (Convert.ToInt32(versionNumber[1]) > 44)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    // Parse or index failures are treated as no support rather than propagated.
                    return false;
                }
            }
            return false;
        }

        public bool SupportJamRetries
        {
            get { return _supportJamRetries; }
            set { _supportJamRetries = value; }
        }

        public bool JamRetriesEnabled
        {
            get { return _jamRetriesEnabled; }
            set { _jamRetriesEnabled = value; }
        }

        public string ProdNr
        {
            get { return _prodNr; }
            set { _prodNr = value; }
        }

        public string SerialNr
        {
            get { return _serialNr; }
            set { _serialNr = value; }
        }

        string _antSerial;
        public string AntSerial
        {
            get { return _antSerial; }
            set { _antSerial = value; }
        }

        string _antModel;
        public string AntModel
        {
            get { return _antModel; }
            set { _antModel = value; }
        }

        public string HwVer
        {
            get { return _hwVer; }
            set { _hwVer = value; }
        }

        public string SwVer
        {
            get { return _swVer; }
            set { _swVer = value; }
        }

        /// <summary>
        /// HDLC address written into every addressed frame. The constructor sets it, and
        /// assignAddress and disconnectFromBus send it to the device.
        /// </summary>
        public byte Address
        {
            get { return _address; }
            set { _address = value; }
        }

        /// <summary>
        /// When true, the next procedure call sends a poll frame (0x01) without advancing SeqNo
        /// instead of a new command. A normal acknowledgement and SNRM clear it.
        /// </summary>
        public bool Busy
        {
            get { return _busy; }
            set { _busy = value; }
        }

        /// <summary>
        /// Written only by invokeProcedure: true for any final result other than no_error or
        /// fail_retcode.
        /// </summary>
        public bool NotResponding
        {
            get { return _notResponding; }
            set { _notResponding = value; }
        }

        /// <summary>
        /// When true, every procedure returns disconnected without sending. It is set by
        /// disconnectFromBus or a 0x0F reply and cleared only by SNRM.
        /// </summary>
        public bool Disconnected
        {
            get { return _disconnected; }
            set { _disconnected = value; }
        }

        /// <summary>
        /// Compares the device's ackNo with the expected next SeqNo. Example: SeqNo 3 and ackNo 4
        /// match, return 0 and change nothing. For SeqNo 3 and ackNo 6, SeqNo becomes 5 so the next
        /// increment sends 6, and the method returns 1.
        /// </summary>
        public int syncSeqNo(byte ackNo)
        {
            // The mask keeps the comparison within 0..7, so SeqNo 7 expects ackNo 0.
            if (((SeqNo + 1) & 0x07) != ackNo)
            {
                // An ackNo of 0 leaves SeqNo at 7, which wraps to 0 on the next command;
                // subtracting 1 from 0 is avoided this way.
                SeqNo = 7;
                if (ackNo > 0)
                {
                    // Places SeqNo one below the device's expectation so the next command's
                    // increment lands on ackNo.
                    SeqNo = (byte)(ackNo - 1);
                }
                return 1; // error
            }
            return 0; // no problem
        }


        /// <summary>
        /// Reflects the last factory-mode exchange: both the lock and unlock procedures clear it
        /// after sending, and only a successful unlock sets it.
        /// </summary>
        public bool Unlocked { get; set; } = false;

        /// <summary>
        /// Restarted each time a procedure gets a normal acknowledgement, so it measures time since
        /// the device last answered normally. It is separate from the local timer in
        /// invokeProcedure.
        /// </summary>
        public PollStopwatchTimer PollStopWatch = new PollStopwatchTimer();

        public bool isDownLoadInProgress
        {
            get { return _isDownLoadInProgress; }
            set { _isDownLoadInProgress = value; }
        }

        public string UserData
        {
            get { return _userData; }
            set { _userData = value; }
        }
        #region Data Member
        /// <summary>
        /// Counters start at 0 until SNRM resets them to AckNo 0 and SeqNo 7.
        /// </summary>
        private byte _seqNo = 0;
        private byte _ackNo = 0;

        private string pComPort, _uniqueID;
        private string _userData = string.Empty;

        /// <summary>
        /// These hold the enum default until assigned; Negotiate3GPPRelease may overwrite the
        /// release from a reply.
        /// </summary>
        private enumDeviceType _deviceType;
        private enumAISGVersion _aisgVersion;
        private enum3GPPRelease _3gppRelease;

        private string _prodNr, _serialNr, _hwVer, _swVer;
        private byte _address;

        /// <summary>
        /// Status flags start false, so a new device is treated as connected, idle and not
        /// downloading until an exchange says otherwise.
        /// </summary>
        private bool _busy, _notResponding, _disconnected, _supportJamRetries = false, _jamRetriesEnabled = false,
            _isDownLoadInProgress = false;

        #endregion
        /// <summary>
        /// Stores only the id and HDLC address; COMPort and all identity strings remain unset until
        /// assigned or filled from replies.
        /// </summary>
        public Device(string deviceID, byte address)
        {
            _uniqueID = deviceID;
            _address = address;
        }

        /// <summary>
        /// Signature shared by all procedure methods so invokeProcedure can retry any of them. The
        /// procedures in this class accept args but do not read it.
        /// </summary>
        public delegate InvokeProcedure.enumRetVal InvokeProcedureDelegate(List<object> args);

        /// <summary>
        /// Returns -1 in this class; a derived type supplies the connection sequence. The default
        /// release requested is 19.
        /// </summary>
        public virtual int connectToBus(enum3GPPRelease threeGPP = enum3GPPRelease.Release_19) { return -1; }

        /// <summary>
        /// Returns -1 in this class; a derived type supplies the behaviour.
        /// </summary>
        public virtual int reconnectToBusWithUnlock() { return -1; }

        /// <summary>
        /// Sends two unnumbered user frames and does not inspect either reply. The first is
        /// broadcast with a fixed unique id and this device's address. After 200 ms the second,
        /// addressed to the device, carries the reset flag. A 3 s wait follows before Disconnected
        /// is set. It always returns 0.
        /// </summary>
        public int disconnectFromBus()
        {
            // 0xFF is the HDLC all-stations address, so the first frame does not depend on the
            // device already holding Address.
            AISGComm.msg_out.address = 0xFF;
            AISGComm.msg_out.frameType = 0xAF; // UI | user frame
            AISGComm.msg_out.seqNo = 0;
            AISGComm.msg_out.ackNo = 0;
            AISGComm.msg_out.pf = 1;
            // A new Identifier is attached so user-group fields from an earlier message do not
            // carry into this one; the same is done before every send in the file.
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
            AISGComm.msg_out.parameters.user.unique_id = Utils.stringToBytes("ZZ0");
            AISGComm.msg_out.parameters.user.hdlc_address = Address;
            AISGComm.SendMsgWithTimeOut(COMPort, 150);
            // Pause between the two frames before the reset is sent to the device's own address.
            Utils.sleep(200);
            // device reset internal address...
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.frameType = 0xAF; // UI | user frame
            AISGComm.msg_out.seqNo = 0;
            AISGComm.msg_out.ackNo = 0;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
            AISGComm.msg_out.parameters.user.reset_device = true; // devie reset on HDLC address
            AISGComm.SendMsgWithTimeOut(COMPort, 150);
            // Waits 3 s after the reset frame before the device is marked disconnected; later
            // procedure calls then return disconnected until SNRM.
            Utils.sleep(3000);
            Disconnected = true;
            return 0;
        }

        /// <summary>
        /// Broadcasts the unique id with the desired HDLC address so the matching device adopts it.
        /// Only aisg_no_reply is checked: it returns 1 when nothing answered and 0 for any reply,
        /// including a garbled one.
        /// </summary>
        public int assignAddress()
        {
            // Sent to the all-stations address because the device may not yet answer on Address.
            AISGComm.msg_out.address = (byte)0xff;
            AISGComm.msg_out.frameType = 0xAF; // UI | user frame
            AISGComm.msg_out.seqNo = 0;
            AISGComm.msg_out.ackNo = 0;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
            AISGComm.msg_out.parameters.user.unique_id = Utils.stringToBytes(UniqueID);
            AISGComm.msg_out.parameters.user.hdlc_address = Address;
            AISGComm.SendMsgWithTimeOut(COMPort, 150);
            if (AISGComm.aisg_no_reply == true)
            {
                return 1; //no address reply
            }
            return 0; //ok
        }


        /// <summary>
        /// Requests a 3GPP release and stores the one the device reports. The parameter hides the
        /// field of the same name, so the field is written through this. Returns 1 on no reply or a
        /// garbled reply, and 0 otherwise, even when the frame type is unexpected and the field
        /// stays unchanged.
        /// </summary>
        public int Negotiate3GPPRelease(enum3GPPRelease _3gppRelease = enum3GPPRelease.Release_19)
        {
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.frameType = 0xAF; // UI | user frame
            AISGComm.msg_out.seqNo = 0;
            AISGComm.msg_out.ackNo = 0;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.msg_out.parameters.user = new AISGComm.Identifier.USER_GROUP();
            // The release enum is sent as its byte value in the user group.
            AISGComm.msg_out.parameters.user.release_id = (byte)_3gppRelease;
            AISGComm.SendMsgWithTimeOut(COMPort, 150);
            if (AISGComm.aisg_no_reply == true || AISGComm.messageGarbled == true)
            {
                return 1; //no address reply
            }
            else
            {
                // Both acknowledgement frame types carry a release id; any other frame type leaves
                // the stored release as it was.
                if (AISGComm.msg_in.frameType == 0xAF //normal acknowledgement
                    || AISGComm.msg_in.frameType == 0x63)//abnormal acknowledgement
                {
                    // The byte is cast without range check, so an unlisted value is stored and
                    // later shown as the unsupported text.
                    this._3gppRelease = (enum3GPPRelease)AISGComm.msg_in.parameters.user.release_id;
                }
                return 0; //ok
            }
        }

        /// <summary>
        /// Sends SNRM (0x83) to Address and ignores the reply. It then resets the link state: AckNo
        /// 0, SeqNo 7 so the first command sends 0, Busy and Disconnected cleared. Procedures
        /// depend on this reset to start from aligned counters.
        /// </summary>
        public int SNRM()
        {
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.frameType = 0x83; // SNRM
            AISGComm.msg_out.seqNo = 0;
            AISGComm.msg_out.ackNo = 0;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 150);
            AckNo = 0;
            SeqNo = 7;
            _busy = false;
            _disconnected = false;
            return 0;
        }

        #region "Invoke Procedures"

        /// <summary>
        /// Holds the delegate built on first access to InvokeGetInfo, so later accesses return the
        /// same instance.
        /// </summary>
        private InvokeProcedureDelegate _invokeGetInfo = null;
        /// <summary>
        /// Reads device information (elementary procedure 5) in one exchange. When idle, a new
        /// command is built and SeqNo advances; when busy, a poll is sent with the unchanged SeqNo.
        /// A normal acknowledgement with return code 0 fills ProdNr, SerialNr, HwVer and SwVer from
        /// four length-prefixed fields.
        /// </summary>
        private InvokeProcedure.enumRetVal _getInfo(List<object> args)
        {
            // Returns before touching the message buffers, so a disconnected device keeps its
            // counters.
            if (_disconnected == true) { return InvokeProcedure.enumRetVal.disconnected; }

            // The hidden increment wraps modulo 8: SeqNo 7 becomes (8 & 7) = 0, which is why SNRM
            // sets 7.
            if (_busy == false)
            {
                //command create new session - new seqNo
                _seqNo = (byte)((_seqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0x00; // information
                AISGComm.aisgMsgOutAddEp(5, AISGVersion); // read info
            }
            else
            {
                // A poll adds no new elementary procedure and keeps SeqNo, so the device can
                // deliver the result of the command still pending.
                AISGComm.msg_out.frameType = 0x01; // information poll
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = _seqNo;
            AISGComm.msg_out.ackNo = _ackNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // Waits up to 500 ms for the reply; the outcome is read from the static flags and
            // msg_in below.
            AISGComm.SendMsgWithTimeOut(COMPort, 500);
            // No reply and garbled reply leave AckNo and Busy unchanged, so the next attempt
            // repeats the same state.
            if (AISGComm.aisg_no_reply || AISGComm.messageGarbled)
            {
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            // Information reply: decode it into msg_in and test the result first for a normal (32)
            // and then an abnormal (16) acknowledgement. A normal reply that yields no return
            // value here falls through to the abnormal test.
            if (AISGComm.msg_in.frameType == 0x00)
            {
                int _ret = AISGComm.decodeMsgIn(this);
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 32)) // normal acknowledgement
                {
                    // Each accepted information reply advances the receive counter modulo 8, e.g.
                    // AckNo 7 becomes 0.
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = false;
                    PollStopWatch.Restart();
                    // The first payload byte is the return code: 0 means success, 11 means
                    // rejection, and any other code ends as invalid_response below.
                    if (AISGComm.msg_in.payload.Length > 0)
                    {
                        if (AISGComm.msg_in.payload[0] == 0) // no error
                        {
                            //수신 데이터가 맞지 않은 경우가 있으므로 실패 체크
                            int i = 1;
                            int j = 0;
                            // Walks up to four length-prefixed fields from index 1. Example for a
                            // 12-byte payload [0,3,a,b,c,2,d,e,1,f,1,g]: i goes 1, 5, 8, 10, 12
                            // and j reaches 4, so parsing proceeds. The i < Length guard stops the
                            // walk before reading a length byte past the end.
                            for (j = 0; i < AISGComm.msg_in.payload.Length && j < 4; j++)
                            {
                                i += AISGComm.msg_in.payload[i] + 1;
                            }
                            // Parsing goes ahead only when the walk got through four length
                            // prefixes and the fourth field ends inside the payload. Otherwise the
                            // method falls through and returns invalid_response even though the
                            // reply was acknowledged.
                            if (j >= 4 && i <= AISGComm.msg_in.payload.Length)
                            {
                                // Reads the fields again in the same order, each starting one byte
                                // after its length byte: product number, serial number, hardware
                                // version, software version.
                                i = 1;
                                ProdNr = Utils.bytesToString(AISGComm.msg_in.payload, i + 1, (Int32)AISGComm.msg_in.payload[i]);
                                i += AISGComm.msg_in.payload[i] + 1;
                                SerialNr = Utils.bytesToString(AISGComm.msg_in.payload, i + 1, (Int32)AISGComm.msg_in.payload[i]);
                                i += AISGComm.msg_in.payload[i] + 1;
                                HwVer = Utils.bytesToString(AISGComm.msg_in.payload, i + 1, (Int32)AISGComm.msg_in.payload[i]);
                                i += AISGComm.msg_in.payload[i] + 1;
                                SwVer = Utils.bytesToString(AISGComm.msg_in.payload, i + 1, (Int32)AISGComm.msg_in.payload[i]);
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                        }
                        else if (AISGComm.msg_in.payload[0] == 11) // device rejection
                        {
                            return InvokeProcedure.enumRetVal.fail_retcode;
                        }
                    }
                }
                // Abnormal acknowledgement: the reply is counted in AckNo, and Busy makes the next
                // call send a poll rather than a new command.
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 16)) // abnormal acknowledgement
                {
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;
                }
            }
            else if ((AISGComm.msg_in.frameType == 0x01)
                && ((_seqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
            {
                // A 0x01 reply whose ackNo equals SeqNo+1 modulo 8 confirms the device took the
                // command, so it is reported as busy and the next call polls.
                Busy = true;
                return InvokeProcedure.enumRetVal.busy;
            }
            // Any other reply, including a 0x01 frame with a different ackNo, ends here. This
            // procedure has no 0x0F branch, so a disconnect frame also returns invalid_response.
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        /// <summary>
        /// Creates the delegate on first read and caches it in the field above.
        /// </summary>
        public InvokeProcedureDelegate InvokeGetInfo
        {
            get { if (_invokeGetInfo == null) { _invokeGetInfo = _getInfo; }; return _invokeGetInfo; }
        }

        private InvokeProcedureDelegate _invokeAlarmSubscribe = null;
        /// <summary>
        /// Subscribes to alarms with elementary procedure 18. It uses the same new-command/poll and
        /// acknowledgement handling as _getInfo, but success needs only return code 0. A 0x0F reply
        /// marks the device disconnected.
        /// </summary>
        private InvokeProcedure.enumRetVal _alarmSubscribe(List<object> args)
        {
            if (_disconnected == true) { return InvokeProcedure.enumRetVal.disconnected; }

            if (_busy == false)
            {
                //command create new session - new seqNo
                _seqNo = (byte)((_seqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0x00; // information
                // The device's own AISG version selects how the elementary procedure is encoded.
                AISGComm.aisgMsgOutAddEp(18, AISGVersion); // alarm subscribe
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01; // information poll
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = _seqNo;
            AISGComm.msg_out.ackNo = _ackNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);
            if (AISGComm.aisg_no_reply || AISGComm.messageGarbled)
            {
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            if (AISGComm.msg_in.frameType == 0x00)
            {
                int _ret = AISGComm.decodeMsgIn(this);
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 32)) // normal acknowledgement
                {
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = false;
                    PollStopWatch.Restart();
                    if (AISGComm.msg_in.payload.Length > 0)
                    {
                        if (AISGComm.msg_in.payload[0] == 0) // no error
                        {
                            return InvokeProcedure.enumRetVal.no_error;
                        }
                        else if (AISGComm.msg_in.payload[0] == 11) // device rejection
                        {
                            return InvokeProcedure.enumRetVal.fail_retcode;
                        }
                    }
                }
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 16)) // abnormal acknowledgement
                {
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;
                }
            }
            else if ((AISGComm.msg_in.frameType == 0x01)
                     && ((_seqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
            {
                Busy = true;
                return InvokeProcedure.enumRetVal.busy;
            }
            else if (AISGComm.msg_in.frameType == 0x0F) // disconnect
            {
                // From here on every procedure returns disconnected without sending until SNRM
                // clears the flag.
                Disconnected = true;
                return InvokeProcedure.enumRetVal.disconnected;
            }
            // Unmatched frame types and a 0x01 frame with the wrong ackNo end as invalid_response
            // without changing Busy.
            return InvokeProcedure.enumRetVal.invalid_response;
        }


        public InvokeProcedureDelegate InvokeAlarmSubscribe
        {
            get { if (_invokeAlarmSubscribe == null) { _invokeAlarmSubscribe = _alarmSubscribe; }; return _invokeAlarmSubscribe; }
        }

        private InvokeProcedureDelegate _invokeUnlockFactoryMode = null;
        /// <summary>
        /// Vendor procedure 144 with two id bytes and command 64. A normal reply must be exactly 4
        /// bytes: two id bytes matching either of the two arrays below, one byte not checked here,
        /// and the return code in byte 3. Only return code 0 sets Unlocked.
        /// </summary>
        private InvokeProcedure.enumRetVal _unlockFactoryMode(List<object> args)
        {
            // Only OP_ID is sent; a reply may carry either OP_ID or EFM_OP_COMMAND_ID and is
            // accepted with either.
            byte[] OP_ID = Utils.stringToBytes("AN");
            byte[] EFM_OP_COMMAND_ID = Utils.stringToBytes("CP");
            if (_disconnected == true) { return InvokeProcedure.enumRetVal.disconnected; }

            if (_busy == false)
            {
                //command create new session - new seqNo
                SeqNo = (byte)((SeqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0x00; // information
                // Encoded as AISG 2.0 whatever the device's own version field holds.
                AISGComm.aisgMsgOutAddEp(144, enumAISGVersion.enumAISG20); // vendor procedure
                for (int i = 0; i < OP_ID.Length; i++)
                {
                    AISGComm.aisgMsgOutAddOctet(OP_ID[i], 0);
                }
                AISGComm.aisgMsgOutAddOctet(64, 0); // unlock factory mode
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01; // information poll
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = _seqNo;
            AISGComm.msg_out.ackNo = _ackNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);
            // Cleared after sending and before the reply is checked, so every path except the
            // success branch leaves Unlocked false.
            this.Unlocked = false;
            if (AISGComm.aisg_no_reply || AISGComm.messageGarbled)
            {
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            if (AISGComm.msg_in.frameType == 0x00)
            {
                int _ret = AISGComm.decodeMsgIn((Device)this);
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 32)) // normal acknowledgement
                {
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = false;
                    PollStopWatch.Restart();
                    // A length other than 4 returns invalid_response even though AckNo has already
                    // advanced and Busy is cleared.
                    if (AISGComm.msg_in.payload.Length != 4)
                    {
                        return InvokeProcedure.enumRetVal.invalid_response;
                    }
                    else if ((AISGComm.msg_in.payload[0] == OP_ID[0] && AISGComm.msg_in.payload[1] == OP_ID[1])
                             || (AISGComm.msg_in.payload[0] == EFM_OP_COMMAND_ID[0] && AISGComm.msg_in.payload[1] == EFM_OP_COMMAND_ID[1]))
                    {
                        // Byte 3 is the return code. A matching id with any code other than 0 or
                        // 11 falls through to the abnormal test and then invalid_response.
                        if (AISGComm.msg_in.payload[3] == 0) // no error
                        {
                            // The only place Unlocked becomes true.
                            this.Unlocked = true;
                            return InvokeProcedure.enumRetVal.no_error;
                        }
                        else if (AISGComm.msg_in.payload[3] == 11) // device rejection
                        {
                            return InvokeProcedure.enumRetVal.fail_retcode;
                        }
                    }
                }
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 16)) // abnormal acknowledgement
                {
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;
                }
            }
            else if ((AISGComm.msg_in.frameType == 0x01)
                     && ((_seqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
            {
                Busy = true;
                return InvokeProcedure.enumRetVal.busy;
            }
            else if (AISGComm.msg_in.frameType == 0x0F) // disconnect
            {
                Disconnected = true;
                return InvokeProcedure.enumRetVal.disconnected;
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        public InvokeProcedureDelegate InvokeUnlockFactoryMode
        {
            get { if (_invokeUnlockFactoryMode == null) { _invokeUnlockFactoryMode = _unlockFactoryMode; }; return _invokeUnlockFactoryMode; }
        }

        private InvokeProcedureDelegate _invokeLockFactoryMode = null;
        /// <summary>
        /// Same exchange as the unlock procedure with command 65. Unlocked is cleared after sending
        /// and never set here, so a successful lock leaves it false.
        /// </summary>
        private InvokeProcedure.enumRetVal _lockFactoryMode(List<object> args)
        {
            byte[] OP_ID = Utils.stringToBytes("AN");
            byte[] EFM_OP_COMMAND_ID = Utils.stringToBytes("CP");
            if (_disconnected == true) { return InvokeProcedure.enumRetVal.disconnected; }

            if (_busy == false)
            {
                //command create new session - new seqNo
                SeqNo = (byte)((SeqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0x00; // information
                AISGComm.aisgMsgOutAddEp(144, enumAISGVersion.enumAISG20); // vendor procedure
                for (int i = 0; i < OP_ID.Length; i++)
                {
                    AISGComm.aisgMsgOutAddOctet(OP_ID[i], 0);
                }
                // Command byte 65 follows the two id bytes, mirroring 64 in the unlock procedure.
                AISGComm.aisgMsgOutAddOctet(65, 0); // lock factory mode
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01; // information poll
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = _seqNo;
            AISGComm.msg_out.ackNo = _ackNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);
            this.Unlocked = false;
            if (AISGComm.aisg_no_reply || AISGComm.messageGarbled)
            {
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            if (AISGComm.msg_in.frameType == 0x00)
            {
                int _ret = AISGComm.decodeMsgIn(this);
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 32)) // normal acknowledgement
                {
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = false;
                    PollStopWatch.Restart();
                    if (AISGComm.msg_in.payload.Length != 4)
                    {
                        return InvokeProcedure.enumRetVal.invalid_response;
                    }
                    else if ((AISGComm.msg_in.payload[0] == OP_ID[0] && AISGComm.msg_in.payload[1] == OP_ID[1])
                             || (AISGComm.msg_in.payload[0] == EFM_OP_COMMAND_ID[0] && AISGComm.msg_in.payload[1] == EFM_OP_COMMAND_ID[1]))
                    {
                        if (AISGComm.msg_in.payload[3] == 0) // no error
                        {
                            return InvokeProcedure.enumRetVal.no_error;
                        }
                        else if (AISGComm.msg_in.payload[3] == 11) // device rejection
                        {
                            return InvokeProcedure.enumRetVal.fail_retcode;
                        }
                    }
                }
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 16)) // abnormal acknowledgement
                {
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;
                }
            }
            else if ((AISGComm.msg_in.frameType == 0x01)
                     && ((_seqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
            {
                Busy = true;
                return InvokeProcedure.enumRetVal.busy;
            }
            else if (AISGComm.msg_in.frameType == 0x0F) // disconnect
            {
                Disconnected = true;
                return InvokeProcedure.enumRetVal.disconnected;
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        public InvokeProcedureDelegate InvokeLockFactoryMode
        {
            get { if (_invokeLockFactoryMode == null) { _invokeLockFactoryMode = _lockFactoryMode; }; return _invokeLockFactoryMode; }
        }

        private InvokeProcedureDelegate _invokeGetAntennaDriveConfig = null;
        /// <summary>
        /// Vendor procedure 144 with command 169. A successful reply has id bytes, the echoed
        /// command 169, the return code, a band count, and four bytes per band. AntDriveConfigs is
        /// rebuilt from these records.
        /// </summary>
        private InvokeProcedure.enumRetVal _getAntennaDriveConfig(List<object> args)
        {
            byte[] OP_ID = Utils.stringToBytes("AN");
            byte[] EFM_OP_COMMAND_ID = Utils.stringToBytes("CP");
            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            if (!Busy)
            {
                //command create new session - new seqNo
                SeqNo = (byte)((SeqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0x00; // information
                AISGComm.aisgMsgOutAddEp(144, enumAISGVersion.enumAISG20); // vendor procedure
                for (int i = 0; i < OP_ID.Length; i++)
                {
                    AISGComm.aisgMsgOutAddOctet(OP_ID[i], 0);
                }
                AISGComm.aisgMsgOutAddOctet(169, 0); // get drive config
            }
            else
                AISGComm.msg_out.frameType = 0x01; // information poll

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);
            // payloadIdx 3 is the return-code byte: bytes 0–1 hold the id and byte 2 echoes the
            // command.
            int payloadIdx = 1 + OP_ID.Length; //Account for 2 command bytes at start of payload
            if (AISGComm.aisg_no_reply || AISGComm.messageGarbled)
                return InvokeProcedure.enumRetVal.invalid_response;

            if (AISGComm.msg_in.frameType == 0x00)
            {
                int _ret = AISGComm.decodeMsgIn(this);
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 32)) // normal acknowledgement
                {
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = false;
                    PollStopWatch.Restart();
                    // Needs at least 5 bytes (return code and band count) and endpoint 144.
                    // Otherwise it returns invalid_response at once and skips the
                    // abnormal-acknowledgement test.
                    if (AISGComm.msg_in.payload.Length > payloadIdx + 1
                        && AISGComm.msg_in.ep == 144)
                    {
                        if ((AISGComm.msg_in.payload[0] == OP_ID[0] && AISGComm.msg_in.payload[1] == OP_ID[1]
                            || AISGComm.msg_in.payload[0] == EFM_OP_COMMAND_ID[0] && AISGComm.msg_in.payload[1] == EFM_OP_COMMAND_ID[1])
                            && AISGComm.msg_in.payload[2] == 169)
                        {
                            if (AISGComm.msg_in.payload[payloadIdx] == 0) // no error
                            {
                                // The list is emptied only after the return code is 0, so a
                                // rejected or malformed reply keeps the earlier configs.
                                AntDriveConfigs.Clear();
                                // Each += returns the new index, so reads move forward one byte at
                                // a time: the band count is read at index 4. The records after it
                                // are read without further length checks and rely on four bytes
                                // per band.
                                int numBands = AISGComm.msg_in.payload[payloadIdx += 1];
                                for (int band = 0; band < numBands; band++)
                                {
                                    AntennaDriveConfig bandConfig = new AntennaDriveConfig();
                                    bandConfig.Band_Num = AISGComm.msg_in.payload[payloadIdx += 1];
                                    bandConfig.DriveRodID = Utils.bytesToString(new byte[] { AISGComm.msg_in.payload[payloadIdx += 1] });
                                    // Array initializer elements run left to right, so the first
                                    // byte of the two-character array id comes from the lower
                                    // index. Example: [..,0,1,7,'A','x','y'] yields band 7, rod
                                    // "A", array "xy".
                                    bandConfig.Array_ID = Utils.bytesToString(new byte[] { AISGComm.msg_in.payload[payloadIdx += 1], AISGComm.msg_in.payload[payloadIdx += 1] });
                                    AntDriveConfigs.Add(bandConfig);
                                }
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[payloadIdx] == 11) // device rejection
                            {
                                return InvokeProcedure.enumRetVal.fail_retcode;
                            }
                        }
                    }
                    else
                        return InvokeProcedure.enumRetVal.invalid_response;
                }
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 16)) // abnormal acknowledgement
                {
                    // Logs a warning before the abnormal acknowledgement is handled as busy.
                    LogTest.Warning("device alarm indication");

                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;
                }
            }
            else if ((AISGComm.msg_in.frameType == 0x01)
                     && ((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
            {
                Busy = true;
                return InvokeProcedure.enumRetVal.busy;
            }
            else if (AISGComm.msg_in.frameType == 0x0F) // disconnect
            {
                Disconnected = true;
                return InvokeProcedure.enumRetVal.disconnected;
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        public InvokeProcedureDelegate InvokeGetAntennaDriveConfig
        {
            get
            {
                if (_invokeGetAntennaDriveConfig == null)
                { _invokeGetAntennaDriveConfig = _getAntennaDriveConfig; }
                return _invokeGetAntennaDriveConfig;
            }
        }

        private InvokeProcedureDelegate _invokeGetAntennaConfigData = null;
        /// <summary>
        /// Vendor procedure 144 with command 170. After the return code, the reply holds records,
        /// each a type byte, a length byte and a value. Type 1 sets the antenna model; type 2 adds
        /// a bus-map entry. The first record with any other type ends parsing.
        /// </summary>
        private InvokeProcedure.enumRetVal _getAntennaConfigData(List<object> args)
        {
            byte[] OP_ID = Utils.stringToBytes("AN");
            byte[] EFM_OP_COMMAND_ID = Utils.stringToBytes("CP");
            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            if (!Busy)
            {
                //command create new session - new seqNo
                SeqNo = (byte)((SeqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0x00; // information
                AISGComm.aisgMsgOutAddEp(144, enumAISGVersion.enumAISG20); // vendor procedure
                for (int i = 0; i < OP_ID.Length; i++)
                {
                    AISGComm.aisgMsgOutAddOctet(OP_ID[i], 0);
                }
                // Command 170 follows the two id bytes; the reply must echo 170 at byte 2.
                AISGComm.aisgMsgOutAddOctet(170, 0); // get antenna config
            }
            else
                AISGComm.msg_out.frameType = 0x01; // information poll

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);
            int payloadIdx = 1 + OP_ID.Length; //Account for 2 command bytes at start of payload
            if (AISGComm.aisg_no_reply || AISGComm.messageGarbled)
                return InvokeProcedure.enumRetVal.invalid_response;

            if (AISGComm.msg_in.frameType == 0x00)
            {
                int _ret = AISGComm.decodeMsgIn(this);
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 32)) // normal acknowledgement
                {
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = false;
                    PollStopWatch.Restart();
                    if (AISGComm.msg_in.payload.Length > payloadIdx + 1
                        && AISGComm.msg_in.ep == 144)
                    {
                        if ((AISGComm.msg_in.payload[0] == OP_ID[0] && AISGComm.msg_in.payload[1] == OP_ID[1]
                            || AISGComm.msg_in.payload[0] == EFM_OP_COMMAND_ID[0] && AISGComm.msg_in.payload[1] == EFM_OP_COMMAND_ID[1])
                            && AISGComm.msg_in.payload[2] == 170)
                        {
                            if (AISGComm.msg_in.payload[payloadIdx] == 0) // no error
                            {
                                // A new object is created before parsing, so only records from
                                // this reply are kept.
                                AntConfigData = new AntennaConfigData();
                                while (true)
                                {
                                    // Record walk example for payload
                                    // [id,id,170,0,1,3,a,b,c,2,3,1,2,R] (14 bytes). Type 1 at 4
                                    // and length 3 at 5 read model "abc", leaving the index at 8.
                                    // Type 2 at 9 and length 3 at 10 give port 1, mode 2 and rod R
                                    // at 13, and the walk stops.
                                    int configTypeLength = AISGComm.msg_in.payload[payloadIdx += 1];
                                    if (configTypeLength == 1) //Model Name?
                                    {
                                        int strLength = AISGComm.msg_in.payload[payloadIdx += 1];
                                        if (strLength > 0)
                                        {
                                            AntConfigData.AntModel = Utils.bytesToString(AISGComm.msg_in.payload, payloadIdx += 1, strLength);
                                            // Moves the index to the last string byte, so the next
                                            // pre-increment reads the following record's type
                                            // byte.
                                            payloadIdx += strLength - 1;
                                        }
                                    }
                                    else if (configTypeLength == 2) //Band Map?
                                    {
                                        // One entry per type-2 record: port, protocol mode, then
                                        // the remaining length minus two bytes as drive rod
                                        // characters.
                                        BusMap newBand = new BusMap();
                                        int strLength = AISGComm.msg_in.payload[payloadIdx += 1];
                                        if (strLength > 0)
                                        {
                                            newBand.AISGPortNum = AISGComm.msg_in.payload[payloadIdx += 1];
                                            newBand.ProtocolMode = (enumProtocolMode)AISGComm.msg_in.payload[payloadIdx += 1];
                                            // The first two value bytes are port and mode; only
                                            // longer records carry drive rod ids.
                                            if (strLength > 2)
                                            {
                                                for (int i = 0; i < strLength - 2; i++)
                                                {
                                                    // Each byte value becomes the char with that code.
                                                    char drivRodID = Convert.ToChar(AISGComm.msg_in.payload[payloadIdx += 1]);
                                                    newBand.DriveRodID.Add(drivRodID);
                                                }
                                            }
                                            AntConfigData.AISGBusMap.Add(newBand);
                                        }
                                    }
                                    else
                                        break;
                                    // Stops once the index reaches or passes the last byte, since
                                    // no further record type byte can follow.
                                    if (payloadIdx >= AISGComm.msg_in.payload.Length - 1)
                                        break;
                                }

                                // Returns success even when parsing stopped on an unknown type
                                // byte; records read before it are kept.
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[payloadIdx] == 11) // device rejection
                            {
                                return InvokeProcedure.enumRetVal.fail_retcode;
                            }
                        }
                    }
                    else
                        return InvokeProcedure.enumRetVal.invalid_response;
                }
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 16)) // abnormal acknowledgement
                {
                    LogTest.Warning("device alarm indication");

                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;

                }
            }
            else if ((AISGComm.msg_in.frameType == 0x01)
                     && ((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
            {
                Busy = true;
                return InvokeProcedure.enumRetVal.busy;
            }
            else if (AISGComm.msg_in.frameType == 0x0F) // disconnect
            {
                Disconnected = true;
                return InvokeProcedure.enumRetVal.disconnected;
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        public InvokeProcedureDelegate InvokeGetAntennaConfigData
        {
            get
            {
                if (_invokeGetAntennaConfigData == null)
                    _invokeGetAntennaConfigData = _getAntennaConfigData;
                return _invokeGetAntennaConfigData;
            }
        }

        private InvokeProcedureDelegate _invokeGetProtocolMode = null;
        /// <summary>
        /// Vendor procedure 144 with command 186. After the return code, a successful reply carries
        /// three bytes: the port value and the protocol modes of port 1 and port 2.
        /// </summary>
        private InvokeProcedure.enumRetVal _getAntennaProtocolMode(List<object> args)
        {
            byte[] OP_ID = Utils.stringToBytes("AN");
            byte[] EFM_OP_COMMAND_ID = Utils.stringToBytes("CP");
            if (Disconnected)
                return InvokeProcedure.enumRetVal.disconnected;

            if (!Busy)
            {
                //command create new session - new seqNo
                SeqNo = (byte)((SeqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0x00; // information
                AISGComm.aisgMsgOutAddEp(144, enumAISGVersion.enumAISG20); // vendor procedure
                for (int i = 0; i < OP_ID.Length; i++)
                {
                    AISGComm.aisgMsgOutAddOctet(OP_ID[i], 0);
                }
                // Command 186 is echoed at byte 2 of the reply and checked before parsing.
                AISGComm.aisgMsgOutAddOctet(186, 0); // get protocol mode
            }
            else
                AISGComm.msg_out.frameType = 0x01; // information poll

            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = SeqNo;
            AISGComm.msg_out.ackNo = AckNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            AISGComm.SendMsgWithTimeOut(COMPort, 500);
            int payloadIdx = 1 + OP_ID.Length; //Account for 2 command bytes at start of payload
            if (AISGComm.aisg_no_reply || AISGComm.messageGarbled)
                return InvokeProcedure.enumRetVal.invalid_response;

            if (AISGComm.msg_in.frameType == 0x00)
            {
                int _ret = AISGComm.decodeMsgIn(this);
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 32)) // normal acknowledgement
                {
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = false;
                    PollStopWatch.Restart();
                    if (AISGComm.msg_in.payload.Length > payloadIdx + 1
                        && AISGComm.msg_in.ep == 144)
                    {
                        if ((AISGComm.msg_in.payload[0] == OP_ID[0] && AISGComm.msg_in.payload[1] == OP_ID[1]
                            || AISGComm.msg_in.payload[0] == EFM_OP_COMMAND_ID[0] && AISGComm.msg_in.payload[1] == EFM_OP_COMMAND_ID[1])
                            && AISGComm.msg_in.payload[2] == 186)
                        {
                            if (AISGComm.msg_in.payload[payloadIdx] == 0) // no error
                            {
                                // Reads indexes 4, 5 and 6, so a successful reply needs 7 bytes.
                                // Example: [id,id,186,0,1,2,3] sets AISGPort 1, port 1 mode 2,
                                // port 2 mode 3.
                                AISGPort = AISGComm.msg_in.payload[payloadIdx += 1];
                                AISGPort1Protocol = (enumProtocolMode)AISGComm.msg_in.payload[payloadIdx += 1];
                                AISGPort2Protocol = (enumProtocolMode)AISGComm.msg_in.payload[payloadIdx += 1];
                                return InvokeProcedure.enumRetVal.no_error;
                            }
                            else if (AISGComm.msg_in.payload[payloadIdx] == 11) // device rejection
                            {
                                return InvokeProcedure.enumRetVal.fail_retcode;
                            }
                        }
                    }
                    else
                        return InvokeProcedure.enumRetVal.invalid_response;
                }
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 16)) // abnormal acknowledgement
                {
                    LogTest.Warning("device alarm indication");

                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;
                }
            }
            else if ((AISGComm.msg_in.frameType == 0x01)
                     && ((SeqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
            {
                Busy = true;
                return InvokeProcedure.enumRetVal.busy;
            }
            else if (AISGComm.msg_in.frameType == 0x0F) // disconnect
            {
                Disconnected = true;
                return InvokeProcedure.enumRetVal.disconnected;
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        public InvokeProcedureDelegate InvokeGetProtocolMode
        {
            get
            {
                if (_invokeGetProtocolMode == null)
                    _invokeGetProtocolMode = _getAntennaProtocolMode;
                return _invokeGetProtocolMode;
            }
        }

        private InvokeProcedureDelegate _invokeEnableDevice = null;
        /// <summary>
        /// Enables the device with elementary procedure 8, encoded for its own AISG version.
        /// Handling matches _alarmSubscribe: return code 0 gives no_error, 11 gives fail_retcode,
        /// and a 0x0F reply marks the device disconnected.
        /// </summary>
        private InvokeProcedure.enumRetVal _enableDevice(List<object> args)
        {
            if (_disconnected == true) { return InvokeProcedure.enumRetVal.disconnected; }

            if (_busy == false)
            {
                //command create new session - new seqNo
                _seqNo = (byte)((_seqNo + 1) & 0x07);
                AISGComm.msg_out.frameType = 0x00; // information
                AISGComm.aisgMsgOutAddEp(8, AISGVersion); // enable
            }
            else
            {
                AISGComm.msg_out.frameType = 0x01; // information poll
            }
            AISGComm.msg_out.address = Address;
            AISGComm.msg_out.seqNo = _seqNo;
            AISGComm.msg_out.ackNo = _ackNo;
            AISGComm.msg_out.pf = 1;
            AISGComm.msg_out.parameters = new AISGComm.Identifier();
            // Waits 200 ms here, where the other procedures wait 500 ms.
            AISGComm.SendMsgWithTimeOut(COMPort, 200);
            if (AISGComm.aisg_no_reply || AISGComm.messageGarbled)
            {
                return InvokeProcedure.enumRetVal.invalid_response;
            }
            if (AISGComm.msg_in.frameType == 0x00)
            {
                int _ret = AISGComm.decodeMsgIn(this);
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 32)) // normal acknowledgement
                {
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = false;
                    PollStopWatch.Restart();
                    if (AISGComm.msg_in.payload.Length > 0)
                    {
                        if (AISGComm.msg_in.payload[0] == 0) // no error
                        {
                            return InvokeProcedure.enumRetVal.no_error;
                        }
                        else if (AISGComm.msg_in.payload[0] == 11) // device rejection
                        {
                            return InvokeProcedure.enumRetVal.fail_retcode;
                        }
                    }
                }
                if (AISGComm.CheckErrorInDecodeMsgInResult(_ret, 16)) // abnormal acknowledgement
                {
                    AckNo = (byte)((AckNo + 1) & 0x07);
                    Busy = true;
                    return InvokeProcedure.enumRetVal.busy;
                }
            }
            else if ((AISGComm.msg_in.frameType == 0x01)
                     && ((_seqNo + 1) & 0x07) == AISGComm.msg_in.ackNo)
            {
                Busy = true;
                return InvokeProcedure.enumRetVal.busy;
            }
            else if (AISGComm.msg_in.frameType == 0x0F) // disconnect
            {
                Disconnected = true;
                return InvokeProcedure.enumRetVal.disconnected;
            }
            return InvokeProcedure.enumRetVal.invalid_response;
        }

        public InvokeProcedureDelegate InvokeEnableDevice
        {
            get { if (_invokeEnableDevice == null) { _invokeEnableDevice = _enableDevice; }; return _invokeEnableDevice; }
        }
        #endregion
        /// <summary>
        /// Runs one procedure repeatedly until it returns something other than busy or the timeout
        /// passes, then sets NotResponding from the outcome. Non-busy results such as
        /// invalid_response or disconnected end the loop after the first call, without retry.
        /// </summary>
        public InvokeProcedure.enumRetVal invokeProcedure(InvokeProcedureDelegate proc,
            long timeout_msec, List<object> args = null)
        {
            InvokeProcedure.enumRetVal _ret;
            // A local timer, so this loop's timing does not disturb PollStopWatch.
            PollStopwatchTimer sw = new PollStopwatchTimer();
            sw.Start();
            long _timeTaken = 0;
            do
            {
                // The same args list is passed on each retry.
                _ret = proc(args);
                // The loop continues while the result is busy, or while it is no_error with Busy
                // still true; every other result breaks at once.
                if ((_ret != InvokeProcedure.enumRetVal.no_error || Busy == false))
                {
                    if (_ret != InvokeProcedure.enumRetVal.busy)
                    {
                        break;
                    }
                }
                // Elapsed time is sampled before the 100 ms pause, so the last attempt may start
                // shortly before the timeout.
                _timeTaken = sw.ElapsedMilliseconds;
                // Gives the device time between polls; with a 1000 ms timeout and fast replies
                // this allows about ten calls.
                Utils.sleep(100);
            } while (_timeTaken < timeout_msec);
            // Only a reading strictly above the timeout becomes response_timeout. A loop ended by
            // break keeps the procedure's own result, and a final reading exactly equal to the
            // timeout keeps busy.
            if (_timeTaken > timeout_msec)
            {
                _ret = InvokeProcedure.enumRetVal.response_timeout;
            }
            // fail_retcode counts as responding because the device answered with a code. Busy,
            // invalid_response, disconnected and response_timeout mark it not responding.
            NotResponding = (!(_ret == InvokeProcedure.enumRetVal.no_error) && !(_ret == InvokeProcedure.enumRetVal.fail_retcode));
            return _ret;
        }
    }
}
