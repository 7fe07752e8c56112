using System;

namespace SolleNix.Protocol
{
    public class HDLCBuf
    {
        /// <summary>
        /// Leaves _buf_dec unset, and decode and the Get methods dereference it, so decoding needs
        /// an instance made with the frame constructor.
        /// </summary>
        public HDLCBuf() { }

        /// <summary>
        /// A buffer to decode: one frame from the address octet to the end of the information field.
        /// </summary>
        public HDLCBuf(byte[] frame)
        {
            // The array reference is kept, not copied, so later writes by the caller are seen by
            // decode; a null frame throws on frame.Length below.
            _buff = frame;
            // The cursor starts at offset 0 with every octet unread; for a 7-octet frame
            // bytes_left is 7, and each read raises offset and lowers bytes_left by the same
            // amount.
            _buf_dec = new BufDec { buf_cnt = new BufCnt(), bytes_left = frame.Length };
        }

        public enum AISGVersion
        {
            AISG11 = 0x01,
            AISG20 = 0x02
        };

        public class BufCnt
        {
            public int len { get; set; }

            /// <summary>
            /// Index in _buff of the next octet the Get methods read.
            /// </summary>
            public int offset { get; set; }
        }

        public class BufEnc
        {
            public BufCnt buf_cnt { get; set; }

            public int bytes_written { get; set; }
        }

        public class BufDec
        {
            public BufCnt buf_cnt { get; set; }

            /// <summary>
            /// Octets from offset to the end of the frame; decode compares declared lengths against
            /// it.
            /// </summary>
            public int bytes_left { get; set; }

        }

        /// <summary>
        /// Splits one control octet into its type, sequence and acknowledge numbers and P/F bit at
        /// construction; afterwards the properties are plain settable values.
        /// </summary>
        public class CtlOctet
        {
            /// <summary>
            /// U-frame values are the control octet with the P/F bit (0x10) cleared, S-frame values
            /// are its low nibble, and NACK_FRAME marks a U-frame octet the constructor could not
            /// match.
            /// </summary>
            public enum FrameType
            {
                NACK_FRAME = 0xff,
                U_FRAME_SNRM = 0x83,
                U_FRAME_DISC = 0x43,
                U_FRAME_UA = 0x63,
                U_FRAME_DM = 0x0f,
                U_FRAME_UI = 0x03,
                U_FRAME_XID = 0xaf,
                U_FRAME_FRMR = 0x87,
                S_FRAME_RR = 0x01,
                S_FRAME_RNR = 0x05,
                S_FRAME_REJ = 0x09,
                S_FRAME_SREJ = 0x0d,
                I_FRAME = 0x00
            };

            /// <summary>
            /// decode compares frameMask only with I_MASK, U_MASK and S_MASK, and the constructor
            /// sets frameMask to 0, 3 or 1 to line up with those three.
            /// </summary>
            public static class Mask
            {
                public const byte PF_MASK = 0x10;
                public const byte U_MASK = 0x03;
                public const byte SNRM_MASK = 0x83;
                public const byte DISC_MASK = 0x43;
                public const byte UA_MASK = 0x63;
                public const byte DM_MASK = 0x0f;
                public const byte UI_MASK = 0x03;
                public const byte XID_MASK = 0xaf;
                public const byte FRMR_MASK = 0x87;
                public const byte S_MASK = 0x01;
                public const byte RR_MASK = 0x01;
                public const byte RNR_MASK = 0x05;
                public const byte REJ_MASK = 0x09;
                public const byte SREJ_MASK = 0x0d;
                public const byte I_MASK = 0x00;
            };

            public FrameType frameType { get; set; }

            public byte seqNo { get; set; }

            public byte pf { get; set; }

            public byte ackNo { get; set; }

            /// <summary>
            /// 0 when bit 0 is clear, 3 when the low two bits are 11, 1 when they are 01.
            /// </summary>
            public byte frameMask { get; set; }

            public byte octet { get; set; }

