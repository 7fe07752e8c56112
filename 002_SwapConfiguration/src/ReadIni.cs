using System.Runtime.InteropServices;
using System.Text;

namespace Swap_Configuration
{
    /// <summary>
    /// Reads INI-style configuration files (.ngcr2s) through the Windows INI API.
    /// </summary>
    public static class ReadIni
    {
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retval, int size, string filePath);

        /// <summary>
        /// The file being loaded; set before a load.
        /// </summary>
        public static string INI_File { get; set; } = string.Empty;

        /// <summary>
        /// Reads one key. A missing, empty or whitespace-only value returns defaultValue as given
        /// (so the caller's Convert gets a number default as a number); anything else is returned
        /// as the untrimmed string.
        /// </summary>
        public static object LoadNGCRDataFromFile(string section, string key, object defaultValue, string filename)
        {
            StringBuilder stringBuilder = new StringBuilder(1024);
            // The 1024-character buffer limits a value to 1023 characters plus the terminator.
            GetPrivateProfileString(section, key, "", stringBuilder, 1024, filename);
            if (string.IsNullOrEmpty(stringBuilder.ToString().Trim()))
                return defaultValue;
            return stringBuilder.ToString();
        }
    }
}
