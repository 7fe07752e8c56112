using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using SolleNix;

namespace Swap_Configuration
{
    public static class Global
    {
        /// <summary>
        /// Parsed once when the class is first touched; the text must stay in a form
        /// Convert.ToDateTime accepts under the invariant culture, or type initialization fails.
        /// </summary>
        public static DateTime DB9BuildeDate = Convert.ToDateTime("Aug 10 2023 00:00:00", System.Globalization.CultureInfo.InvariantCulture);
        public static GlobalSettings globalSettings;
        public class Parameter
        {
            /// <summary>
            /// Reads data.Length directly, so it throws while data is still null.
            /// </summary>
            public int length
            {
                get{
                    return data.Length;
                } 
            }
            public string data { get; set; }
        }
#if SWAP_OWN_TESTRESULT // out of the build: the TestResult below is a SolleNix.TestResult
        public class TestResult
        {
            /// <summary>
            /// Pass is 1, so default(enumTestStatus) is 0, which is not a named member;
            /// ConvertStatusToString reports it as "Not_Test".
            /// </summary>
            public enum enumTestStatus
            {
                Pass = 1,
                Fail,
                Stop,
                Error,
                Not_Test,
                Testing,
                Skip,
                Complete,
            }
            public enumTestStatus status { get; set; }
            public string results { get; set; }
            public TestResult(enumTestStatus status)
            {
                this.status = status;
                this.results = string.Empty;
            }
            public TestResult(enumTestStatus status, string result)
            {
                this.status = status;
                this.results = result;
            }
            public TestResult()
            {
                this.status = enumTestStatus.Not_Test;
                this.results = string.Empty;
            }
            

   
            /// <summary>
            /// Merges a sub-result where only a Fail changes the status; Pass, Error or Stop leave
            /// the current status as it is. Texts are joined with "; ", e.g. "A" then "B" gives "A;
            /// B".
            /// </summary>
            public void UpdateResult(TestResult result)
            {
                if (result.status == enumTestStatus.Fail)
                {
                    status = result.status;
                }
                // No separator goes before the first text, so an empty result does not start with
                // "; ".
                if (results != string.Empty)
                {
                    results += "; ";
                }
                results += result.results;
            }
            /// <summary>
            /// Accumulates while still passing: only a Pass status takes over the incoming status,
            /// so the first non-Pass status sticks and later ones are ignored.
            /// </summary>
            public void AddResult(TestResult result)
            {
                if (status == enumTestStatus.Pass)
                {
                    status = result.status;
                    // On the first failure, earlier pass text is dropped so the result holds only
                    // the failure text onward, e.g. "ok" then Fail "jam" gives "jam".
                    if (result.status == enumTestStatus.Fail)
                    {
                        results = string.Empty;
                    }
                }
                // Texts are joined with a single space here, unlike the "; " in UpdateResult.
                if (results != string.Empty)
                {
                    results += " ";
                }
                results += result.results;
            }
   
           


            /// <summary>
            /// Any value without its own case, including 0 and Not_Test, falls to "Not_Test".
            /// </summary>
            public string ConvertStatusToString()
            {
                switch(status)
                {
                    case enumTestStatus.Fail: return "Fail";
                    case enumTestStatus.Pass: return "Pass";
                    case enumTestStatus.Error: return "Error";
                    case enumTestStatus.Testing: return "Testing";
                    case enumTestStatus.Stop: return "Stop";
                    case enumTestStatus.Skip: return "Skip";
                    case enumTestStatus.Complete: return "Complete";
                    default: return "Not_Test";
                }
            }
        }
#else
        /// <summary>
        /// SolleNix.TestResult with Swap_Configuration's constructors; UpdateResult keeps its "; "
        /// separator (SolleNix.TestResult joins with a new line).
        /// </summary>
        public class TestResult : SolleNix.TestResult
        {
            public TestResult() { }
            public TestResult(enumTestStatus status) : base(status) { }
            public TestResult(enumTestStatus status, string result) : base(status, result) { }
            public TestResult(SolleNix.TestResult result) : base(result.status, result.results) { }
            public new void UpdateResult(SolleNix.TestResult result)
            {
                if (result.status == enumTestStatus.Fail)
                {
                    status = result.status;
                }
                if (results != string.Empty)
                {
                    results += "; ";
                }
                results += result.results;
            }
        }
#endif


        
        public class GlobalSettings
        {
 
            
            public struct Instrument
            {
                public string Name;
                public string Type;
                public string Address;
                public string SampleRate;
                public string SampleCount;
                public string LongSampleCount;
                public string ID;
                public string OffSet;
                public bool Enable;
            }
            