            public CtlOctet(byte ctl_octet)
            {
                this.octet = ctl_octet;
                this.frameMask = 0;
                this.frameType = FrameType.NACK_FRAME;
                this.seqNo = 0;
                this.ackNo = 0;
                this.pf = 0;

                if ((ctl_octet & 0x01) == 0)
                {
                    this.frameMask = 0;
                    this.frameType = FrameType.I_FRAME;
                    // For 0x36 (0011 0110): bit 0 is clear, seqNo = 0x06 >> 1 = 3, ackNo = 0x20 >>
                    // 5 = 1, and bit 4 gives pf 1.
                    this.seqNo = (byte)((ctl_octet & 0x0e) >> 1);
                    this.ackNo = (byte)((ctl_octet & 0xe0) >> 5);

                    if ((ctl_octet & 0x10) == 0x10)
                    {
                        this.pf = 1;
                    }
                }
                else
                {
                    if ((ctl_octet & 0x03) == 0x03)
                    {
                        this.frameMask = 3;

                        // The P/F bit is masked out before comparing, so 0x93 matches 0x83 and
                        // gives SNRM; pf is not recorded for U frames. An unmatched octet such as
                        // 0xff keeps NACK_FRAME.
                        if ((ctl_octet & ~0x10) == 0x83)
                        {
                            this.frameType = FrameType.U_FRAME_SNRM;
                        }
                        else if ((ctl_octet & ~0x10) == 0x43)
                        {
                            this.frameType = FrameType.U_FRAME_DISC;
                        }
                        else if ((ctl_octet & ~0x10) == 0x63)
                        {
                            this.frameType = FrameType.U_FRAME_UA;
                        }
                        else if ((ctl_octet & ~0x10) == 0x0f)
                        {
                            this.frameType = FrameType.U_FRAME_DM;
                        }
                        else if ((ctl_octet & ~0x10) == 0x03)
                        {
                            this.frameType = FrameType.U_FRAME_UI;
                        }
                        else if ((ctl_octet & ~0x10) == 0xaf)
                        {
                            this.frameType = FrameType.U_FRAME_XID;
                        }
                        else if ((ctl_octet & ~0x10) == 0x87)
                        {
                            this.frameType = FrameType.U_FRAME_FRMR;
                        }
                    }
                    else if ((ctl_octet & 0x03) == 0x01)
                    {
                        this.frameMask = 1;

                        // Low nibbles 0x01 and 0x05 both map to S_FRAME_RR, so S_FRAME_RNR is
                        // never produced here. The nibbles 1, 5, 9 and D cover every octet whose
                        // low bits are 01, so an S frame always gets a type.
                        if ((ctl_octet & 0x0f) == 0x01 || (ctl_octet & 0x0f) == 0x05)
                        {
                            this.frameType = FrameType.S_FRAME_RR;
                        }
                        else if ((ctl_octet & 0x0f) == 0x09)
                        {
                            this.frameType = FrameType.S_FRAME_REJ;
                        }
                        else if ((ctl_octet & 0x0f) == 0x0d)
                        {
                            this.frameType = FrameType.S_FRAME_SREJ;
                        }
                        // Dividing by 32 equals shifting right by 5: for 0xB1, 0xA0 / 32 = 5, and
                        // bit 4 set gives pf 1.
                        this.ackNo = (byte)((ctl_octet & 0xe0) / (1 << 5));

                        if ((ctl_octet & 0x10) == 0x10)
                        {
                            this.pf = 1;
                        }
                    }
                }
            }
        };

        public class Identifier
        {
            /// <summary>
            /// decodeUserParams checks the XID header against FORMAT_IDENTIFIER and
            /// USER_GROUP_IDENTIFIER; HDLC_GROUP_IDENTIFIER is not checked there.
            /// </summary>
            public const byte FORMAT_IDENTIFIER = 0x81;
            public const byte HDLC_GROUP_IDENTIFIER = 0x80;
            public const byte USER_GROUP_IDENTIFIER = 0xf0;

            /// <summary>
            /// Both groups start null; decodeUserParams creates only user, so hdlc stays null after
            /// decoding.
            /// </summary>
            public Identifier()
            {
                _hdlc = null;
                _user = null;
            }

