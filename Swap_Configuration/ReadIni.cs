namespace Swap_Configuration
{
    /// <summary>
    /// Reads INI-style configuration files (.ngcr2s) through Global.ContentValue.
    /// </summary>
    public static class ReadIni
    {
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
            string value = Global.ContentValue(section, key, filename);
            if (string.IsNullOrEmpty(value.Trim()))
                return defaultValue;
            return value;
        }
    }
}