            private string _reportSavePath = string.Empty;
            public string ReportSavePath
            {
                get
                {
                    return _reportSavePath;
                }
                set
                {
                    _reportSavePath = value;
                }
            }

            private int _autoSaveTime = 5;
            public int AutoSaveTime
            {
                get
                {
                    return _autoSaveTime;
                }
                set
                {
                    _autoSaveTime = value;
                }
            }


            private bool _failureLogOnly = false;
            public bool FailureLogOnly
            {
                get
                {
                    return _failureLogOnly;
                }
                set
                {
                    _failureLogOnly = value;
                }
            }

            private bool _enableAISGTrace = false;
            public bool EnableAISGTrace
            {
                get
                {
                    return _enableAISGTrace;
                }
                set
                {
                    _enableAISGTrace = value;
                }
            }
          
            private bool _enableTempSoak = false;
            public bool EnableTempSoak
            {
                get
                {
                    return _enableTempSoak;
                }
                set
                {
                    _enableTempSoak = value;
                }
            }

            private int _soakingMinutes = 0;
            public int SoakingMinutes
            {
                get
                {
                    return _soakingMinutes;
                }
                set
                {
                    _soakingMinutes = value;
                }
            }

            


            #region TestParameters
            public class TestParameters
            {
                public string ProdName = "Default";
                public int TotalMovements = 10000;
                public int CoolDownSec = 35;
                public int TimeoutSec = 180;
                public bool StopOnFailure = false;
                public string EndOfPosition = "None";
                public uint EndValue = 20;
                public string MethodName = "SetTilt";
                public string MovingRange = "Default";
                public bool IsMultiSingle = true;
                public bool JamRetryEnable = false;
                public int SuffixDigits = 2;
                public uint CustomMin = 20;
                public uint CustomMax = 100;
                public int IndexMotorSpeed = 50;
                public int DriveMotorSpeed = 60;
                public bool FastSetTiltSupport = false;
                public bool SetPositionSupport = false;
                public bool FindRangeSupport = false;
            }
            private List<TestParameters> _testParameterList = new List<TestParameters>();
            public List<TestParameters> TestParameterList
            {
                get
                {
                    return _testParameterList;
                }
                set
                {
                    _testParameterList = value;
                }
            }
            /// <summary>
            /// Case-sensitive exact match; the first entry with that name wins when names repeat,
            /// and null comes back when none match, so callers must check.
            /// </summary>
            public TestParameters GetParamByProdName(string ProdName)
            {
                foreach(var item in _testParameterList)
                {
                   if( item.ProdName == ProdName )
                    {
                        return item;
                    }
                }
                return null;
            }
            #endregion TestParameters

            

            

            private IList<Instrument> _Instruments = new List<Instrument>();
            /// <summary>
            /// Getter only: the list reference cannot be replaced, but callers can still add and
            /// remove items.
            /// </summary>
            public IList<Instrument> Instruments
            {
                get
                {
                    return _Instruments;
                }
            }

        }

        
        public static List<Ngcr2sModel> Ngcr2sFiles = new List<Ngcr2sModel>();

        /// <summary>
        /// Windows INI API from kernel32; the file path should be absolute, since a bare name is
        /// looked up in the Windows folder.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filepath);
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retval, int size, string filePath);

        /// <summary>
        /// Returns the INI value, or an empty string when the section or key is missing. The buffer
        /// holds 1024 characters, so longer values come back cut short.
        /// </summary>
        public static string ContentValue(string Section, string key, string filename)
        {
            StringBuilder s = new StringBuilder(1024);

            // The return value is the number of characters copied.
            int i = GetPrivateProfileString(Section, key, "", s, 1024, filename);

            return s.ToString();
        }