            /// <summary>
            /// Four byte values with matching id constants; the decode path does not fill this
            /// group.
            /// </summary>
            public class HDLC_GROUP
            {
                public const byte MAX_IFIELD_LEN_SND = 5;
                public const byte MAX_IFIELD_LEN_RCV = 6;
                public const byte MAX_WIN_SIZE_SND = 7;
                public const byte MAX_WIN_SIZE_RCV = 8;

                public HDLC_GROUP()
                {
                    _max_ifield_len_snd = 0;
                    _max_ifield_len_rcv = 0;
                    _max_win_size_snd = 0;
                    _max_win_size_rcv = 0;
                }

                private byte _max_ifield_len_snd;

                public byte max_ifield_len_snd
                {
                    get { return _max_ifield_len_snd; }
                    set { _max_ifield_len_snd = value; }
                }

                private byte _max_ifield_len_rcv;

                public byte max_ifield_len_rcv
                {
                    get { return _max_ifield_len_rcv; }
                    set { _max_ifield_len_rcv = value; }
                }

                private byte _max_win_size_snd;

                public byte max_win_size_snd
                {
                    get { return _max_win_size_snd; }
                    set { _max_win_size_snd = value; }
                }

                private byte _max_win_size_rcv;

                public byte max_win_size_rcv
                {
                    get { return _max_win_size_rcv; }
                    set { _max_win_size_rcv = value; }
                }
            }

            public class USER_GROUP
            {
                /// <summary>
                /// Ids as read from each XID parameter's id octet; HDLC_ADDRESS, BIT_MASK and
                /// RESET_DEVICE have no case in decodeUserParams and are skipped like unknown ids.
                /// </summary>
                public const byte UNIQUE_ID = 0x01;
                public const byte HDLC_ADDRESS = 0x02;
                public const byte BIT_MASK = 0x03;
                public const byte DEVICE_TYPE = 0x04;
                public const byte RELEASE_ID = 0x05;
                public const byte VENDOR_CODE = 0x06;
                public const byte RESET_DEVICE = 0x07;
                public const byte AISG_VERSION_ID = 0x09;
                public const byte DEVICE_TYPE_SUBSTANCE = 0x15;

                /// <summary>
                /// Arrays start empty rather than null, so a parameter missing from the frame reads
                /// as a zero-length array or 0.
                /// </summary>
                public USER_GROUP()
                {
                    _unique_id = new byte[0];
                    _hdlc_address = 0;
                    _bit_mask = new byte[0];
                    _device_type = 0;
                    _release_id = 0;
                    _vendor_code = new byte[0];
                    _reset_device = false;
                    _aisg_version_id = 0;
                    _device_type_substance = new byte[0];
                }

                private byte[] _unique_id;

                public byte[] unique_id
                {
                    get { return _unique_id; }
                    set { _unique_id = value; }
                }

                private byte _hdlc_address;

                public byte hdlc_address
                {
                    get { return _hdlc_address; }
                    set { _hdlc_address = value; }
                }

                private byte[] _bit_mask;

                public byte[] bit_mask
                {
                    get { return _bit_mask; }
                    set { _bit_mask = value; }
                }

                private byte _device_type;

                public byte device_type
                {
                    get { return _device_type; }
                    set { _device_type = value; }
                }

                private byte _release_id;

                public byte release_id
                {
                    get { return _release_id; }
                    set { _release_id = value; }
                }

                private byte[] _vendor_code;

                public byte[] vendor_code
                {
                    get { return _vendor_code; }
                    set { _vendor_code = value; }
                }

                private bool _reset_device;

                public bool reset_device
                {
                    get { return _reset_device; }
                    set { _reset_device = value; }
                }

                private byte _aisg_version_id;

                public byte aisg_version_id
                {
                    get { return _aisg_version_id; }
                    set { _aisg_version_id = value; }
                }

                private byte[] _device_type_substance;

                public byte[] device_type_substance
                {
                    get { return _device_type_substance; }
                    set { _device_type_substance = value; }
                }


            }

            private HDLC_GROUP _hdlc;

