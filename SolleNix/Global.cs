/*
 * Holds application-wide static state: run and abort flags, the firmware path, the shared device
 * table, AISG trace and reconnect options, and paths and a window title taken from the WinForms
 * Application class. Helpers classify a device type string by case-insensitive comparison with
 * fixed lists or single names, answering false rather than throwing on null.
 */
using System;
using System.Linq;
using System.Windows.Forms;



using System.IO;
using System.Management;
using WeifenLuo.WinFormsUI.Docking;


namespace SolleNix
{
    public static class Global
    {
        private static bool _testAbort = false;
        private static bool _isRunning = false;
        public static string[] MethodList = { "SetTilt", "FastSetTilt", "SetPosition", "FindPhysicalRange" };

        public static string fwPath = string.Empty;

        /// <summary>
        /// Input is upper-cased before matching, so entries must be stored in upper case; for
        /// example "commret2e+" becomes "COMMRET2E+" and matches.
        /// </summary>
        public static string[] COMMRETTypeList = { "476275A.101", "476103A.101", "COMMRET1", "COMMRET2", "COMMRET2E", "COMMRET2E+", "COMMRET3", "COMMRET2S", "COMMRET2S+", "ACU-A20-N" };
        /// <summary>
        /// Every entry here also appears in COMMRETTypeList.
        /// </summary>
        public static string[] ExtCOMMRETTypeList = { "COMMRET2S", "COMMRET2S+", "ACU-A20-N" };

        public static bool IsCOMMRET(string retType)
        {
            // Null or empty input returns false before the lookup.
            if (String.IsNullOrEmpty(retType)) return false;
            {
                try
                {
                    return COMMRETTypeList.Contains(retType.ToUpper());
                }
                catch
                {
                    return false;
                }
            }
        }

        public static bool IsExtCOMMRET(string retType)
        {
            try
            {
                // A null retType makes ToUpper throw, and the catch turns that into false.
                return ExtCOMMRETTypeList.Contains(retType.ToUpper());
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Exact match after upper-casing: "CommRet1" is true, but "COMMRET1 " with a trailing
        /// space or "COMMRET1E" is false.
        /// </summary>
        public static bool IsCOMMRET1(string retType)
        {
            try
            {
                return "COMMRET1" == retType.ToUpper();
            }
            catch
            {
                return false;
            }
        }

        public static bool IsCOMMRET2E(string retType)
        {
            try
            {
                return "COMMRET2E" == retType.ToUpper();
            }
            catch
            {
                return false;
            }
        }

        public static bool IsCOMMRET3(string retType)
        {
            try
            {
                return "COMMRET3" == retType.ToUpper();
            }
            catch
            {
                return false;
            }
        }

        public static bool IsCOMMRET2(string retType)
        {
            try
            {
                return "COMMRET2" == retType.ToUpper();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A plain static field behind a property; setting it only records the value, and any
        /// reaction is up to code that reads it.
        /// </summary>
        public static bool TestAbort
        {
            get
            {
                return _testAbort;
            }
            set
            {
                _testAbort = value;
            }
        }

        public static bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                _isRunning = value;
            }
        }

        public static string StartupPath{
            get
            {
                return Application.StartupPath;
            }
        }

        public static string UserAppDataPath
        {
            get
            {
                // LocalUserAppDataPath ends in a product-version folder and creates the folder
                // when read; GetDirectoryName drops that last segment, so the result is the same
                // for every version.
                return Path.GetDirectoryName(Application.LocalUserAppDataPath);
            }
        }

        public static string ApplicationName
        {
            get
            {
                // Built on each read, so it reflects AssemblyInfo.Version at that moment.
                return string.Format("Caltavel GARMENIX Communication Tool Lite [Ver: {0}]", AssemblyInfo.Version);
            }
        }

        #region DutTable

        /// <summary>
        /// Starts as a new DUTTable, but the setter accepts any value, including null.
        /// </summary>
        static DUTTable _dutTable = new DUTTable();
        public static DUTTable DutTable
        {
            set
            {
                _dutTable = value;
            }
            get
            {
                return _dutTable;
            }
        }

        #endregion

        #region AISGTrace

        /// <summary>
        /// AISG tracing starts off.
        /// </summary>
        static bool _enableAISGTrace = false;
        public static bool EnableAISGTrace
        {
            set
            {
                _enableAISGTrace = value;
            }
            get
            {
                return _enableAISGTrace;
            }
        }

        #endregion
        #region ReconnectIfNotResponding
        /// <summary>
        /// Reconnecting when not responding starts enabled.
        /// </summary>
        static bool _reconnectIfNotResponding = true;
        public static bool ReconnectIfNotResponding
        {
            set
            {
                _reconnectIfNotResponding = value;
            }
            get
            {
                return _reconnectIfNotResponding;
            }
        }
        #endregion
    }

   
}
