using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace SolleNix.AISG
{
    /// <summary>
    /// All members are static, so every caller shares one copy of IntpretLiveData and
    /// _lastAdditionalDataRequest. Interpreting frames from two links at once would mix up the
    /// remembered field number.
    /// </summary>
    internal class AISGParse
    {
        /// <summary>
        /// When false, InterpretFrame returns null at once, before any decoding, so neither
        /// AISGComm nor the remembered field number is touched.
        /// </summary>
        public static bool IntpretLiveData = true;

        /// <summary>
        /// Field number taken from the last Get Device Data, Antenna Set Device Data or Antenna Get
        /// Device Data command. The matching response carries no field number, so its data is
        /// decoded with this value. It starts at 0, which is not in additionalDataFields, so a
        /// response seen before any request gives a 'not supported' error line.
        /// </summary>
        private static byte _lastAdditionalDataRequest;

        public enum Direction
        {
            Command,
            Response,
            Unknown,
        }

        /// <summary>
        /// Selects how a run of bytes is rendered. ByteArrayToAsciiString handles Text, Hex and
        /// Decimal, and DisplayAdditionalData handles Text, uInt16, int16 and u8.
        /// </summary>
        private enum DisplayFormat
        {
            Text,
            Hex,
            Decimal,
            uInt16,
            int16,
            u8,
        }

        /// <summary>
        /// One row of the additional-data table: the field number sent in a request, its byte
        /// length, how to render it, and a label.
        /// </summary>
        private class AdditionalDataField
        {
            public byte    _fieldNumber;
            /// <summary>
            /// Length in bytes. For uInt16 and int16 rows it is halved to get the number of values,
            /// and for Text rows it caps the characters shown.
            /// </summary>
            public int     _length;
            public DisplayFormat _format;
            public string  _description;

            public AdditionalDataField(byte fieldNumber, int length, DisplayFormat format, string description)
            {
                _fieldNumber = fieldNumber;
                _length      = length     ;
                _format      = format     ;
                _description = description;
            }
        }

        /// <summary>
        /// Searched linearly by field number in FindAdditionalDataField, so row order does not
        /// matter. Each field number must appear only once, or a later duplicate is never found.
        /// </summary>
        private static AdditionalDataField[] additionalDataFields =
            new[]
            {
                new AdditionalDataField(1 , 15 , DisplayFormat.Text  , "Antenna model number"),
                new AdditionalDataField(2 , 17 , DisplayFormat.Text  , "Antenna serial number"),
                new AdditionalDataField(3 , 2  , DisplayFormat.uInt16, "Antenna operating band(s)"),
                new AdditionalDataField(4 , 8  , DisplayFormat.uInt16, "Beamwidth for each operating band in band order (deg), beginning with lowest band. The lowest band is transmitted within the first 16-bit value."),
                new AdditionalDataField(5 , 4  , DisplayFormat.u8    , "Gain [dBi] for each operating band in band order, expressed in gain value times 10, beginning with the lowest band. The lowest band is transmitted within the first 8-bit value."),
                new AdditionalDataField(6 , 2  , DisplayFormat.int16 , "Maximum supported electrical tilt [degree], expressed in tilt value times 10 , format as in subclause 3.1"),
                new AdditionalDataField(7 , 2  , DisplayFormat.int16 , "Minimum supported electrical tilt [degree], expressed in tilt value times 10 , format as in subclause 3.1"),
                new AdditionalDataField(8 , 2  , DisplayFormat.uInt16, "Antenna operating band(s): see Table B.2-1 in 3GPP TS 25.466 version 10.3.0 Release 10"),
                new AdditionalDataField(9 , 2  , DisplayFormat.uInt16, "Antenna operating band(s): see Table B.2-2 in 3GPP TS 25.466 version 10.3.0 Release 10"),

                // Additional data used by REC
                new AdditionalDataField(33, 6 , DisplayFormat.Text   , "Installation date"),
                new AdditionalDataField(34, 5 , DisplayFormat.Text   , "Installer's ID"),
                new AdditionalDataField(35, 32, DisplayFormat.Text   , "Base station ID"),
                new AdditionalDataField(36, 32, DisplayFormat.Text   , "Sector ID"),
                new AdditionalDataField(37, 2 , DisplayFormat.uInt16 , "Antenna bearing [degree], in the range of 0 – 359,9 degree, expressed as bearing value times 10"),
                new AdditionalDataField(38, 2 , DisplayFormat.int16  , "Installed mechanical tilt [degree], expressed in tilt value times 10 , format as in subclause 3.1"),
            };

        /// <summary>
        /// One row of the secondary-device return code table.
        /// InterpretReturnCodeForSecondaryDevices reads the code, name and comment.
        /// </summary>
        private class ReturnCodeForSecondaryDevices
        {
            public byte   _code;
            public string _name;
            public string _comment;
            public bool   _alarm;
            public bool   _downloadModeState;

            public ReturnCodeForSecondaryDevices(byte code, string name, string comment, bool alarm, bool downloadModeState)
            {
                _code              = code             ;
                _name              = name             ;
                _comment           = comment          ;
                _alarm             = alarm            ;
                _downloadModeState = downloadModeState;
            }
        }

		/// <summary>
		/// Searched linearly by code, so the rows out of numeric order at the end are found like
		/// any other. A code not listed produces a 'not supported' note.
		/// </summary>
		private static ReturnCodeForSecondaryDevices[] returnCodesForSecondaryDevices =
			new[]
			{
				new ReturnCodeForSecondaryDevices( 0, "OK"                     , "Normal response"                                                                                                                                  , false, true ),
				new ReturnCodeForSecondaryDevices( 2, "MotorJam"               , "Motor cannot move"                                                                                                                                , true , false),
				new ReturnCodeForSecondaryDevices( 3, "ActuatorJam"            , "Actuator jam has been detected. No movement of the actuator, but movement of the motor was detected"                                              , true , false),
				new ReturnCodeForSecondaryDevices( 5, "Busy"                   , "The device is busy and cannot execute the procedure until an ongoing activity is completed"                                                       , false, false),
				new ReturnCodeForSecondaryDevices( 6, "ChecksumError"          , "Checksum incorrect for otherwise valid data"                                                                                                      , false, false),
				new ReturnCodeForSecondaryDevices(11, "FAIL"                   , "Abnormal response. Indicates that a procedure has not been executed successfully"                                                                 , false, true ),
				new ReturnCodeForSecondaryDevices(14, "NotCalibrated"          , "The device has not completed a calibration operation, or calibration has been lost"                                                               , true , false),
				new ReturnCodeForSecondaryDevices(15, "NotConfigured"          , "Actuator configuration data is missing"                                                                                                           , true , false),
				new ReturnCodeForSecondaryDevices(17, "HardwareError"          , "Any hardware error which cannot be classified. May not be reported as an alarm until the fault is likely to be persistent"                        , true , true ),
				new ReturnCodeForSecondaryDevices(19, "OutOfRange"             , "A parameter given by an operator (e.g. tilt value or memory offset) is out of range"                                                              , false, false),
				new ReturnCodeForSecondaryDevices(25, "UnknownProcedure"       , "Received procedure code is not defined"                                                                                                           , false, true ),
				new ReturnCodeForSecondaryDevices(29, "ReadOnly"               , "Invalid device data parameter usage"                                                                                                               , false, true ),
				new ReturnCodeForSecondaryDevices(30, "UnknownParameter"       , "Specified parameter is not supported for the used procedure"                                                                                      , false, true ),
				new ReturnCodeForSecondaryDevices(33, "WorkingSoftwareMissing" , "The unit is in DownloadMode state. Returned upon unsupported procedure when in DownloadMode state"                                               , false, true ),
				new ReturnCodeForSecondaryDevices(34, "InvalidFileContent"     , "The data being downloaded is detected to be of wrong format or size"                                                                              , false, true ),
				new ReturnCodeForSecondaryDevices(36, "FormatError"            , "Procedure message is inconsistent or if an addressed field or antenna is invalid or the data parameter field length is inconsistent with the corresponding field length parameter", false, true ),
				new ReturnCodeForSecondaryDevices(37, "UnsupportedProcedure"   , "The procedure is optional and not  supported or the procedure does not apply to this device type"                                               , false, false),
				new ReturnCodeForSecondaryDevices(38, "InvalidProcedureSequence","Procedure sequence as described in annex C is expected but not experienced by the secondary device"                                                  , false, false),
				new ReturnCodeForSecondaryDevices(39, "ActuatorInterference"   , "An actuator movement outside the control of the RET unit has been detected. Probable cause is manual interference"                               , true , false),
                new ReturnCodeForSecondaryDevices(26, "MinorTMAFault"          , "A fault in the TMA subunit is detected which reduces the gain performance but maintains its function."                                             , true , false),
                new ReturnCodeForSecondaryDevices(27, "MajorTMAFault"          , "A fault in the TMA subunit is detected. The fault prevents the function of the TMA subunit."                                                       , true , false),
                new ReturnCodeForSecondaryDevices(28, "UnsupportedValue"       , "The requested value is not supported."                                                                                                             , false, false),
                new ReturnCodeForSecondaryDevices(31, "BypassMode"             , "The TMA subunit is in bypass mode and cannot report a correct gain value."                                                                         , true , false)
			};

		/// <summary>
		/// Vendor procedure return codes, cast straight from a frame byte. A byte value with no
		/// member still casts, prints as its number and fails Enum.IsDefined.
		/// </summary>
		private enum VendorReturnCode
		{
			VENDOR_OK                     =  0,
			VENDOR_DETECT_FAIL            =  1,
			VENDOR_BUSY                   =  5,
			VENDOR_CHECKSUM_ERROR         =  6,
			VENDOR_EEPROM_ERROR           = 10,
			VENDOR_FAIL                   = 11,
			VENDOR_FLASH_ERROR            = 13,
			VENDOR_NOT_CONFIGURED         = 15,
			VENDOR_HARDWARE_ERROR         = 17,
			VENDOR_OUT_OF_RANGE           = 19,
			VENDOR_UNKNOWN_PROCEDURE      = 25,
			VENDOR_UNSUPPORTED_VALUE      = 28,
			VENDOR_INVALID_FILE_CONTENT   = 34,
			VENDOR_FORMAT_ERROR           = 36,
			VENDOR_UNSUPPORTED_PROCEDURE  = 37,
			VENDOR_DATA_NOT_AVAILABLE     = 38,
			VENDOR_NOT_IN_MFG_MODE        = 40,
			VENDOR_NOT_READY              = 59,
		}

		#region Constants

		/// <summary>
		/// Bytes per line in the multi-line hex dump. ElementaryProcedureCommand also uses it as
		/// the modulus 16.
		/// </summary>
		private const int HEX_VIEW_WIDTH       = 16;
        private const int HEX_VIEW_WIDTH_ASCII = 52;

        /// <summary>
        /// Both flags have the same value, so a frame must begin and end with that byte for
        /// InterpretFrame to decode it.
        /// </summary>
        private const byte HDLC_OPENING_FLAG = 126;
        private const byte HDLC_CLOSING_FLAG = 126;
        private const byte HDLC_BROADCAST_ADDRESS = 255;

        // HDLC minimum frame length of 4 comes from page 14 of 'm.1815-1 RET Interface Standard.pdf'
        private const int HDLC_MINIMUM_FRAME_LENGTH = 4;

        /// <summary>
        /// Expected value of byte 3 of an XID frame. A mismatch adds an error line, but decoding of
        /// the parameters continues.
        /// </summary>
        private const int HDLC_FORMAT_IDENTIFIER = 129;

        /// <summary>
        /// Values of XID byte 4 that select which parameter table HandleXID_Data uses for every
        /// parameter in the frame.
        /// </summary>
        private const int PRIMARY_GROUP_IDENTIFIER   = 240;
        private const int SECONDARY_GROUP_IDENTIFIER = 128;

        private const int EXTRA_ADDRESS_FRAME_CHARACTERS = 9; // address, format identifier, group identifier, group length

        private const int UNC_DM_RESPONSE      = 0x1F; // from page 26 of 'm.1815-1 RET Interface Standard.pdf'
        private const int UNC_SNRM_COMMAND     = 0x93; // from page 26 of 'm.1815-1 RET Interface Standard.pdf'
        private const int UNC_XID_COMMAND      = 0xBF; // from page 26 of 'm.1815-1 RET Interface Standard.pdf'
        private const int UNC_UA_RESPONSE      = 0x73; // from page 17 of 'm.1815-1 RET Interface Standard.pdf'
		
		#endregion

		/// <summary>
		/// Renders a length-prefixed field: the byte at lengthByteIndex is the count, and the value
		/// follows it. For example, bytes 03 41 42 43 starting at lengthByteIndex give 'label: ABC'
		/// for Text. A count of zero returns the label alone. An index or count that reaches past
		/// the array returns an error text instead of throwing.
		/// </summary>
		private static string DisplayHDLC_Bytes(byte[] byteArray, int lengthByteIndex, DisplayFormat displayFormat, string description)
        {
            string interpretation;
            if (lengthByteIndex < 0 || lengthByteIndex >= byteArray.Length)
            {
                return $"Error: {description} length byte is beyond the end of the frame.";
            }

            int length = byteArray[lengthByteIndex];
            if (length == 0)
            {
                return description;
            }

            // Example: with a 10-byte array, index 7 and count 3, the sum 7 + 1 + 3 = 11 exceeds
            // 10, so the value would run off the end.
            if (lengthByteIndex + 1 + length > byteArray.Length)
            {
                return $"Error: {description} length {length} runs past the end of the frame.";
            }

            interpretation = ByteArrayToAsciiString(byteArray, lengthByteIndex + 1, length, displayFormat);
            return $"{description}: {interpretation}";
        }

        /// <summary>
        /// Renders count bytes starting at offset. The offset is clamped to the array length, and
        /// the count is clamped to what remains and never goes below zero. An oversized or negative
        /// count therefore gives a short or empty result rather than an exception.
        /// </summary>
        private static string ByteArrayToAsciiString(byte[] ba, int offset, int count, DisplayFormat displayFormat)
        {
            // This text survives only when displayFormat is none of Text, Hex or Decimal, because
            // those cases always overwrite it.
            string printable = "zero bytes";
            int index, badByteCount;
            string formatString;
            StringBuilder sb;
            byte problemByte;

            if (offset > ba.Length)
            {
                offset = ba.Length;
            }
            count = Math.Max(0, Math.Min(count, ba.Length - offset));

            switch (displayFormat)
            {
                case DisplayFormat.Text:
                    badByteCount = 0;
                    problemByte = 0x88; // initial bad value; will be overwritten
                    for (int i = 0; i < count; i++)
                    {
                        index = i + offset;
                        // Bytes outside printable ASCII 32 to 126 are counted, and the first one
                        // is kept for the note. They are not removed from the output.
                        if (ba[index] < 32 || ba[index] > 126)
                        {
                            if (badByteCount == 0)
                            {
                                problemByte = ba[index];
                            }

                            badByteCount++;
                        }
                    }

                    // The whole range is decoded as UTF-8, so a non-printable byte still lands in
                    // the string, possibly as a replacement character.
                    printable = Encoding.UTF8.GetString(ba, offset, count);
                    if (badByteCount > 0)
                    {
                        printable += $" (There were {badByteCount} non-printable bytes starting with {ByteTo_0x_HexString(problemByte)}.)";
                    }
                    break;

                case DisplayFormat.Hex:
                case DisplayFormat.Decimal:
                    // Decimal uses the plain 'd' format with no padding. Hex uses two lowercase
                    // digits, so 10 becomes 0a.
                    formatString = (displayFormat == DisplayFormat.Decimal) ? "d" : "x2";
                    sb = new StringBuilder();
                    for (int j = 0; j < count; j++)
                    {
                        printable = ba[j + offset].ToString(formatString) + " ";
                        sb.Append(printable);
                    }
                    // TrimEnd drops the trailing separator. With a count of zero the result is an
                    // empty string.
                    printable = sb.ToString().TrimEnd();
                    break;
            }

            return printable;
        }

        /// <summary>
        /// Splits bytes into hex dump lines of HEX_VIEW_WIDTH bytes, with an extra space after
        /// every fourth byte. Example: 20 bytes give two lines, the second holding bytes 16 to 19.
        /// An empty array gives an empty array of lines.
        /// </summary>
        private static string[] ByteArrayToStrings(byte[] ba)
        {
            // Rounds up so that a partial final line gets its own slot.
            int linesOfText = (int)Math.Ceiling(ba.Length / (double)HEX_VIEW_WIDTH);
            string[] lines = new string[linesOfText];
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < ba.Length; i++)
            {
                string printable = ba[i].ToString("x2") + " ";

                sb.Append(printable);

                if ((i + 1) % 4 == 0)
                {
                    sb.Append(" ");
                }

                // A line is stored when it is full or when the last byte is reached, so a partial
                // final line is kept.
                if ((i + 1) % HEX_VIEW_WIDTH == 0 || (i == ba.Length - 1))
                {
                    // Now we're ready to store lines[] and clear sb for the next line
                    printable = sb.ToString();
                    // The divisor 16 must match HEX_VIEW_WIDTH, or lines would land in the wrong
                    // slot or past the end of lines.
                    int lineIndex = (int)Math.Floor(i / (double)16);
                    lines[lineIndex] = printable;
                    sb.Clear();
                }
            }

            // A full line is 16 three-character entries plus four group spaces, which is 52
            // characters, and 32 lines hold 512 bytes. Beyond these limits, execution stops only
            // if a debugger is attached, and the lines are returned either way.
            if (lines.Length > 0 && (lines[0].Length > 100 || lines.Length > 32))
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
            }

            return lines;
        }

        /// <summary>
        /// Single-line mode writes each byte as two hex digits and a space, leaving a trailing
        /// space. Otherwise, each hex dump line from ByteArrayToStrings is followed by a newline.
        /// </summary>
        private static string ByteArrayToString(byte[] ba, bool singleLine)
        {
            StringBuilder sb = new StringBuilder();

            if (singleLine)
            {
                for (int i = 0; i < ba.Length; i++)
                {
                    string printable = ba[i].ToString("x2") + " ";
                    sb.Append(printable);
                }
            }
            else
            {
                string[] strings = ByteArrayToStrings(ba);
                foreach (string s in strings)
                {
                    sb.AppendLine(s);
                }
            }

            return sb.ToString();
        }

        // The caller must append this offset string
        private static string ByteArrayToString(byte[] ba, int offset, int count)
        {
            // Writes count bytes from offset as hex, with a gap after every fourth byte. The count
            // is clamped to the bytes after offset, and offset must lie within the array. Example:
            // offset 6 and count 8 over a 12-byte array write bytes 6 to 11 only.
            StringBuilder sb = new StringBuilder();
            count = Math.Max(0, Math.Min(count, ba.Length - offset));

            for (int i = 0; i < count; i++)
            {
                string printable = ba[offset++].ToString("x2") + " ";
                sb.Append(printable);

                if ((i + 1) % 4 == 0)
                {
                    sb.Append(" ");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Formats a byte as 0x followed by two lowercase hex digits, so 126 becomes 0x7e.
        /// </summary>
        private static string ByteTo_0x_HexString(byte byteValue)
        {
            return "0x" + byteValue.ToString("x2");
        }

        /// <summary>
        /// Reads a little-endian 16-bit value and reinterprets it as signed before scaling by 0.1.
        /// Example: bytes 96 FF give 0xFF96, which is -106 as a short, so the tilt is about -10.6
        /// degrees.
        /// </summary>
        private static double GetTilt(byte[] ba, int twoBytesIdx)
        {
            return (short)GetInt16(ba, twoBytesIdx) * 0.1;  // .1 comes from page 39 of 'm.1815-1 RET Interface Standard.pdf'
        }

        /// <summary>
        /// Despite the name, returns the two bytes as an unsigned value from 0 to 65535; callers
        /// cast to short when they need the signed meaning. Example: bytes 34 12 give 0x1234, which
        /// is 4660.
        /// </summary>
        private static int GetInt16(byte[] ba, int firstByteIndex)
        {
            int lowByte  = ba[firstByteIndex    ];
            int highByte = ba[firstByteIndex + 1];

            // Little-endian double-byte number
            int value = lowByte | (highByte << 8);

            return value;
        }

        /// <summary>
        /// Same byte order and result as GetInt16, returned as a uint. Both methods read
        /// firstByteIndex + 1, so the caller must make sure that byte exists.
        /// </summary>
        private static uint Get_uInt16(byte[] ba, int firstByteIndex)
        {
            int lowByte = ba[firstByteIndex];
            int highByte = ba[firstByteIndex + 1];

            uint value = (uint)(lowByte | (highByte << 8));

            return value;
        }

        /// <summary>
        /// Adds one line naming the procedure and direction, and reports whether the frame is a
        /// response. That is judged from the control byte at ba[2], not from the caller's
        /// Direction. For a response with a non-negative returnCodeOffset, the return code at byte
        /// 6 plus the offset is appended. Offset 0 means the value starts with the return code, 1
        /// means an antenna number at byte 6 comes first, and -1 skips it.
        /// </summary>
        private static bool ElementaryProcedureCommand(byte[] ba, List<string> strings, string elementaryProcedureName, string directionString, int returnCodeOffset)
        {
            byte pgi = ba[2];
            // Takes the high nibble minus the low nibble of the control byte: 0x52 gives 5 - 2 =
            // 3, and 0x25 gives 2 - 5 = -3. Utils.PositiveModuloDifference then takes this with
            // 16, and a result of 3 marks a response.
            int  req = ((pgi & 0xF0) >> 4) - (pgi & 0x0F);
            bool isResponse = Utils.PositiveModuloDifference(req, HEX_VIEW_WIDTH) == 3;
            string s = elementaryProcedureName + " " + directionString;
            if (isResponse && returnCodeOffset >= 0)
            {
                byte returnCode = ba[6 + returnCodeOffset];
                string text = InterpretReturnCodeForSecondaryDevices(returnCode);
                s += text;
            }
            strings.Add(s);
            return isResponse;
        }

        /// <summary>
        /// Returns '-' followed by the comma-joined text pieces, ending with 'time' and the
        /// timestamp, or null when IntpretLiveData is false. A structural error adds one error
        /// piece and stops decoding, but the line is still returned. An undefined Direction value
        /// throws ApplicationException before any decoding.
        /// </summary>
        public static string InterpretFrame(byte[] ba, Direction direction, string timestamp)
        {
            if (!IntpretLiveData)
                return null;
            List<string> strings = new List<string>();
            bool isResponse;
            string serout = null;

            string directionString;

            switch (direction)
            {
                case Direction.Command:
                    directionString = "cmd";
                    break;
                case Direction.Response:
                    directionString = "rsp";
                    break;
                case Direction.Unknown:
                    directionString = "msg";
                    break;
                default:
                    throw new ApplicationException("Unsupported Direction argument: " + direction.ToString());
            }

            // Runs before any local check. Its messageGarbled result decides whether the frame is
            // decoded here at all, and a garbled frame reports only the badChecksum state.
            AISGComm.decodeMsgWithRxBuff(ba);
            if (AISGComm.messageGarbled)
            {
                strings.Add("Error: Message garbled, checksum " + (AISGComm.badChecksum == true ? "bad." : "good."));
            }
            else if (ba.Length < HDLC_MINIMUM_FRAME_LENGTH)
            {
                strings.Add(string.Format("Error: Your frame is {0} bytes long, it must be at least {1}", ba.Length, HDLC_MINIMUM_FRAME_LENGTH));
            }
            else if (ba[0] != HDLC_OPENING_FLAG)
            {
                strings.Add(string.Format("Error: HDLC opening flag is {0}, not {1}.", ByteTo_0x_HexString(ba[0]), ByteTo_0x_HexString(HDLC_OPENING_FLAG)));
            }
            else if (ba[ba.Length - 1] != HDLC_CLOSING_FLAG)
            {
                // Closing flag is 1 byte
                strings.Add(string.Format("Error: HDLC closing flag is {0}, not {1}.", ByteTo_0x_HexString(ba[ba.Length - 1]), ByteTo_0x_HexString(HDLC_CLOSING_FLAG)));
            }
            else
            {
                // From here the layout is: byte 0 opening flag, byte 1 address, byte 2 control,
                // then frame-type-specific bytes, with the closing flag last.
                byte address = ba[1];
                strings.Add(string.Format("addr {0}", address.ToString()));

                byte control = ba[2];

                if ((control & 0x01) == 0 && ba.Length < 6)
                {
                    strings.Add(string.Format("Error: Your I frame is {0} bytes long, it must be at least {1}", ba.Length, 6));
                }
                else if ((control & 0x01) == 0) // I Frame        
                {
                    // I-frames (basic format):
                    byte pgl = ba[3];
                    // Bytes 4 and 5 are read little-endian as the value length, so 04 00 gives 4.
                    // Branches use it to bound loops and to size downloaded data.
                    int  pgv = GetInt16(ba, 4);

                    // The byte at index 3 selects the procedure. Branches then read fixed
                    // positions such as 6, 7 and 8, so each one needs the frame to be long enough
                    // for its own positions.
                    switch (pgl)
                    {
                        case 3:
                            // Only the procedure line is added here, plus the return code at byte
                            // 6 for responses.
                            isResponse = ElementaryProcedureCommand(ba, strings, "Reset Software", directionString, 0);
                            break;

                        case 5:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Get Information", directionString, 0);
                            if (isResponse)
                            {
                                string[] items = new[] { "Product number", "Serial number", "Hardware version", "Software version" };
                                // In the response, the return code is byte 6 and the
                                // length-prefixed strings start at byte 7. Example: 03 41 42 43 at
                                // byte 7 shows 'Product number: ABC', and the next length byte is
                                // then at 11.
                                int pgvIndex = 7;
                                // Stops after four strings, when the position passes 7 + pgv - 1,
                                // or at the end of the frame. A length byte that overshoots the
                                // frame gives an error line from DisplayHDLC_Bytes.
                                for (int j = 0, j_end = pgvIndex + pgv - 1; pgvIndex < j_end && j < items.Length && pgvIndex < ba.Length; j++)
                                {
                                    strings.Add(DisplayHDLC_Bytes(ba, pgvIndex, DisplayFormat.Text, items[j]));
                                    pgvIndex += ba[pgvIndex] + 1;
                                }
                            }
                            break;

                        case 15:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Get Device Data", directionString, 0);
                            // A response carries data from byte 7, after the return code at byte
                            // 6, but no field number, so it is decoded with the number kept from
                            // the request. A request stores its field number from byte 6 and shows
                            // that field's meaning.
                            if (isResponse)
                            {
                                //0x47 0x00 0x07 0x0F 0xE0 0xE0 
                                // 0x47 0x00 0x08 0x0F 0xE0 0xE0 0x0F 
                                strings.Add(DisplayAdditionalData(_lastAdditionalDataRequest, ba, 7));
                            }
                            else
                            {
                                // request
                                // 19 0f 80 01 02 bf 1f 31 3d |
                                // 0f is the PGL for $0d (with optional PGI) Reqest Additional Antenna Information or $4d (with optional PGI) Reqeust Additional Antenna Information

                                // Remember this, so that the next time we have that 3-character response
                                // we know what ALD it is.  (The response ought to be a 3-character $2d Broadcast Device Data 
                                // report interpreted above, not a 4-character reponse as an individual ALD response would have.)
                                _lastAdditionalDataRequest = ba[6];

                                // Since I have the ALD, directly interpret it
                                strings.Add(InterpretAdditionalData(_lastAdditionalDataRequest));
                            }
                            break;

                        case 18:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Alarm Subscribe", directionString, 0);
                            break;

                        case 51:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Set Tilt", directionString, 0);
                            // Only the command carries a tilt, at bytes 6 and 7. The response
                            // shows just the return code added by ElementaryProcedureCommand.
                            if (!isResponse)
                            {
                                strings.Add(string.Format("Set Tilt: {0:F3}", GetTilt(ba, 6)));
                            }
                            break;

                        case 52:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Get Tilt", directionString, 0);
                            // The response tilt follows the return code, so it is read from bytes
                            // 7 and 8.
                            if (isResponse)
                            {
                                strings.Add(string.Format("Get Tilt returned: {0:F3}", GetTilt(ba, 7)));
                            }
                            break;

                        case 64:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Download Start", directionString, 0);
                            break;

                        case 65:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Download Application", directionString, 0);
                            // The command's pgv bytes from byte 6 are dumped as hex. A pgv longer
                            // than the frame is cut at the frame's end by ByteArrayToString.
                            if (!isResponse)
                            {
                                strings.Add(string.Format("{0} bytes of application data:", pgv));
                                strings.Add(ByteArrayToString(ba, 6, pgv));
                            }
                            break;

                        case 66:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Download End", directionString, 0);
                            break;

                        case 128:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Calibrate", directionString, 1);
                            // The antenna number at byte 6 is shown for both commands and
                            // responses, which is why this group of procedures passes a return
                            // code offset of 1.
                            strings.Add("Antenna number " + ba[6].ToString());
                            break;

                        case 130:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Get Tilt", directionString, 1);
                            strings.Add("Antenna number " + ba[6].ToString());
                            // Here the tilt follows the antenna number and the return code, so it
                            // starts at byte 8.
                            if (isResponse)
                            {
                                strings.Add(string.Format("Antenna Get Tilt returned: {0:F3}", GetTilt(ba, 8)));
                            }
                            break;

                        case 131:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Set Device Data", directionString, 1);
                            strings.Add("Antenna number " + ba[6].ToString());

                            // A response only names the field remembered from the command. A
                            // command takes its field number from byte 7, after the antenna
                            // number, and its data from byte 8.
                            if (isResponse)
                            {
                                strings.Add(InterpretAdditionalData(_lastAdditionalDataRequest));
                            }
                            else
                            {
                                // SetDeviceData command to solely set the MechanicalTilt
                                //0x47, 0x00, 0x09, 0x33, 0x26, 0x01, 0x62, 0x26, 0x26
                                //0x21, 0x33, 0x01, 0x03, 0x26, 0x26, 0x00
                                // Remember this, so that the next time we have that 3-character response
                                // we know what ALD it is.  (The response ought to be a 3-character $2d Broadcast Device Data 
                                // report interpreted above, not a 4-character reponse as an individual ALD response would have.)
                                _lastAdditionalDataRequest = ba[7];

                                // Interpret the data field according to the ALD number (Name the SDD set by the request, combine with the response interpretation data_length)
                                strings.Add(DisplayAdditionalData(_lastAdditionalDataRequest, ba, 8));
                            }
                            break;

                        case 132:

                            isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Get Device Data", directionString, 1);
                            strings.Add("Antenna number " + ba[6].ToString());
                            // Same split as Get Device Data, shifted by one byte for the antenna
                            // number: the command's field number is at byte 7, and the response
                            // data starts at byte 8.
                            if (!isResponse)
                            {
                                // request
                                // 21 1F 80 01 02 BF 1F 1F

                                // Remember this, so that the next time we have that 3-character response
                                // we know what ALD it is.  (The response ought to be a 3-character $2d Broadcast Device Data 
                                // report interpreted above, not a 4-character reponse as an individual ALD response would have.)
                                _lastAdditionalDataRequest = ba[7];

                                // Since I have the ALD, directly interpret it
                                strings.Add(InterpretAdditionalData(_lastAdditionalDataRequest));
                            }
                            else
                            {
                                // Interpret the data field according to the ALD number (Name the SDD set by the request, combine with the response interpretation data_length)
                                // 0x50 0x01 0x04 0x3C 0xA0 0x04 0x62 0x04 0x00                           
                                strings.Add(DisplayAdditionalData(_lastAdditionalDataRequest, ba, 8));
                            }
                            break;

                        case 134:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Clear Active Alarms", directionString, 1);
                            strings.Add("Antenna number " + ba[6].ToString());
                            break;

                        case 135:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Get Alarm Status", directionString, 1);
                            strings.Add("Antenna number " + ba[6].ToString());
                            if (isResponse)
                            {
                                // The first value bytes are the antenna number and the return code, so
                                // pgv - 2 alarm codes follow from byte 8. Example: a pgv of 4 yields two
                                // alarms, at bytes 8 and 9.
                                for (int j = 0; j < pgv - 2 && 8 + j < ba.Length; j++)
                                {
                                    strings.Add(string.Format("Alarm number {0}{1}.", j + 1, InterpretReturnCodeForSecondaryDevices(ba[8 + j])));
                                }
                            }
                            break;

                        case 136:
                            isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Get Number Of Antennas", directionString, 0);
                            if (isResponse)
                            {
                                // The count sits at byte 7, right after the return code at byte 6.
                                strings.Add(string.Format("Antenna Get Number Of Antennas returned: {0}", ba[7]));
                            }
                            break;

                        case 144:
                            // An offset of -1 leaves the return code to
                            // HandleVendorSpecificProcedure, which reads the vendor ID at bytes 6
                            // and 7 and a procedure selector at byte 8.
                            isResponse = ElementaryProcedureCommand(ba, strings, "Vendor Specific Procedure", directionString, -1);
                            serout = HandleVendorSpecificProcedure(isResponse, ba, strings, pgv);
                            break;

                        default:
                            // Shows the unmatched procedure byte at index 3.
                            string unsupportedHex = ByteTo_0x_HexString(ba[3]);
                            strings.Add(string.Format("Error: Unsupported information transfer command/response: {0}", unsupportedHex));
                            break;

                    }
                }
                else if ((control & 0x02) == 0) // S Frame (little or no validation done on this frame)
                {
                    // Control bits 2 and 3 give the S frame type, bit 4 the poll/final bit, and
                    // bits 5 to 7 the sequence number. Example: 0x31 gives RR, pf 1, seq 1.
                    byte ControlByte2 = ba[2];
                    int sFrameType = ControlByte2 & 0x0C;
                    sFrameType >>= 2;

                    // The mask limits the index to 0 through 3, so it always falls inside this
                    // four-entry array.
                    string[] SFrameCommand = new[]{ "RR (Receive ready)", "RNR (Receive not ready)", "REJ (Reject)", "SREJ (Selective reject)" };
                    strings.Add(string.Format("S frame {0},pf {1},seq {2}", SFrameCommand[sFrameType], (ControlByte2 & 0x10) >> 4, (ControlByte2 & 0xE0) >> 5));
                }
                else switch (control)
                {

                    // U frames are matched on the full control byte, so a byte that differs in any
                    // bit, including bit 4, falls to the default error.
                    case UNC_XID_COMMAND: // XID Command (or response - looks similar) 
                        //              http://www.tcpipguide.com/free/t_HDLCFrameTypesU-FrameTypesand-Formats.htm
                        strings.Add(string.Format("XID {0} {1}", directionString, ByteTo_0x_HexString(control)));
                        // XID is the only U frame whose payload is decoded; it is handled by
                        // HandleXID_Data.
                        HandleXID_Data(ba, strings);
                        break;

                    case UNC_SNRM_COMMAND:
                        strings.Add(string.Format("SNRM {0} {1}", directionString, ByteTo_0x_HexString(control)));
                        break;

                    case UNC_DM_RESPONSE:
                        strings.Add(string.Format("DM {0} {1}", directionString, ByteTo_0x_HexString(control)));
                        break;

                    case UNC_UA_RESPONSE:
                        strings.Add(string.Format("UA {0} {1}", directionString, ByteTo_0x_HexString(control)));
                        break;

                    default:
                        strings.Add(string.Format("Error: Unsupported UNC Command {0}, see ISO 13239-2002.pdf Figures 15 and 17 to add it.", ByteTo_0x_HexString(control)));
                        break;
                }
            }

            // Moves the procedure line ahead of the address line. When the list holds only one
            // piece, as after a structural error, SwapListItems leaves it unchanged.
            SwapListItems(strings, 0, 1);
            strings.Add("time " + timestamp);

            // Pieces are joined with commas, and some pieces, such as table descriptions, contain
            // commas themselves.
            return "-" + string.Join(",", strings.ToArray());
        }

        /// <summary>
        /// Swaps two entries in place and does nothing if either index is past the end. Indices are
        /// assumed to be non-negative.
        /// </summary>
        private static void SwapListItems(List<string> strings, int index0, int index1)
        {
            if (index0 >= strings.Count || index1 >= strings.Count)
            {
                return;
            }

            string temp    = strings[index0];
            strings[index0] = strings[index1];
            strings[index1] = temp;
        }

        /// <summary>
        /// Decodes the XID information field: byte 3 is the format identifier, byte 4 the group
        /// identifier and byte 5 the group length. Parameters follow, each made of an id byte, a
        /// length byte and the value. A mismatched identifier or total length adds a note, but
        /// decoding continues. Each parameter becomes one line, chosen by the group identifier and
        /// the id.
        /// </summary>
        private static void HandleXID_Data(byte[] ba, List<string> strings)
        {
            if (ba.Length < 6)
            {
                strings.Add(string.Format("Error: Your XID frame is {0} bytes long, it must be at least {1}", ba.Length, 6));
                return;
            }

            byte FID = ba[3];
            if (FID != HDLC_FORMAT_IDENTIFIER)
            {
                strings.Add(string.Format("Error: HDLC Format Identifier is {0}; it should be {1}", ByteTo_0x_HexString(FID), ByteTo_0x_HexString(HDLC_FORMAT_IDENTIFIER)));
            }

            byte GI = ba[4];
            byte GL = ba[5];
            // The frame is expected to be exactly 9 bytes longer than the group length, so a group
            // length of 20 expects a 29-byte frame.
            if (GL + EXTRA_ADDRESS_FRAME_CHARACTERS != ba.Length)
            {
                strings.Add(string.Format("The frame's info field length is inconsistent with the frame length; {0} + {1} != {2}", GL, EXTRA_ADDRESS_FRAME_CHARACTERS, ba.Length));
            }

            int px1 = 6;
            int endIndex = px1 + GL;
            // Stops at the end of the group or when no length byte remains. A parameter whose
            // value overshoots the frame still gets an error line from DisplayHDLC_Bytes.
            for (int paramCounter = 1; px1 < endIndex && px1 + 1 < ba.Length; paramCounter++)
            {
                int px2 = px1 + 1;
                int PL = ba[px2];

                // The group identifier is the same for every parameter, so an unknown one adds the
                // same error once per parameter.
                switch (GI)
                {
                    case PRIMARY_GROUP_IDENTIFIER:     // Primary device (parent)
                        switch (ba[px1])
                        {
                            case 1: 
                                strings.Add(DisplayHDLC_Bytes(ba, px2, DisplayFormat.Text   , "Unique ID"));
                                break;

                            case 2: 
                                strings.Add(DisplayHDLC_Bytes(ba, px2, DisplayFormat.Decimal, "HDLC Address"));
                                break;

                            case 3:
                                strings.Add(DisplayHDLC_Bytes(ba, px2, DisplayFormat.Hex    , "Bit Mask"));
                                break;

                            case 4:
                                strings.Add(DisplayHDLC_Bytes(ba, px2, DisplayFormat.Hex    , "Device Type"));
                                break;

                            case 5:
                                strings.Add(DisplayHDLC_Bytes(ba, px2, DisplayFormat.Hex    , "3GPP Release ID"));
                                break;

                            case 6:
                                strings.Add(DisplayHDLC_Bytes(ba, px2, DisplayFormat.Text   , "Vendor Code"));
                                break;

                            case 7:
                                strings.Add(DisplayHDLC_Bytes(ba, px2, DisplayFormat.Hex    , "Reset Device"));
                                break;

                            default:
                                strings.Add($"Error: Unsupported PI byte {ByteTo_0x_HexString(ba[px1])} for GI byte {ByteTo_0x_HexString(GI)}.");
                                break;
                        }
                        break;

                    case SECONDARY_GROUP_IDENTIFIER:   // Secondary device (child)
                        switch (ba[px1])
                        {
                            case 5: 
                                strings.Add(DisplayHDLC_Bytes(ba, px2, DisplayFormat.Hex, "Maximum information field length – transmit (bits)"));
                                break;

                            case 6: 
                                strings.Add(DisplayHDLC_Bytes(ba, px2, DisplayFormat.Hex, "Maximum information field length – receive (bits)"));
                                break;

                            case 7: 
                                strings.Add(DisplayHDLC_Bytes(ba, px2, DisplayFormat.Hex, "Window size – transmit (frames)"));
                                break;

                            case 8: 
                                strings.Add(DisplayHDLC_Bytes(ba, px2, DisplayFormat.Hex, "Window size – receive (frames)"));
                                break;

                            default:
                                strings.Add($"Error: Unsupported PI byte {ByteTo_0x_HexString(ba[px1])} for GI byte {ByteTo_0x_HexString(GI)}.");
                                break;
                        }
                        break;

                    default:
                        strings.Add($"Error: Unsupported GI byte {ByteTo_0x_HexString(GI)}.");
                        break;
                }

                // Skips the id byte, the length byte and PL value bytes. Example: an id at 6 with
                // length 3 puts the next id at 11.
                px1 += PL + 2;
            }
        }

        /// <summary>
        /// Adds the vendor ID from bytes 6 and 7, then decodes the procedure selected by byte 8.
        /// Only 0x40 and 0x90 are decoded; any other selector adds just the vendor ID. Returns the
        /// baud rate as text for a valid Set Baud Rate command, and null in every other case.
        /// </summary>
        private static string HandleVendorSpecificProcedure(bool isResponse, byte[] ba, List<string> strings, int numOctets)
        {
            string serout = null;
            strings.Add("Vendor ID: " + ByteArrayToAsciiString(ba, 6, 2, DisplayFormat.Text));
            byte pl = ba[8];
            switch (pl)
            {
                case 0x40:
                    strings.Add("Unlock Manufacturing Mode");
                    if (isResponse)
                    {
                        // The unlock response is accepted only with return code 0 at byte 9.
                        VendorReturnCode returnCode = (VendorReturnCode)ba[9];
                        if (returnCode != VendorReturnCode.VENDOR_OK)
                        {
                            strings.Add(string.Format("Error: The only allowed return code is {0}", VendorReturnCode.VENDOR_OK));
                        }
                        else
                        {
                            strings.Add("Return code: VENDOR_OK");
                        }
                    }
                    break;

                case 0x90:
                    strings.Add("Set Baud Rate");
                    if (isResponse)
                    {
                        // The return code is at byte 9, the byte after the selector.
                        int offset = 1;
                        offset += 8;
                        VendorReturnCode returnCode =  (VendorReturnCode)ba[offset];
                        strings.Add(string.Format("Return code: {0}", returnCode));
                        // An undefined code is reported and not checked further.
                        if (!Enum.IsDefined(typeof(VendorReturnCode), returnCode))
                        {
                            strings.Add("Error: That vendor specific procedure return code is not defined.");
                        }
                        else
                        if (returnCode != VendorReturnCode.VENDOR_OK && returnCode != VendorReturnCode.VENDOR_FAIL)
                        {
                            strings.Add(string.Format("Error: The only allowed return codes are {0} and {1}", VendorReturnCode.VENDOR_OK, VendorReturnCode.VENDOR_FAIL));
                        }
                        else if (returnCode == VendorReturnCode.VENDOR_FAIL)
                        {
                            string part1 = string.Format("{0} return code", VendorReturnCode.VENDOR_FAIL);
                            // On VENDOR_FAIL, the secondary code follows at byte 10 and is printed
                            // by name or number.
                            VendorReturnCode subReturnCode =  (VendorReturnCode)ba[offset + 1];
                            strings.Add(string.Format("{0}: {1}", part1, subReturnCode));

                            VendorReturnCode[] subReturnCodes = new VendorReturnCode[]{VendorReturnCode.VENDOR_UNKNOWN_PROCEDURE ,  VendorReturnCode.VENDOR_OUT_OF_RANGE };
                            strings.Add(string.Format("Error: This is not one of the {0} secondary error codes for {1}", subReturnCodes.Length, VendorReturnCode.VENDOR_FAIL));
                        }

                    }
                    else
                    {
                        // Byte 9 of the command indexes this table: 0 is 9600, 1 is 38400 and 2 is
                        // 115200 baud. A code of 3 or more is reported as out of range.
                        int[] baudRates = { 9600, 38400, 115200 };
                        byte baudRateCode = ba[9];
                        if (baudRateCode >= baudRates.Length)
                        {
                            strings.Add(string.Format("Baud rate code {0} must be less than {1}", baudRateCode, baudRates.Length));
                        }
                        else
                        {
                            // The chosen rate becomes the return value, which InterpretFrame
                            // stores in serout.
                            serout = baudRates[baudRateCode].ToString ();
                            strings.Add(string.Format("Baud rate code {0} means {1} baud", baudRateCode, baudRates[baudRateCode]));
                        }
                    }
                    break;
            }
            return serout;
        }

        private static AdditionalDataField FindAdditionalDataField(byte fieldNumber)
        {
            // ToList copies the table on each call, and Find returns the first row with that field
            // number, or null when none matches.
            AdditionalDataField match = additionalDataFields.ToList().Find(a => a._fieldNumber == fieldNumber);

            return match;
        }

        /// <summary>
        /// Names a field without reading any data; for example, 0x05 gives the gain description. An
        /// unknown number gives an error text.
        /// </summary>
        private static string InterpretAdditionalData(byte fieldNumber)
        {
            AdditionalDataField field = FindAdditionalDataField(fieldNumber);
            string fieldNumberHex = string.Format("Field number {0}", ByteTo_0x_HexString(fieldNumber));
            if (field == null)
            {
                return string.Format("Error: {0} not supported", fieldNumberHex);
            }

            return string.Format("{0} means \"{1}\".", fieldNumberHex, field._description);
        }

        /// <summary>
        /// Renders field data starting at offset according to the row's format. Text length comes
        /// from the frame, numeric counts come from the table, and both stop at the end of the
        /// buffer. An unknown field number gives an error text.
        /// </summary>
        private static string DisplayAdditionalData(byte fieldNumber, byte[] buffer, int offset)
        {
            AdditionalDataField field = FindAdditionalDataField(fieldNumber);
            StringBuilder sb = new StringBuilder();
            if (field == null)
            {
                return string.Format("Error: Field number {0} not supported", ByteTo_0x_HexString(fieldNumber));
            }

            string input = string.Format("Field number {0} has data ", ByteTo_0x_HexString(fieldNumber));
            switch (field._format)
            {
                case DisplayFormat.Text:
                    // For text fields, the length is taken from frame bytes 4-5, less the value
                    // bytes before offset, and capped at the field's table length.
                    int length = GetInt16(buffer, 4) - (offset - 6);
                    // Example: if bytes 4 and 5 hold 18 and offset is 8, the length is 18 - 2 =
                    // 16, which stays 16 for field 35 because its table length is 32. A negative
                    // result is clamped to zero by ByteArrayToAsciiString.
                    length = Math.Min(length, field._length);
                    return input + ByteArrayToAsciiString(buffer, offset, length, DisplayFormat.Text);

                case DisplayFormat.uInt16:
                case DisplayFormat.int16:
                    // Values are little-endian pairs, and int16 rows are cast to short so negative
                    // tilts print with a sign. Example: field 4 with length 8 prints up to four
                    // numbers, stopping early if the next pair would pass the buffer end.
                    for (int i = 0; i < field._length / 2 && offset + i * 2 + 1 < buffer.Length; i++)
                    {
                        int index = offset + i * 2;
                        if (field._format == DisplayFormat.int16)
                        {
                            sb.Append(((short)GetInt16(buffer, index)).ToString());
                        }
                        else
                        {
                            sb.Append(Get_uInt16(buffer, index).ToString());
                        }
                        sb.Append(" ");
                    }
                    return input + sb.ToString().TrimEnd();

                case DisplayFormat.u8:
                    // One unsigned byte per value, so the four gain bytes of field 5 print as four
                    // numbers separated by spaces.
                    for (int j = 0; j < field._length && offset + j < buffer.Length; j++)
                    {
                        sb.Append(buffer[offset + j].ToString() + " ");
                    }
                    return input + sb.ToString().TrimEnd();
            }

            // Reached only for a row whose format is not handled above.
            return string.Format("Error: Format {0} not supported", field._format);
        }

        private static ReturnCodeForSecondaryDevices FindReturnCodeForSecondaryDevices(byte returnCode)
        {
            // Returns the first row with that code, or null when none matches.
            ReturnCodeForSecondaryDevices match = returnCodesForSecondaryDevices.ToList().Find(a => a._code == returnCode);

            return match;
        }

        /// <summary>
        /// Builds text that starts with a space, so it can be appended directly to the procedure
        /// line. Example: code 0 gives ' return code 0x00 for secondary device; this code is named
        /// "OK", or "Normal response".'
        /// </summary>
        private static string InterpretReturnCodeForSecondaryDevices(byte returnCode)
        {
            ReturnCodeForSecondaryDevices field = FindReturnCodeForSecondaryDevices (returnCode);
            string fieldNumberHex = string.Format(" return code {0} for secondary device", ByteTo_0x_HexString(returnCode));
            if (field == null)
            {
                return string.Format("{0}; Error: not supported", fieldNumberHex);
            }

            return string.Format("{0}; this code is named \"{1}\", or \"{2}\".", fieldNumberHex, field._name, field._comment);
        }
	}
}