            public HDLC_GROUP hdlc
            {
                get { return _hdlc; }
                set { _hdlc = value; }
            }

            private USER_GROUP _user;

            public USER_GROUP user
            {
                get { return _user; }
                set { _user = value; }
            }
        };

        private BufEnc _buf_enc;
        private BufDec _buf_dec;
        private byte _address;
        private CtlOctet _ctl;
        private Identifier _parameters;
        private byte[] _payload;
        private byte[] _buff = new byte[0];
        public byte ep;
        private bool _garbled = false;

        public AISGVersion version { get; set; }
        public CtlOctet ctl { get { return _ctl; } }
        public Identifier parameters { get { return _parameters; } }
        public byte[] payload { get { return _payload; } }
        public byte address
        {
            get
            {
                return _address;
            }
        }
        public bool garbled
        {
            get
            {
                return _garbled;
            }
        }
        public void AddOctet(byte octet)
        { }

        public void AddOctets(byte[] buf, int count)
        { }

        public void AddLength(int size)
        { }

        public bool encode()
        {
            return true;
        }

        /// <summary>
        /// Reads from the current cursor, which the frame constructor puts at the start; a second
        /// call continues where the first stopped instead of rewinding.
        /// </summary>
        public bool decode()
        {
            // Stays true unless a check fails, and every branch falls through to record the
            // outcome in _garbled.
            bool validFlag = true;

            //initialize the payload
            _payload = new byte[0];

            // decode address field
            _address = GetOctet();

            // decode CONTROL field
            _ctl = new CtlOctet(GetOctet());

            // An unmatched U-frame code leaves NACK_FRAME, so it is rejected here before its
            // frameMask of 3 is looked at.
            if (_ctl.frameType == CtlOctet.FrameType.NACK_FRAME)
            {
                validFlag = false;
            }
            else if (_ctl.frameMask == CtlOctet.Mask.I_MASK)
            {
                // decode Information field (vendor proprietory)
                byte _t = GetOctet();

                // An octet of 0x01 is always taken as the version marker followed by ep; any other
                // value is itself ep. Frame 03 10 01 05 02 00 AA BB gives AISG11, ep 5, size 2
                // with 2 octets left, so the payload is AA BB.
                if (_t == 0x01)
                {
                    version = AISGVersion.AISG11;
                    ep = GetOctet();
                }
                else
                {
                    version = AISGVersion.AISG20;
                    ep = _t;
                }

                int size;

                // Low octet first, as GetUint16 reads it.
                size = GetUint16();

                // A size equal to or below the unread count is accepted, and octets after the
                // payload are ignored.
                if (size > _buf_dec.bytes_left)
                {
                    validFlag = false;
                }
                else
                {
                    //copy payload
                    _payload = new byte[size];
                    // Copies from the current offset without moving the cursor, so bytes_left
                    // still counts the payload afterwards.
                    Array.Copy(_buff, _buf_dec.buf_cnt.offset, _payload, 0, size);
                }

            }
            else if (_ctl.frameMask == CtlOctet.Mask.U_MASK)
            {
                // Only XID gets further parsing; UA and every other matched U frame pass with any
                // trailing octets left unread.
                if (_ctl.frameType == CtlOctet.FrameType.U_FRAME_XID)
                {
                    validFlag = decodeUserParams();
                }
                else if (_ctl.frameType == CtlOctet.FrameType.U_FRAME_UA)
                {
                    //no more info after control octet
                }
            }
            else if (_ctl.frameMask == CtlOctet.Mask.S_MASK)
            {
                // An S frame must end at the control octet, so any extra octet makes it garbled.
                if (_buf_dec.bytes_left > 0)
                {
                    validFlag = false;
                }
            }
            else
            {

            }

            _garbled = !validFlag;

            return validFlag;
        }

        public bool decodeHDLCParams()
        {
            return true;
        }

