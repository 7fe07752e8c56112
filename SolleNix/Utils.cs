using SolleNix.AISG;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace SolleNix
{
    /// <summary>
    /// Shared helpers for results, byte and text conversion, and record files. Multi-byte values
    /// are little-endian, as on the AISG wire: the first byte is the lowest.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Throws when the result is Fail or Error, with the result text as the message, so a
        /// caller's catch can show it. Any other status returns normally.
        /// </summary>
        public static void ValidateResult(TestResult result)
        {
            if (result.status == TestResult.enumTestStatus.Fail || result.status == TestResult.enumTestStatus.Error)
            {
                throw new Exception(string.IsNullOrEmpty(result.results) ? result.ConvertStatusToString() : result.results);
            }
        }

        public static void sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Little-endian unsigned value of up to 4 bytes. For example, {0x2C, 0x01} gives 300.
        /// </summary>
        public static uint ConvertBytesToUInt(byte[] value)
        {
            uint result = 0;
            for (int i = 0; i < value.Length; i++)
            {
                result |= (uint)value[i] << (8 * i);
            }
            return result;
        }

        /// <summary>
        /// Little-endian signed value of up to 4 bytes, sign-extended from the top bit of the last
        /// byte. For example, {0x06, 0xFF} gives -250 and {0x2C, 0x01} gives 300.
        /// </summary>
        public static int ConvertBytesToInt(byte[] value)
        {
            int result = 0;
            for (int i = 0; i < value.Length; i++)
            {
                result |= value[i] << (8 * i);
            }
            if (value.Length > 0 && value.Length < 4 && (value[value.Length - 1] & 0x80) != 0)
            {
                result -= 1 << (8 * value.Length);
            }
            return result;
        }

        /// <summary>
        /// Two bytes in wire order, low byte first, read as a signed 16-bit value.
        /// </summary>
        public static int ConvertBytesToInt(byte lo, byte hi)
        {
            return ConvertBytesToInt(new byte[] { lo, hi });
        }

        /// <summary>
        /// ASCII text of every byte, NULs included.
        /// </summary>
        public static string bytesToString(byte[] value)
        {
            return Encoding.ASCII.GetString(value);
        }

        public static string bytesToString(byte[] value, int start, int length)
        {
            return Encoding.ASCII.GetString(value, start, length);
        }

        /// <summary>
        /// ASCII text of up to length bytes from start with the NUL bytes dropped. The range is cut
        /// at the end of the array.
        /// </summary>
        public static string bytesToStringWithoutNull(byte[] value, int start, int length)
        {
            return bytesToString(value, start, Math.Min(length, value.Length - start)).Replace("\0", string.Empty);
        }

        public static byte[] stringToBytes(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        /// <summary>
        /// ASCII bytes of the text followed by padCount copies of pad.
        /// </summary>
        public static byte[] stringToBytes(string text, int padCount, char pad)
        {
            return stringToBytes(text + new string(pad, padCount));
        }

        /// <summary>
        /// Text for a device data field, padded with spaces to the field's AISG 2.0 length as
        /// Fields.getNewRawValue does. Longer text is sent as it is.
        /// </summary>
        public static byte[] stringToFieldsBytes(Fields.enumFieldNo fieldNo, string text)
        {
            return stringToBytes(text, Math.Max(0, Fields.getFieldLength(fieldNo) - text.Length), ' ');
        }

        /// <summary>
        /// The test value Fields.getNewRawValue gives for this field when no current value is
        /// known, so it is always the first of its two values.
        /// </summary>
        public static byte[] getNewRawValue(Fields.enumFieldNo fieldNo)
        {
            Fields field = new Fields();
            field.FieldNo = fieldNo;
            field.RawValue = new byte[0];
            return field.getNewRawValue();
        }

        /// <summary>
        /// Two upper-case hex digits without a prefix, e.g. "0B".
        /// </summary>
        public static string GetHexString(byte value)
        {
            return value.ToString("X2");
        }

        /// <summary>
        /// Hex with a "0x" prefix, e.g. "0x0B".
        /// </summary>
        public static string Get0xString(byte value)
        {
            return "0x" + GetHexString(value);
        }

        /// <summary>
        /// Two hex digits per byte, in array order and without separators.
        /// </summary>
        public static string ConvertBytesToHexString(byte[] value)
        {
            return string.Concat(value.Select(b => GetHexString(b)));
        }

        /// <summary>
        /// One character per byte, the same as bytesToString.
        /// </summary>
        public static string ConvertBytesToString(byte[] value)
        {
            return bytesToString(value);
        }

        /// <summary>
        /// The 2-byte little-endian frequency at offset, in units of 100 kHz, as MHz with one
        /// decimal. For example, {0x08, 0x07} (1800) gives "180.0".
        /// </summary>
        public static string getFreqString(byte[] rawValue, int offset)
        {
            uint freq = ConvertBytesToUInt(new byte[] { rawValue[offset], rawValue[offset + 1] });
            return (freq / 10.0).ToString("0.0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// value modulo modulus, always in 0..modulus-1. For example, -3 modulo 16 gives 13.
        /// </summary>
        public static int PositiveModuloDifference(int value, int modulus)
        {
            return ((value % modulus) + modulus) % modulus;
        }

        /// <summary>
        /// The parameter bytes for a serial number command: the ASCII characters of the text.
        /// </summary>
        public static byte[] FormatParameterArry(string text)
        {
            return stringToBytes(text);
        }

        /// <summary>
        /// Parses a release name such as "Release_9", as shown in the release menu. Unknown text
        /// throws.
        /// </summary>
        public static enum3GPPRelease ConvertStringTo3GPPRelease(string text)
        {
            return (enum3GPPRelease)Enum.Parse(typeof(enum3GPPRelease), text);
        }

        /// <summary>
        /// Creates, if missing, today's record file for one subunit and returns its path, e.g.
        /// Global.UserAppDataPath/Records/&lt;DeviceID&gt;_1_20240131.log for subunit "1".
        /// </summary>
        public static string CreateLogFile(DUT dut, string subunitNr)
        {
            string folder = Path.Combine(Global.UserAppDataPath, "Records");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, string.Format("{0}_{1}_{2:yyyyMMdd}.log", dut.Information.DeviceID, subunitNr, DateTime.Now));
            File.AppendAllText(path, string.Empty);
            return path;
        }

        /// <summary>
        /// The same for the beam master log, with "_BM" after the subunit number.
        /// </summary>
        public static string CreateBmLogFile(DUT dut, string subunitNr)
        {
            return CreateLogFile(dut, subunitNr + "_BM");
        }
    }
}
