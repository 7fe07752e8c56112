/*
 * Decodes one captured HDLC frame into a single comma-joined line of readable text. InterpretFrame
 * first calls AISGComm.decodeMsgWithRxBuff and reads its garble flags, then checks length and
 * flags, then branches on the control byte at index 2 into information, supervisory or unnumbered
 * handling. Information frames are dispatched on the procedure code at index 3 to code that reads
 * fixed offsets, looks up return codes and additional-data fields in static tables, and formats
 * bytes as text, hex or integers. The static _lastAdditionalDataRequest carries a field number
 * from a request frame to the decoding of its response, so frames have to be interpreted in the
 * order they were exchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace Swap_Configuration.AISG
{
	internal class AISGParse
	{
		/// <summary>
		/// When false, InterpretFrame returns null at once and decodes nothing; it is public and
		/// static, so the switch applies to every caller.
		/// </summary>
		public static bool IntpretLiveData = true;
		/// <summary>
		/// Bytes per line in the multi-line hex dump built by ByteArrayToStrings.
		/// </summary>
		private const int HEX_VIEW_WIDTH = 16;
		private const int HEX_VIEW_WIDTH_ASCII = 52;
		private const byte HDLC_OPENING_FLAG = 0x7e;
		/// <summary>
		/// Both ends of a frame use the same flag byte, so the closing check compares against 0x7e
		/// as well.
		/// </summary>
		private const byte HDLC_CLOSING_FLAG = HDLC_OPENING_FLAG;
		private const byte HDLC_BROADCAST_ADDRESS = 0xff;
		/// <summary>
		/// Frames shorter than this get an error line from InterpretFrame instead of being decoded.
		/// </summary>
		private const int HDLC_MINIMUM_FRAME_LENGTH = 4;
		private const int HDLC_FORMAT_IDENTIFIER = 0x81;
		private const int PRIMARY_GROUP_IDENTIFIER = 0xf0;
		private const int SECONDARY_GROUP_IDENTIFIER = 0x80;
		/// <summary>
		/// HandleXID_Data expects the frame length to equal the group length byte plus this,
		/// covering the six bytes before the parameters (indexes 0 to 5) and three bytes after
		/// them.
		/// </summary>
		private const int EXTRA_ADDRESS_FRAME_CHARACTERS = 9;
		/// <summary>
		/// These unnumbered values are compared against the whole control byte, and each has the
		/// 0x10 poll/final bit set, so the same frame type with that bit clear falls to the default
		/// error.
		/// </summary>
		private const int UNC_DM_RESPONSE = 0x1f;
		private const int UNC_SNRM_COMMAND = 0x93;
		private const int UNC_XID_COMMAND = 0xbf;
		private const int UNC_UA_RESPONSE = 0x73;
		/// <summary>
		/// Written when a request frame (0x0f, 0x83 or 0x84 command) names a field number, and read
		/// when the following response is decoded, because response decoding takes the field number
		/// from here instead of from the frame.
		/// </summary>
		private static byte _lastAdditionalDataRequest;

		/// <summary>
		/// One row of additionalDataFields: the field number matched by FindAdditionalDataField,
		/// the byte length, how DisplayAdditionalData renders it, and the text shown by
		/// InterpretAdditionalData.
		/// </summary>
		private class AdditionalDataField
		{
			public byte _fieldNumber;
			/// <summary>
			/// For Text this caps how many bytes are shown, for uInt16 and int16 half of it is the
			/// number of values, and for u8 it is the byte count.
			/// </summary>
			public int _length;
			public DisplayFormat _format;
			public string _description;
			public AdditionalDataField(byte fieldNumber, int length, DisplayFormat format, string description)
			{
				_fieldNumber = fieldNumber;
				_length = length;
				_format = format;
				_description = description;
			}
		}

		/// <summary>
		/// One row of returnCodesForSecondaryDevices; InterpretReturnCodeForSecondaryDevices shows
		/// its name and comment next to the hex code.
		/// </summary>
		private class ReturnCodeForSecondaryDevices
		{
			public byte _code;
			public string _name;
			public string _comment;
			public bool _alarm;
			public bool _downloadModeState;
			public ReturnCodeForSecondaryDevices(byte code, string name, string comment, bool alarm, bool downloadModeState)
			{
				_code = code;
				_name = name;
				_comment = comment;
				_alarm = alarm;
				_downloadModeState = downloadModeState;
			}
		}

		/// <summary>
		/// Only chooses the "cmd", "rsp" or "msg" label; whether a frame is treated as a response
		/// is decided separately from its control byte in ElementaryProcedureCommand.
		/// </summary>
		public enum Direction
		{
			Command,
			Response,
			Unknown
		}

		/// <summary>
		/// ByteArrayToAsciiString renders Text, Hex and Decimal, while DisplayAdditionalData
		/// renders Text, uInt16, int16 and u8; any other pairing falls through to a default string.
		/// </summary>
		private enum DisplayFormat
		{
			Text,
			Hex,
			Decimal,
			uInt16,
			int16,
			u8
		}

		/// <summary>
		/// Values are cast straight from single frame bytes in HandleVendorSpecificProcedure, so an
		/// unlisted byte still converts and prints as a bare number, which is why the baud-rate
		/// response path checks Enum.IsDefined.
		/// </summary>
		private enum VendorReturnCode
		{
			VENDOR_OK = 0,
			VENDOR_BUSY = 5,
			VENDOR_CHECKSUM_ERROR = 6,
			VENDOR_FAIL = 11,
			VENDOR_NOT_CONFIGURED = 15,
			VENDOR_HARDWARE_ERROR = 17,
			VENDOR_OUT_OF_RANGE = 19,
			VENDOR_UNKNOWN_PROCEDURE = 25,
			VENDOR_INVALID_FILE_CONTENT = 34,
			VENDOR_FORMAT_ERROR = 36,
			VENDOR_UNSUPPORTED_PROCEDURE = 37,
			VENDOR_UNSUPPORTED_VALUE = 28
		}

		/// <summary>
		/// Searched with Array.Find by field number, so order does not matter and the first entry
		/// wins if a number were repeated.
		/// </summary>
		private static AdditionalDataField[] additionalDataFields = new AdditionalDataField[] {
			new AdditionalDataField( 1, 15, DisplayFormat.Text, "Antenna model number" ),
			new AdditionalDataField( 2, 17, DisplayFormat.Text, "Antenna serial number" ),
			new AdditionalDataField( 3, 2, DisplayFormat.uInt16, "Antenna operating band(s)" ),
			new AdditionalDataField( 4, 8, DisplayFormat.uInt16, "Beamwidth for each operating band in band order (deg), beginning with lowest band. The lowest band is transmitted within the first 16-bit value." ),
			new AdditionalDataField( 5, 4, DisplayFormat.u8, "Gain [dBi] for each operating band in band order, expressed in gain value times 10, beginning with the lowest band. The lowest band is transmitted within the first 8-bit value." ),
			new AdditionalDataField( 6, 2, DisplayFormat.int16, "Maximum supported electrical tilt [degree], expressed in tilt value times 10 , format as in subclause 3.1" ),
			new AdditionalDataField( 7, 2, DisplayFormat.int16, "Minimum supported electrical tilt [degree], expressed in tilt value times 10 , format as in subclause 3.1" ),
			new AdditionalDataField( 8, 2, DisplayFormat.uInt16, "Antenna operating band(s): see Table B.2-1 in 3GPP TS 25.466 version 10.3.0 Release 10" ),
			new AdditionalDataField( 9, 2, DisplayFormat.uInt16, "Antenna operating band(s): see Table B.2-2 in 3GPP TS 25.466 version 10.3.0 Release 10" ),
			new AdditionalDataField( 33, 6, DisplayFormat.Text, "Installation date" ),
			new AdditionalDataField( 34, 5, DisplayFormat.Text, "Installer's ID" ),
			new AdditionalDataField( 35, 32, DisplayFormat.Text, "Base station ID" ),
			new AdditionalDataField( 36, 32, DisplayFormat.Text, "Sector ID" ),
			new AdditionalDataField( 37, 2, DisplayFormat.uInt16, "Antenna bearing [degree], in the range of 0 – 359,9 degree, expressed as bearing value times 10" ),
			new AdditionalDataField( 38, 2, DisplayFormat.int16, "Installed mechanical tilt [degree], expressed in tilt value times 10 , format as in subclause 3.1" ),
		};

		/// <summary>
		/// Searched linearly by code, which is why entries 26 to 28 and 31 can sit after 39 without
		/// breaking lookups.
		/// </summary>
		private static ReturnCodeForSecondaryDevices[] returnCodesForSecondaryDevices = new ReturnCodeForSecondaryDevices[] {
			new ReturnCodeForSecondaryDevices( 0, "OK", "Normal response", false, true ),
			new ReturnCodeForSecondaryDevices( 2, "MotorJam", "Motor cannot move", true, false ),
			new ReturnCodeForSecondaryDevices( 3, "ActuatorJam", "Actuator jam has been detected. No movement of the actuator, but movement of the motor was detected", true, false ),
			new ReturnCodeForSecondaryDevices( 5, "Busy", "The device is busy and cannot execute the procedure until an ongoing activity is completed", false, false ),
			new ReturnCodeForSecondaryDevices( 6, "ChecksumError", "Checksum incorrect for otherwise valid data", false, false ),
			new ReturnCodeForSecondaryDevices( 11, "FAIL", "Abnormal response. Indicates that a procedure has not been executed successfully", false, true ),
			new ReturnCodeForSecondaryDevices( 14, "NotCalibrated", "The device has not completed a calibration operation, or calibration has been lost", true, false ),
			new ReturnCodeForSecondaryDevices( 15, "NotConfigured", "Actuator configuration data is missing", true, false ),
			new ReturnCodeForSecondaryDevices( 17, "HardwareError", "Any hardware error which cannot be classified. May not be reported as an alarm until the fault is likely to be persistent", true, true ),
			new ReturnCodeForSecondaryDevices( 19, "OutOfRange", "A parameter given by an operator (e.g. tilt value or memory offset) is out of range", false, false ),
			new ReturnCodeForSecondaryDevices( 25, "UnknownProcedure", "Received procedure code is not defined", false, true ),
			new ReturnCodeForSecondaryDevices( 29, "ReadOnly", "Invalid device data parameter usage", false, true ),
			new ReturnCodeForSecondaryDevices( 30, "UnknownParameter", "Specified parameter is not supported for the used procedure", false, true ),
			new ReturnCodeForSecondaryDevices( 33, "WorkingSoftwareMissing", "The unit is in DownloadMode state. Returned upon unsupported procedure when in DownloadMode state", false, true ),
			new ReturnCodeForSecondaryDevices( 34, "InvalidFileContent", "The data being downloaded is detected to be of wrong format or size", false, true ),
			new ReturnCodeForSecondaryDevices( 36, "FormatError", "Procedure message is inconsistent or if an addressed field or antenna is invalid or the data parameter field length is inconsistent with the corresponding field length parameter", false, true ),
			new ReturnCodeForSecondaryDevices( 37, "UnsupportedProcedure", "The procedure is optional and not  supported or the procedure does not apply to this device type", false, false ),
			new ReturnCodeForSecondaryDevices( 38, "InvalidProcedureSequence", "Procedure sequence as described in annex C is expected but not experienced by the secondary device", false, false ),
			new ReturnCodeForSecondaryDevices( 39, "ActuatorInterference", "An actuator movement outside the control of the RET unit has been detected. Probable cause is manual interference", true, false ),
			new ReturnCodeForSecondaryDevices( 26, "MinorTMAFault", "A fault in the TMA subunit is detected which reduces the gain performance but maintains its function.", true, false ),
			new ReturnCodeForSecondaryDevices( 27, "MajorTMAFault", "A fault in the TMA subunit is detected. The fault prevents the function of the TMA subunit.", true, false ),
			new ReturnCodeForSecondaryDevices( 28, "UnsupportedValue", "The requested value is not supported.", false, false ),
			new ReturnCodeForSecondaryDevices( 31, "BypassMode", "The TMA subunit is in bypass mode and cannot report a correct gain value.", true, false ),
		};
		/// <summary>
		/// Reads a length byte at lengthByteIndex and formats that many following bytes, so a Text
		/// field with bytes 3, 'A', 'B', 'C' yields "description: ABC"; a zero length returns the
		/// description alone.
		/// </summary>
		private static string DisplayHDLC_Bytes(byte[] byteArray, int lengthByteIndex, DisplayFormat displayFormat, string description)
		{
			string result;

			int length = byteArray[lengthByteIndex];
			if (length == 0)
			{
				return description;
			}
			string payload = ByteArrayToAsciiString(byteArray, lengthByteIndex + 1, length, displayFormat);
			result = description + ": " + payload;
			return result;
		}

		/// <summary>
		/// Text decodes the bytes as UTF-8 and appends a note counting bytes outside 0x20 to 0x7e
		/// with the first such byte in hex; Hex and Decimal give space-separated values; any other
		/// format returns "zero bytes".
		/// </summary>
		private static string ByteArrayToAsciiString(byte[] ba, int offset, int count, DisplayFormat displayFormat)
		{
			string result = "zero bytes";
			int index;
			switch (displayFormat)
			{
				case DisplayFormat.Text:
					int nonPrintableCount = 0;
					// The placeholder is only printed when at least one non-printable byte was
					// found, and in that case the first such byte has overwritten it.
					byte firstNonPrintableByte = 0x88;
					// Count the non-printable bytes.
					for (int i = 0; i < count; i++)
					{
						index = i + offset;
						{
							if (ba[index] < 0x20 || ba[index] > 0x7e)
							{
								if (nonPrintableCount == 0)
								{
									firstNonPrintableByte = ba[index];
								}
								nonPrintableCount++;
							}
						}
					}
					// The note counts raw bytes, so it still reports bytes above 0x7e even when
					// UTF-8 decoding turns them into replacement characters or multi-byte
					// characters.
					result = Encoding.UTF8.GetString(ba, offset, count);
					if (nonPrintableCount > 0)
					{
						result += string.Format(" (There were {0} non-printable bytes starting with {1}.)", nonPrintableCount, ByteTo_0x_HexString(firstNonPrintableByte));
					}
					break;
				case DisplayFormat.Hex:
				case DisplayFormat.Decimal:
					{
						// "d" gives unpadded decimal and "x2" two-digit lowercase hex, so the byte
						// 0x0a prints as "10" or "0a".
						string format = (displayFormat == DisplayFormat.Decimal) ? "d" : "x2";
						StringBuilder res = new StringBuilder();
						for (int i = 0; i < count; i++)
						{
							// result is used as scratch here and is replaced by the joined text
							// after the loop; a zero count gives an empty string.
							result = ba[i + offset].ToString(format) + " ";
							res.Append(result);
						}
						result = res.ToString().TrimEnd();
						break;
					}
			}

			return result;
		}

		/// <summary>
		/// Builds a hex dump of 16 bytes per line with an extra space after each group of four; 20
		/// bytes give Ceiling(20/16) = 2 lines, the second holding bytes 16 to 19, and an empty
		/// array gives no lines.
		/// </summary>
		private static string[] ByteArrayToStrings(byte[] ba)
		{
			int lineCount = (int)(Math.Ceiling(ba.Length / (double)HEX_VIEW_WIDTH));
			string[] lines = new string[lineCount];
			StringBuilder res = new StringBuilder();
			for (int i = 0; i < ba.Length; i++)
			{
				string hexText = ba[i].ToString("x2") + " ";
				res.Append(hexText);
				if ((i + 1) % 4 == 0)
				{
					res.Append(" ");
				}
				if ((i + 1) % HEX_VIEW_WIDTH == 0 || i == ba.Length - 1)
				{
					string asciiText = res.ToString();
					int index = (int)(Math.Floor(i / (double)HEX_VIEW_WIDTH));
					lines[index] = asciiText;
					res.Clear();
				}
			}
			if (lines.Length > 0)
			{
				// Pauses an attached debugger when the dump exceeds 32 lines (more than 512 bytes)
				// or the first line exceeds 100 characters; without a debugger nothing happens.
				if (lines[0].Length > 100 || lines.Length > 32)
				{
					if( Debugger.IsAttached ) Debugger.Break();
				}
			}
			return lines;
		}

		/// <summary>
		/// Single-line mode writes every byte as hex followed by a space, trailing space included;
		/// otherwise the 16-byte dump from ByteArrayToStrings is used with a newline after each
		/// line.
		/// </summary>
		private static string ByteArrayToString(byte[] ba, bool singleLine)
		{
			StringBuilder displayBuffer = new StringBuilder();
			if (singleLine)
			{
				for (int i = 0; i < ba.Length; i++)
				{
					string hexText = ba[i].ToString("x2") + " ";
					displayBuffer.Append(hexText);
				}
			}
			else
			{
				string[] strings = ByteArrayToStrings(ba);
				foreach (string s in strings)
				{
					displayBuffer.AppendLine(s);
				}
			}
			return displayBuffer.ToString();
		}

		/// <summary>
		/// Dumps count bytes starting at offset on one line, with an extra space after each group
		/// of four; offset is a local copy, so advancing it does not affect the caller.
		/// </summary>
		private static string ByteArrayToString(byte[] ba, int offset, int count)
		{
			StringBuilder displayBuffer = new StringBuilder();
			for (int i = 0; i < count; i++)
			{
				string hexText = ba[offset++].ToString("x2") + " ";
				displayBuffer.Append(hexText);
				if ((i + 1) % 4 == 0)
				{
					displayBuffer.Append(" ");
				}
			}
			return displayBuffer.ToString();
		}

		private static string ByteTo_0x_HexString(byte byteValue)
		{
			return "0x" + byteValue.ToString("x2");
		}

		/// <summary>
		/// Reads a little-endian signed value in tenths: bytes 0x9c 0xff give 65436, which casts to
		/// short -100 and returns -10.0.
		/// </summary>
		private static double GetTilt(byte[] ba, int twoBytesIdx)
		{
			return unchecked((short)GetInt16(ba, twoBytesIdx)) * 0.1;
		}

		/// <summary>
		/// Combines two bytes little-endian into 0 to 65535 despite the name; callers cast to short
		/// when a signed value is wanted, e.g. 0x34 0x12 gives 0x1234 = 4660.
		/// </summary>
		private static int GetInt16(byte[] ba, int firstByteIndex)
		{
			return ba[firstByteIndex] + (ba[firstByteIndex + 1] << 8);
		}

		private static uint Get_uInt16(byte[] ba, int firstByteIndex)
		{
			return (uint)ba[firstByteIndex] + (uint)(ba[firstByteIndex + 1] << 8);
		}

		/// <summary>
		/// Appends one line with the procedure name and direction label, adds the return code when
		/// the frame counts as a response and returnCodeOffset is not negative, and returns the
		/// response flag that callers branch on. Offset 0 is used where byte 6 holds the return
		/// code, 1 for antenna procedures where byte 6 is the antenna number, and -1 to skip the
		/// lookup.
		/// </summary>
		private static bool ElementaryProcedureCommand(byte[] ba, List<string> strings, string elementaryProcedureName, string directionString, int returnCodeOffset)
		{
			byte c = ba[2];// should be zero for commands
			// High nibble minus low nibble of the control byte, so 0x30 gives 3 and 0x13 gives -2;
			// the frame counts as a response only when Utils.PositiveModuloDifference of this with
			// 16 returns 3.
			int seq = ((c & 0xf0) >> 4) - (c & 0xf); // SN NR
			bool isResponse = (Utils.PositiveModuloDifference(seq, 16) == 3);
			string s = elementaryProcedureName + " " + directionString;
			if (isResponse && returnCodeOffset >= 0)
			{
				// should be secondary Return Codes table S-5
				byte returnCode = ba[6 + returnCodeOffset];
				string returnValue = InterpretReturnCodeForSecondaryDevices(returnCode);
				s += returnValue;
			}
			strings.Add(s);
			return isResponse;
		}

		/// <summary>
		/// Returns null when IntpretLiveData is off, otherwise "-" followed by the decoded items
		/// joined with commas and ending with "time " plus the timestamp. Only the first failing
		/// frame check is reported, and the frame is decoded only when all checks pass.
		/// </summary>
		public static string InterpretFrame(byte[] ba, Direction direction, string timestamp)
		{
			if (!IntpretLiveData) { return null; }
			List<string> strings = new List<string>();
			bool isResponse;
			string response = null;
			string dirString;
			switch (direction)
			{
				case Direction.Command:
					dirString = "cmd";
					break;
				case Direction.Response:
					dirString = "rsp";
					break;
				case Direction.Unknown:
					dirString = "msg";
					break;
				default:
					// Reached only for values cast into Direction outside its three named members.
					throw new ApplicationException("Unsupported Direction argument: " + direction.ToString());
			}

			// Must run before the checks below, which read AISGComm.messageGarbled and badChecksum
			// as the verdict on this frame.
			AISGComm.decodeMsgWithRxBuff(ba);
			if (AISGComm.messageGarbled)
			{
				strings.Add("Error: Message garbled, checksum " + ((AISGComm.badChecksum) ? "bad." : "good."));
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
				strings.Add(string.Format("Error: HDLC closing flag is {0}, not {1}.", ByteTo_0x_HexString(ba[ba.Length - 1]), ByteTo_0x_HexString(HDLC_OPENING_FLAG)));
			}
			else
			{
				// The address byte is shown in decimal, e.g. 0x01 gives "addr 1".
				byte address = ba[1];

				strings.Add(string.Format("addr {0}", address.ToString()));
				byte control = ba[2];// should be zero for commands
				// Bit 0 clear marks an information frame, bits 0 set and 1 clear a supervisory
				// frame, and both set an unnumbered frame; 0x10, 0x11 and 0x93 fall into the three
				// branches in that order.
				if ((control & 1) == 0)
				{
					// Information transfer command/response
					byte command = ba[3];
					// Bytes 4 and 5 hold the little-endian length of the data that starts at byte
					// 6, so 0x05 0x00 gives 5.
					int payloadLength = GetInt16(ba, 4);
					switch (command)
					{
						case 0x03: // Reset Software
							isResponse = ElementaryProcedureCommand(ba, strings, "Reset Software", dirString, 0);
							break;
						case 0x05: // Get Information
							{
								isResponse = ElementaryProcedureCommand(ba, strings, "Get Information", dirString, 0);
								if (isResponse)
								{
									string[] descriptions = { "Product number", "Serial number", "Hardware version", "Software version" };
									// Byte 6 is the return code and each string after it is
									// prefixed by its length byte; totalLength is the first index
									// past the data (6 + payloadLength). With payloadLength 6 and
									// one 4-byte string at 7, the loop reads index 7 and stops at
									// 12.
									int index = 7;
									int totalLength = index + payloadLength - 1;
									for (int j = 0; index < totalLength; j++)
									{
										strings.Add(DisplayHDLC_Bytes(ba, index, DisplayFormat.Text, descriptions[j]));
										index += ba[index] + 1;		// skip the actual length plus the length byte
									}
								}
							}
							break;
						case 0x0f: // Get Device Data
							{
								isResponse = ElementaryProcedureCommand(ba, strings, "Get Device Data", dirString, 0);
								if (isResponse)
								{
									// The response's field data follows the return code at byte 7,
									// and its meaning comes from the field number saved by the
									// earlier command.
									strings.Add(DisplayAdditionalData(_lastAdditionalDataRequest, ba, 7));
								}
								else
								{
									// A command names the field number at byte 6; it is saved so
									// the matching response can be decoded.
									_lastAdditionalDataRequest = ba[6];
									strings.Add(InterpretAdditionalData(_lastAdditionalDataRequest));
								}
							}
							break;
						case 0x12: // Subscribe to Alarms
							isResponse = ElementaryProcedureCommand(ba, strings, "Alarm Subscribe", dirString, 0);
							break;
						case 0x33: // Set tilt
							isResponse = ElementaryProcedureCommand(ba, strings, "Set Tilt", dirString, 0);
							if (!isResponse)
							{
								// The command carries the requested tilt at bytes 6 and 7; the
								// response below has it at 7 and 8, after the return code.
								strings.Add(string.Format("Set Tilt: {0:F3}", GetTilt(ba, 6)));
							}
							break;
						case 0x34: // Request tilt
							isResponse = ElementaryProcedureCommand(ba, strings, "Get Tilt", dirString, 0);
							if (isResponse)
							{
								strings.Add(string.Format("Get Tilt returned: {0:F3}", GetTilt(ba, 7)));
							}
							break;
						case 0x40: // Download Start
							isResponse = ElementaryProcedureCommand(ba, strings, "Download Start", dirString, 0);
							break;
						case 0x41: // Download Data
							isResponse = ElementaryProcedureCommand(ba, strings, "Download Application", dirString, 0);
							if (!isResponse)
							{
								// The command's data is dumped raw from byte 6 for the full
								// payload length.
								strings.Add(string.Format("{0} bytes of application data:", payloadLength));
								strings.Add(ByteArrayToString(ba, 6, payloadLength));
							}
							break;
						case 0x42: // Download End
							isResponse = ElementaryProcedureCommand(ba, strings, "Download End", dirString, 0);
							break;

						#region Messages unique to antenna lines
						case 0x80: // Calibrate
							isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Calibrate", dirString, 1);
							// Antenna procedures put the antenna number at byte 6 in both
							// directions, which pushes the return code to byte 7 and the data to
							// byte 8.
							strings.Add("Antenna number " + ba[6].ToString());
							break;
						case 0x82: // Request tilt
							isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Get Tilt", dirString, 1);
							strings.Add("Antenna number " + ba[6].ToString());
							if (isResponse)
							{
								strings.Add(string.Format("Antenna Get Tilt returned: {0:F3}", GetTilt(ba, 8)));
							}
							break;
						case 0x83: // Set Additional Data
							isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Set Device Data", dirString, 1);
							strings.Add("Antenna number " + ba[6].ToString());
							// Here the command carries the data (field number at 7, value from 8)
							// and the response only repeats the saved field's meaning, the reverse
							// of the 0x84 case below.
							if (isResponse)
							{
								strings.Add(InterpretAdditionalData(_lastAdditionalDataRequest));
							}
							else
							{
								_lastAdditionalDataRequest = ba[7];
								strings.Add(DisplayAdditionalData(_lastAdditionalDataRequest, ba, 8));
							}
							break;
						case 0x84: // Retrieve Additional Data
							isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Get Device Data", dirString, 1);
							strings.Add("Antenna number " + ba[6].ToString());
							if (!isResponse)
							{
								_lastAdditionalDataRequest = ba[7];
								strings.Add(InterpretAdditionalData(_lastAdditionalDataRequest));
							}
							else
							{
								strings.Add(DisplayAdditionalData(_lastAdditionalDataRequest, ba, 8));
							}
							break;
						case 0x86: // Clear Active Alarms
							isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Clear Active Alarms", dirString, 1);
							strings.Add("Antenna number " + ba[6].ToString());
							break;
						case 0x87: // Retrieve Alarm Status
							isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Get Alarm Status", dirString, 1);
							strings.Add("Antenna number " + ba[6].ToString());
							if (isResponse)
							{
								// The payload's first bytes are the antenna number and the return
								// code, so alarm codes follow from offset 8 for payload length
								// minus two bytes.
								for (int i = 0; i < payloadLength - 2; i++)
								{// first response byte is ident Response Code
									strings.Add(string.Format("Alarm number {0}{1}.", i + 1, InterpretReturnCodeForSecondaryDevices(ba[8 + i])));
								}
							}
							break;
						case 0x88: // Get Number of Antennas
							isResponse = ElementaryProcedureCommand(ba, strings, "Antenna Get Number Of Antennas", dirString, 0);
							if (isResponse)
							{
								// The antenna count follows the return code at byte 7.
								strings.Add(string.Format("Antenna Get Number Of Antennas returned: {0}", ba[7]));
							}
							break;
						#endregion // Messages unique to antenna lines

						#region Vendor-specific message
						case 0x90: // vendor-specific procedure
							// Offset -1 skips the generic return-code lookup, since vendor frames
							// place their own return code after the vendor ID and vendor command.
							isResponse = ElementaryProcedureCommand(ba, strings, "Vendor Specific Procedure", dirString, -1);
							response = HandleVendorSpecificProcedure(isResponse, ba, strings, payloadLength);
							break;
						#endregion // Vendor-specific message

						default:
							string hex = ByteTo_0x_HexString(ba[3]);
							strings.Add(string.Format("Error: Unsupported information transfer command/response: {0}", hex));
							break;
					}
				}
				else if ((control & 2) == 0)
				{
					// supervisory command
					byte c = ba[2];
					// Bits 2 and 3 choose the frame type, bit 4 is poll/final and bits 5 to 7 are
					// the sequence; 0x31 gives RR with pf 1 and seq 1.
					int frameType = (c & 0xc) >> 2;
					String[] frames = { "RR (Receive ready)", "REJ (Reject)", "RNR (Receive not ready)", "SREJ (Selective reject)" };
					strings.Add(string.Format("S frame {0},pf {1},seq {2}", frames[frameType], (c & 0x10) >> 4, (c & 0xe0) >> 5));
				}
				else
				{
					// Unnumbered command.
					byte command = ba[2];
					switch (command)
					{
						case UNC_XID_COMMAND:
							strings.Add(string.Format("XID {0} {1}", dirString, ByteTo_0x_HexString(command)));
							HandleXID_Data(ba, strings);
							break;
						case UNC_SNRM_COMMAND:
							strings.Add(string.Format("SNRM {0} {1}", dirString, ByteTo_0x_HexString(command)));
							break;
						case UNC_DM_RESPONSE:
							strings.Add(string.Format("DM {0} {1}", dirString, ByteTo_0x_HexString(command)));
							break;
						case UNC_UA_RESPONSE:
							strings.Add(string.Format("UA {0} {1}", dirString, ByteTo_0x_HexString(command)));
							break;
						default:
							strings.Add(string.Format("Error: Unsupported UNC Command {0}, see ISO 13239-2002.pdf Figures 15 and 17 to add it.", ByteTo_0x_HexString(command)));
							break;
					}
				}
			}
			// Item 0 is "addr N" and item 1 is the procedure line, so swapping puts the procedure
			// first, e.g. "-Get Tilt rsp...,addr 1,...,time t"; a lone error line is left alone.
			if (strings.Count > 1)
			{
				SwapListItems(strings, 0, 1);
			}
			strings.Add("time " + timestamp);
			return "-" + string.Join(",", strings.ToArray());
		}

		/// <summary>
		/// Swaps two entries of the list in place.
		/// </summary>
		private static void SwapListItems(List<string> strings, int index0, int index1)
		{
			string st = strings[index0];
			strings[index0] = strings[index1];
			strings[index1] = st;
		}

		/// <summary>
		/// Expects byte 3 to be the format identifier, byte 4 the group identifier, byte 5 the
		/// group length, then parameters each laid out as identifier byte, length byte and value.
		/// Mismatches add error lines but parsing continues, and unknown group or parameter
		/// identifiers are reported without stopping the loop.
		/// </summary>
		private static void HandleXID_Data(byte[] ba, List<string> strings)
		{
			byte formatId = ba[3];
			if (formatId != HDLC_FORMAT_IDENTIFIER)
			{
				strings.Add(string.Format("Error: HDLC Format Identifier is {0}; it should be {1}", ByteTo_0x_HexString(formatId), ByteTo_0x_HexString(HDLC_FORMAT_IDENTIFIER)));
			}
			byte groupIndicator = ba[4];
			byte fieldLength = ba[5];
			// For example a group length of 20 expects a 29-byte frame; a mismatch is reported but
			// the parameters are still read.
			if (fieldLength + EXTRA_ADDRESS_FRAME_CHARACTERS != ba.Length)
			{
				strings.Add(string.Format("The frame's info field length is inconsistent with the frame length; {0} + {1} != {2}", fieldLength, EXTRA_ADDRESS_FRAME_CHARACTERS, ba.Length));
			}
			int index = 6;
			int limit = index + fieldLength;
			for (int i = 1; index < limit; i++)
			{
				byte parameterIndicator = ba[index];
				int payloadLengthIdx = index + 1;
				int payloadLength = ba[payloadLengthIdx];
				// 0xf0 and 0x80 match PRIMARY_GROUP_IDENTIFIER and SECONDARY_GROUP_IDENTIFIER.
				switch (groupIndicator)
				{
					case 0xf0: // Primary HDLC interface parameters
						switch (ba[index])
						{
							case 0x01:
								strings.Add(DisplayHDLC_Bytes(ba, payloadLengthIdx, DisplayFormat.Text, "Unique ID"));
								break;
							case 0x02:
								strings.Add(DisplayHDLC_Bytes(ba, payloadLengthIdx, DisplayFormat.Decimal, "HDLC Address"));
								break;
							case 0x03:
								strings.Add(DisplayHDLC_Bytes(ba, payloadLengthIdx, DisplayFormat.Hex, "Bit Mask"));
								break;
							case 0x04:
								strings.Add(DisplayHDLC_Bytes(ba, payloadLengthIdx, DisplayFormat.Hex, "Device Type"));
								break;
							case 0x05:
								strings.Add(DisplayHDLC_Bytes(ba, payloadLengthIdx, DisplayFormat.Hex, "3GPP Release ID"));
								break;
							case 0x06:
								strings.Add(DisplayHDLC_Bytes(ba, payloadLengthIdx, DisplayFormat.Text, "Vendor Code"));
								break;
							case 0x07:
								strings.Add(DisplayHDLC_Bytes(ba, payloadLengthIdx, DisplayFormat.Hex, "Reset Device"));
								break;

							default:
								strings.Add(string.Format("Error: Unsupported PI byte {0} for GI byte {1}.", ByteTo_0x_HexString(ba[index]), ByteTo_0x_HexString(groupIndicator)));
								break;
						}
						break;
					case 0x80: // Secondary HDLC interface parameters
						switch (ba[index])
						{
							case 0x05:
								strings.Add(DisplayHDLC_Bytes(ba, payloadLengthIdx, DisplayFormat.Hex, "Maximum information field length – transmit (bits)"));
								break;
							case 0x06:
								strings.Add(DisplayHDLC_Bytes(ba, payloadLengthIdx, DisplayFormat.Hex, "Maximum information field length – receive (bits)"));
								break;
							case 0x07:
								strings.Add(DisplayHDLC_Bytes(ba, payloadLengthIdx, DisplayFormat.Hex, "Window size – transmit (frames)"));
								break;
							case 0x08:
								strings.Add(DisplayHDLC_Bytes(ba, payloadLengthIdx, DisplayFormat.Hex, "Window size – receive (frames)"));
								break;
							default:
								strings.Add(string.Format("Error: Unsupported PI byte {0} for GI byte {1}.", ByteTo_0x_HexString(ba[index]), ByteTo_0x_HexString(groupIndicator)));
								break;
						}
						break;

					default:
						strings.Add(string.Format("Error: Unsupported GI byte {0}.", ByteTo_0x_HexString(groupIndicator)));
						break;
				}
				// Steps over the identifier byte, the length byte and the value; identifier 0x02,
				// length 1, value 0x05 prints "HDLC Address: 5" and advances index by 3.
				index += payloadLength + 2;
			}
		}

		/// <summary>
		/// Reads the two-byte vendor ID at bytes 6 and 7 as text and the vendor command at byte 8;
		/// byte 9 is the return code in responses or the argument in commands. Returns a baud rate
		/// string only for a Set Baud Rate command with a valid rate code, otherwise null, and
		/// unrecognized vendor commands add only the vendor ID line.
		/// </summary>
		private static string HandleVendorSpecificProcedure(bool isResponse, byte[] ba, List<string> strings, int numOctets)
		{
			string response = null;
			strings.Add("Vendor ID: " + ByteArrayToAsciiString(ba, 6, 2, DisplayFormat.Text));
			byte vendorCommand = ba[8];
			switch (vendorCommand)
			{
				case 0x40:
					strings.Add("Unlock Manufacturing Mode");
					if (isResponse)
					{
						var code = (VendorReturnCode)ba[9];
						if (code != VendorReturnCode.VENDOR_OK)
						{
							// Any return code other than VENDOR_OK is reported as an error for
							// this command.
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
						// 1 + 8 points at byte 9, right after the vendor command byte.
						int descriptionLength = 1 + 8;		// 1 for length indicator byte
						VendorReturnCode rc = (VendorReturnCode)ba[descriptionLength];
						strings.Add(string.Format("Return code: {0}", rc));
						if (!Enum.IsDefined(typeof(VendorReturnCode), rc))
						{
							strings.Add("Error: That vendor specific procedure return code is not defined.");
						}
						else if(rc != VendorReturnCode.VENDOR_OK && rc != VendorReturnCode.VENDOR_FAIL)
						{
							strings.Add(string.Format("Error: The only allowed return codes are {0} and {1}", VendorReturnCode.VENDOR_OK, VendorReturnCode.VENDOR_FAIL));
						}
						else if (rc == VendorReturnCode.VENDOR_FAIL)
						{
							string name = string.Format("{0} return code", VendorReturnCode.VENDOR_FAIL);
							// With VENDOR_FAIL, the secondary code is taken from byte 10.
							VendorReturnCode vc = (VendorReturnCode)ba[descriptionLength+1];
							strings.Add(string.Format("{0}: {1}", name, vc));
							VendorReturnCode[] allowedCodes = { VendorReturnCode.VENDOR_UNKNOWN_PROCEDURE, VendorReturnCode.VENDOR_OUT_OF_RANGE};
							strings.Add(string.Format("Error: This is not one of the {0} secondary error codes for {1}", allowedCodes.Length, VendorReturnCode.VENDOR_FAIL));
						}
					}
					else
					{
						// The rate code indexes this table, so 0 gives 9600, 1 gives 38400 and 2
						// gives 115200; 3 or more adds an error line and leaves response null.
						int[] bauds = { 9600, 38400, 115200 };
						byte rate = ba[9];
						if(rate >= bauds.Length)
						{
							strings.Add(string.Format("Baud rate code {0} must be less than {1}", rate, bauds.Length));
						}
						else
						{
							response = bauds[rate].ToString();
							strings.Add(string.Format("Baud rate code {0} means {1} baud", rate, bauds[rate]));
						}
					}
					break;
			}
			return response;
		}

		/// <summary>
		/// Stores the rate in Global, applies it to the shared serial port, then discards received
		/// bytes still buffered on the port.
		/// </summary>
		private static void SetBaudRate(int baudRate)
		{
			Global.AsyncSerialBaudRate = baudRate;
			AISGComm.serial_port.BaudRate = baudRate;
			AISGComm.serial_port.DiscardInBuffer();
		}

		private static AdditionalDataField FindAdditionalDataField(byte fieldNumber)
		{
			// Array.Find returns null when no entry has this field number, and both callers turn
			// that into an error line.
			AdditionalDataField adf = Array.Find(additionalDataFields, (a) => a._fieldNumber == fieldNumber);
			return adf;
		}

		/// <summary>
		/// Shows only the description of a field number, without any data bytes.
		/// </summary>
		private static string InterpretAdditionalData(byte fieldNumber)
		{
			AdditionalDataField adf = FindAdditionalDataField(fieldNumber);
			string text = string.Format("Field number {0}", ByteTo_0x_HexString(fieldNumber));
			if (adf == null)
			{
				return string.Format("Error: {0} not supported", text);
			}
			return string.Format("{0} means \"{1}\".", text, adf._description);
		}

		/// <summary>
		/// Renders the data bytes that start at offset according to the field's table format;
		/// unknown field numbers give an error line. Integer widths come from the table's length,
		/// not from the frame.
		/// </summary>
		private static string DisplayAdditionalData(byte fieldNumber, byte[] buffer, int offset)
		{
			AdditionalDataField adf = FindAdditionalDataField(fieldNumber);
			StringBuilder res = new StringBuilder();
			if (adf == null)
			{
				return string.Format("Error: Field number {0} not supported", ByteTo_0x_HexString(fieldNumber));
			}

			string text = string.Format("Field number {0} has data ", ByteTo_0x_HexString(fieldNumber));
			switch (adf._format)
			{
				case DisplayFormat.Text:
					// Text length comes from the frame's payload length at offsets 4 and 5, less
					// the bytes between offset 6 and the data, capped at the field's defined length.
					int length = GetInt16(buffer, 4) - (offset - 6);
					length = Math.Min(length, adf._length);
					return text + ByteArrayToAsciiString(buffer, offset, length, DisplayFormat.Text);
				case DisplayFormat.uInt16:
				case DisplayFormat.int16:
					// Reads _length / 2 little-endian values, so field 4 with length 8 shows four
					// space-separated numbers.
					for (int i = 0; i < adf._length / 2; i++)
					{
						int index = offset + i * 2;
						if (adf._format == DisplayFormat.int16)
						{
							res.Append(unchecked((short)GetInt16(buffer, index)).ToString());
						}
						else
						{
							res.Append(Get_uInt16(buffer, index).ToString());
						}
						res.Append(" ");
					}
					return text + res.ToString().TrimEnd();
				case DisplayFormat.u8:
					for (int i = 0; i < adf._length; i++)
					{
						res.Append(buffer[offset + i].ToString() + " ");
					}
					return text + res.ToString().TrimEnd();

			}
			// Reached for Hex and Decimal, which no table entry uses.
			return string.Format("Error: Format {0} not supported", adf._format.ToString());
		}

		/// <summary>
		/// Returns null when the code is not in the table.
		/// </summary>
		private static ReturnCodeForSecondaryDevices FindReturnCodeForSecondaryDevices(byte returnCode)
		{
			ReturnCodeForSecondaryDevices rc = Array.Find(returnCodesForSecondaryDevices, (r) => r._code == returnCode);
			return rc;
		}

		/// <summary>
		/// The result starts with a space so it can follow the procedure name in
		/// ElementaryProcedureCommand or "Alarm number N" directly; unknown codes still show their
		/// hex value with an error note.
		/// </summary>
		private static string InterpretReturnCodeForSecondaryDevices(byte returnCode)
		{
			ReturnCodeForSecondaryDevices rc = FindReturnCodeForSecondaryDevices(returnCode);
			string text = string.Format(" return code {0} for secondary device", ByteTo_0x_HexString(returnCode));
			if (rc == null)
			{
				return string.Format("{0}; Error: not supported", text);
			}
			return string.Format("{0}; this code is named \"{1}\", or \"{2}\".", text, rc._name, rc._comment);
		}

	}

}