        /// <summary>
        /// Expects the cursor just past the control octet. The header is format octet 0x81, group
        /// octet 0xF0 and a one-octet group length that must exactly equal the octets left, so the
        /// group cannot exceed 255 octets. It returns false at the first mismatch, before
        /// _parameters is touched.
        /// </summary>
        public bool decodeUserParams()
        {
            bool validFlag = true;

            // decode control field format idnetifier
            byte _t = GetOctet();

            if (Identifier.FORMAT_IDENTIFIER != _t)
            {
                validFlag = false;
                return validFlag;
            }

            // decode control field group identifier
            _t = GetOctet();

            if (Identifier.USER_GROUP_IDENTIFIER != _t)
            {
                validFlag = false;
                return validFlag;
            }

            // decode control field group length
            byte _gr_length = GetOctet();

            if (_buf_dec.bytes_left != _gr_length)
            {
                validFlag = false;
                return validFlag;
            }

            // _parameters is replaced only after the header checks pass; on a failed header it
            // keeps whatever it held before.
            _parameters = new Identifier();

            _parameters.user = new Identifier.USER_GROUP();
            _parameters.user.aisg_version_id = 0x00;

            // Each parameter is an id octet, a length octet, then the value; for example 04 01 11
            // sets device_type to 0x11 and takes 3 from bytes_left.
            while (_buf_dec.bytes_left > 0)
            {
                byte _parameter_id;
                byte parameter_length;

                // parameter id
                _parameter_id = GetOctet();

                // parameter length
                parameter_length = GetOctet();

                switch (_parameter_id)
                {
                    // unique id
                    case Identifier.USER_GROUP.UNIQUE_ID:
                        {
                            _parameters.user.unique_id = new byte[parameter_length];
                            GetOctets(_parameters.user.unique_id, parameter_length);
                        }
                        break;

                    // device type
                    case Identifier.USER_GROUP.DEVICE_TYPE:
                        {
                            // Single-octet parameters read one octet whatever parameter_length
                            // says.
                            _parameters.user.device_type = GetOctet();
                        }
                        break;

                    // release id        
                    case Identifier.USER_GROUP.RELEASE_ID:
                        {
                            _parameters.user.release_id = GetOctet();
                        }
                        break;

                    case Identifier.USER_GROUP.VENDOR_CODE:
                        {
                            _parameters.user.vendor_code = new byte[parameter_length];
                            GetOctets(_parameters.user.vendor_code, parameter_length);
                        }
                        break;

                    case Identifier.USER_GROUP.AISG_VERSION_ID:
                        {
                            _parameters.user.aisg_version_id = GetOctet();
                        }
                        break;

                    case Identifier.USER_GROUP.DEVICE_TYPE_SUBSTANCE:
                        {
                            _parameters.user.device_type_substance = new byte[parameter_length];
                            GetOctets(_parameters.user.device_type_substance, parameter_length);
                        }
                        break;

                    default:
                        {
                            // Unknown ids are stepped over by reading their value into a throwaway
                            // array.
                            byte[] dummyBuff = new byte[parameter_length];
                            GetOctets(dummyBuff, parameter_length);
                        }
                        break;
                }
            }
            return validFlag;
        }

        public byte GetOctet()
        {
            byte _t;

            // Reading past the end of _buff throws IndexOutOfRangeException from the array access
            // before bytes_left is decremented.
            _t = _buff[_buf_dec.buf_cnt.offset++];
            _buf_dec.bytes_left--;

            return _t;
        }

        public int GetUint16()
        {
            int _t = 0;

            _t = GetOctet();
            // Low octet first: 0x34 then 0x12 gives 0x1234 (4660).
            _t += (int)GetOctet() << 8;

            return _t;
        }

        public void GetOctets(System.Array dst_buff, int length)
        {
            // When length exceeds bytes_left nothing is copied and the cursor does not move, so
            // the destination keeps its prior contents; Array.Copy also needs dst_buff to hold at
            // least length elements.
            if (length <= _buf_dec.bytes_left)
            {
                Array.Copy(_buff, _buf_dec.buf_cnt.offset, dst_buff, 0, (int)length);
                _buf_dec.buf_cnt.offset += (int)length;
                _buf_dec.bytes_left -= (int)length;
            }
        }
    };
}