        /// <summary>
        /// Scans only the top level of the folder for *.ngcr2s files. Directory.GetFiles throws if
        /// the folder does not exist.
        /// </summary>
        public static void ReadAllNgcr2sModels(string folder)
        {
            // A new list replaces the old one rather than clearing it, so code that kept the
            // earlier reference still sees the previous models.
            Ngcr2sFiles = new List<Ngcr2sModel>();
            foreach (string ngcr2sFile in Directory.GetFiles(folder, "*.ngcr2s"))
            {
                FileInfo file = new FileInfo(ngcr2sFile);
                // If a model fails to load, the exception ends the loop and Ngcr2sFiles keeps only
                // the models read before it.
                Ngcr2sModel model = new Ngcr2sModel(file.FullName);
                Ngcr2sFiles.Add(model);
            }
            var models = (Ngcr2sFiles.Select(x => x.Header.AntennaModel)).ToList();
        }


        private static string _ProgUpdateFolder = string.Empty;
        public static string ProgUpdateFolder
        {
            get
            {
                return _ProgUpdateFolder;
            }
            set
            {
                _ProgUpdateFolder = value;
            }
        }

        private static int _UploadSpanTIme = 1;
        public static int UploadSpanTime
        {
            get
            {
                return _UploadSpanTIme;
            }
            set
            {
                _UploadSpanTIme = value;
            }
        }


        #region DBProperties


  

        public static int AsyncSerialBaudRate = 9600;

        private static List<string> _localTestPhases = new List<string>();
        public static List<string> LocalTestPhases
        {
            get
            {
                return _localTestPhases;
            }
            set
            {
                _localTestPhases = value;
            }
        }

        private static List<string> _localTestItems = new List<string>();
        public static List<string> LocalTestItems
        {
            get
            {
                return _localTestItems;
            }
            set
            {
                _localTestItems = value;
            }
        }

        private static List<string> _localLocations = new List<string>();
        public static List<string> LocalLocations
        {
            get
            {
                return _localLocations;
            }
            set
            {
                _localLocations = value;
            }
        }

        private static List<string> _localTestGroups = new List<string>();
        public static List<string> LocalTestGroups
        {
            get
            {
                return _localTestGroups;
            }
            set
            {
                _localTestGroups = value;
            }
        }

        private static List<string> _localRetTestLevels = new List<string>();
        public static List<string> LocalRetTestLevels
        {
            get
            {
                return _localRetTestLevels;
            }
            set
            {
                _localRetTestLevels = value;
            }
        }

        private static List<string> _localTestTypes = new List<string>();
        public static List<string> LocalTestTypes
        {
            get
            {
                return _localTestTypes;
            }
            set
            {
                _localTestTypes = value;
            }
        }

        private static List<string> _dbLocations = new List<string>();
        public static List<string> DBLocations
        {
            get
            {
                return _dbLocations;
            }
            set
            {
                _dbLocations = value;
            }
        }

        private static List<string> _dbTestPhases = new List<string>();
        public static List<string> DBTestPhases
        {
            get
            {
                return _dbTestPhases;
            }
            set
            {
                _dbTestPhases = value;
            }
        }

        private static List<string> _dbTestItems = new List<string>();
        public static List<string> DBTestItems
        {
            get
            {
                return _dbTestItems;
            }
            set
            {
                _dbTestItems = value;
            }
        }

        private static List<string> _DBTestGroups = new List<string>();
        public static List<string> DBTestGroups
        {
            get
            {
                return _DBTestGroups;
            }
            set
            {
                _DBTestGroups = value;
            }
        }

        private static List<string> _DBRetTestLevels = new List<string>();
        public static List<string> DBRetTestLevels
        {
            get
            {
                return _DBRetTestLevels;
            }
            set
            {
                _DBRetTestLevels = value;
            }
        }

        private static List<string> _DBTestTypes = new List<string>();
        public static List<string> DBTestTypes
        {
            get
            {
                return _DBTestTypes;
            }
            set
            {
                _DBTestTypes = value;
            }
        }

        private static string _localDBxml = "LocalDB.xml";
        public static string LocalDBxml
        {
            get
            {
                return _localDBxml;
            }
            set
            {
                _localDBxml = value;
            }
        }
        #endregion DBProperties

        private static bool _DataTransferEnable = false;
        public static bool DataTransferEnable
        {
            get
            {
                return _DataTransferEnable;
            }
            set
            {
                _DataTransferEnable = value;
            }
        }

        private static bool _driveRodsOneByOne = false;
        public static bool DriveRodsOneByone
        {
            get { return _driveRodsOneByOne; }
            set { _driveRodsOneByOne = value; }
        }
        private static string _funcDataTransFolder = string.Empty;
        public static string FuncDataTransFolder { get { return _funcDataTransFolder; } set { _funcDataTransFolder = value; } }

        private static string _forceDataTransFolder = string.Empty;
        public static string ForceDataTransFolder { get { return _forceDataTransFolder; } set { _forceDataTransFolder = value; } }

        private static string _serverName = string.Empty;
        public static string Servername { get { return _serverName; } set { _serverName = value; } }


        private static bool _testAbort = false;
        public static bool TestAbort { get { return _testAbort; } set { _testAbort = value; } }

        private static string _chamberTemp = "-999";
        public static string ChamberTemp { get { return _chamberTemp; } set { _chamberTemp = value; } }

        private static bool _isRunning = false;
        public static bool IsRunning { get { return _isRunning; } set { _isRunning = value; } }

        private static bool _parametersChanged = false;
        public static bool ParametersChanged { get { return _parametersChanged; } set { _parametersChanged = value; } }

        private static bool _testPause = false;
        public static bool TestPause { get { return _testPause; } set { _testPause = value; } }
      
        /// <summary>
        /// These paths are built from the executable's folder on each read, not from the working
        /// directory, so they stay stable when the working directory changes.
        /// </summary>
        public static string ServerConfigFile 
        {
            get
            {
                return Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), @"ServerConfig.xml");
            }
        }

        public static string LocalConfigFile
        {
            get
            {
                return Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), @"LocalConfig.xml");
            }
        }
        public static string RetTestProfile
        {
            get
            {
                return Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), @"RetTestProfile.xml");
            }
        }

        /// <summary>
        /// Folder path only; nothing here creates the folder.
        /// </summary>
        public static string RETConfigurationFolder
        {
            get
            {
                return Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), @"RET Configurations");
            }
        }

        public static string ExecutablePath
        {
            get
            {
                return System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            }
        }

        public enum Delimiter
        {
            Comma = 0,
            CommaSpace,
            Crlf,
        }
  
    
        /// <summary>
        /// Linear, case-sensitive check, so "Abc" and "abc" are both kept.
        /// </summary>
        public static void AddToListWithoutDuplicating(List<string> strings, string newString)
        {
            if(!strings.Contains(newString))
            {
                strings.Add(newString);
            }
        }

        /// <summary>
        /// Throws ApplicationException for a value cast outside the three members. A null entry in
        /// the array joins as empty text, e.g. {"a", null, "b"} with Comma gives "a,,b".
        /// </summary>
        public static string ArrayToString(string[] strings, Delimiter delimiter)
        {
            string del;
            switch(delimiter)
            {
                case Delimiter.Comma: del = ","; break;
                case Delimiter.CommaSpace: del = ", "; break;
                case Delimiter.Crlf: del = "\r\n"; break;  
                default: 
                    throw new ApplicationException("unsupported delimiter");
            }

            return string.Join(del, strings);
        }


        /// <summary>
        /// LocalUserAppDataPath ends in a version folder and creates it when read. Taking its
        /// parent gives a path that stays the same across versions.
        /// </summary>
        public static string UserAppDataPath
        {
            get
            {
                return Path.GetDirectoryName(Application.LocalUserAppDataPath);
            }
        }



        public static string ApplicationName
        {
            get
            {   
                // With a null Version, the ?. operator makes the brackets enclose empty text
                // instead of throwing.
                return "Garletra RET Test Software [Ver: " + AssemblyInfo.Version?.ToString()+ "]";
            }
        }

        private static TiltTestPlanDocument tiltTestPlanDoc = new TiltTestPlanDocument();
        public static TiltTestPlanDocument TiltTestPlanDoc { get { return tiltTestPlanDoc; } set { tiltTestPlanDoc = value; } }
        
        /// <summary>
        /// Returns a new TestParameters with the class defaults on every call, so changes to it
        /// never reach TestParameterList.
        /// </summary>
        public static GlobalSettings.TestParameters GetTestParameter(string ProdName)
        {
            
            GlobalSettings.TestParameters param = new GlobalSettings.TestParameters();
            return param;
        }
  
    }
}
