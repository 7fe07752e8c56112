/*
 * Builds and runs a tilt-movement test plan for antenna line devices found on an AISG bus.
 * createNewTestPlan stops the poller and runs a vendor scan. It turns each non-TMA device into a
 * DUT with subunits, groups the DUTs into RETSystem objects by product type, reads tilt and device
 * fields, and then restarts the poller. RunTest, RunTestOneByOne and CompleteMoving then queue
 * movement tasks on the shared AISG thread pool. Each wait loops on a completion flag while
 * pumping Windows Forms messages, so every call blocks the UI thread's caller but keeps the window
 * responsive. RunTestOneByOne keeps a queue of subunit IDs (AllSubunitIDList) and a current
 * ActivatedSubunitID, and moves one subunit at a time through cool-down, testing and stop states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolleNix;
using SolleNix.AISG;
using AntDriveConfig = SolleNix.AISG.AntennaDriveConfig;
using System.Windows.Forms;
using System.IO;
using Swap_Configuration.TestTilt;

namespace Swap_Configuration
{
    /// <summary>
    /// Test plan document for tilt testing. It holds report header values, the scanned DUTs and the
    /// RETSystem groups that every test method walks in list order (system, then DUT, then
    /// subunit).
    /// </summary>
    [Serializable]
    public class TiltTestPlanDocument : GenericTestPlanDocument
    {
        #region -- Property --

        /// <summary>
        /// TSW Version
        /// </summary>
        private string _TSWVer = AssemblyInfo.Version.ToString();
        /// <summary>
        /// TSW Version
        /// </summary>
        public string TSWVer
        {
            // Defaults to the executing assembly's version string, captured when the document is
            // constructed.
            get { return _TSWVer; }
            set { _TSWVer = value; }
        }

        /// <summary>
        /// Get or set the location name
        /// </summary>
        private string _location = "ASZ";
        /// <summary>
        /// Get or set the location, this is ASZ for RET factory
        /// </summary>
        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// Test phase
        /// </summary>
        private string _test_Phase = "ORT";
        /// <summary>
        /// Test phase
        /// </summary>
        public string Test_Phase
        {
            get { return _test_Phase; }
            set { _test_Phase = value; }
        }

        /// <summary>
        /// Test item, for RET team, this should be LIFE_MOVEMENTS
        /// </summary>
        private string _test_Item = "LIFE_MOVEMENTS";
        /// <summary>
        /// Test item, for RET team, this should be LIFE_MOVEMENTS
        /// </summary>
        public string Test_Item
        {
            get { return _test_Item; }
            set { _test_Item = value; }
        }

        /// <summary>
        /// Test group, for RET team, this should be RET_TEAM
        /// </summary>
        private string _test_Group = "RET_TEAM";
        /// <summary>
        /// Test group, for RET team, this should be RET_TEAM
        /// </summary>
        public string Test_Group
        {
            get { return _test_Group; }
            set { _test_Group = value; }
        }

        /// <summary>
        /// Test Level, for RET team, this should be RET_LEVEL
        /// </summary>
        private string _test_Level = "RET_LEVEL";
        /// <summary>
        /// Test Level, for RET team, this should be RET_LEVEL
        /// </summary>
        public string Test_Level
        {
            get { return _test_Level; }
            set { _test_Level = value; }
        }

        /// <summary>
        /// Test type, for RET team, this should be RET_FUNC
        /// </summary>
        private string _test_Type = "RET_FUNC";
        /// <summary>
        /// Test type, for RET team, this should be RET_FUNC
        /// </summary>
        public string Test_Type
        {
            get { return _test_Type; }
            set { _test_Type = value; }
        }

        /// <summary>
        /// Get the computer name where we run the RET_tool
        /// </summary>
        private string _test_Computer = System.Environment.MachineName;
        /// <summary>
        /// Get the computer name where we run the RET_tool
        /// </summary>
        public string Test_Computer
        {
            // Holds the machine name read when the document is constructed; it is not refreshed if
            // the document is later moved or loaded elsewhere.
            get { return _test_Computer; }
            set { _test_Computer = value; }
        }

        /// <summary>
        /// Test Start Time
        /// </summary>
        private DateTime _testStartTime = System.DateTime.Now;
        /// <summary>
        /// Test Start Time
        /// </summary>
        public DateTime TestStartTime
        {
            // Both start and end times default to the construction time, so until a caller sets
            // them the duration reads as zero.
            get { return _testStartTime; }
            set { _testStartTime = value; }
        }

        /// <summary>
        /// Test End Time
        /// </summary>
        private DateTime _testEndTime = System.DateTime.Now;
        /// <summary>
        /// Test End Time
        /// </summary>
        public DateTime TestEndTime
        {
            get { return _testEndTime; }
            set { _testEndTime = value; }
        }

        ///<summary>
        /// Get and set Subunit ID
        ///</summary> 
        public string StartSubunitID = string.Empty;

        /// <summary>
        /// This is a table holding DUT for RET system. This table is created when CreateDUTable is called.
        /// </summary>
        private IList<DUT> _dutTable = new List<DUT>();

        /// <summary>
        /// A list contains some RET systems. Each system can contains one or more than one (multiple DUTs) RETSs (for example one multi-head RET). This list will be used in the test.
        /// </summary>
        private IList<RETSystem> _retSystemList;
        /// <summary>
        /// Gets a list contains some RET groups. Each group can contains one or more than one (multiple) RETs.
        /// </summary>
        public IList<RETSystem> RETSystemList
        {
            get
            {
                // The list is created on first access, so callers never see null.
                // createNewTestPlan also creates it before it calls the private builders, which
                // use the field directly.
                if (_retSystemList == null) _retSystemList = new List<RETSystem>();
                return _retSystemList;
            }
        }
        #endregion

        #region -- Functions --

        /// <summary>
        /// Completion handler for tasks waited on through the document-level flag. Each caller
        /// resets taskCompleted to false before it enqueues, then spins until this handler sets it.
        /// Only one such wait can be pending at a time, because every wait shares this single flag.
        /// </summary>
        public void ScriptTask_Completed(AISGTask sender, AISGTask.ScriptTaskEventArgs e)
        {
            taskCompleted = true;
        }

        /// <summary>
        /// Gets or sets the sum of DUTs running state.
        /// </summary>
        public bool OnMoving
        {
            get
            {
                // True as soon as any system reports it is moving. An empty system list gives
                // false.
                foreach (RETSystem retSys in RETSystemList)
                {
                    if (retSys.OnMoving)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the sum of DUTs select state.
        /// </summary>
        public bool Selected
        {
            get
            {
                // The getter is true if any system reports itself selected. The setter below
                // bypasses the systems and writes the flag to every subunit directly.
                foreach (RETSystem retSys in RETSystemList)
                {
                    if (retSys.Selected)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                // Walks every system, DUT and subunit, so selecting or clearing it affects all
                // subunits, including those of DUTs that are not activated.
                foreach (RETSystem retSys in RETSystemList)
                {
                    foreach (DUT dut in retSys.DUTs)
                    {
                        foreach (Subunit subunit in dut.Subunits)
                        {
                            subunit.Selected = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies identity and version fields from a scanned device into a new, activated DUT.
        /// Subunits are added separately by the AddSubunits overloads.
        /// </summary>
        private DUT InitDUT(Device dev)
        {
            DUT dut = new DUT();
            dut.Information.DeviceID = dev.UniqueID;
            dut.Information.Address = dev.Address;
            dut.Information.COMPort = "";
            // Vendor is the first two characters of UniqueID. An ID shorter than two characters
            // makes Substring throw here.
            dut.Information.Vendor = dev.UniqueID.Substring(0, 2);
            dut.Information.SerialNumber = dev.SerialNr;
            dut.Information.Type = dev.ConvertDeviceTypeToString();
            dut.Information.ProductType = dev.ProdNr;
            dut.Information.HW = dev.HwVer;
            dut.Information.SW = dev.SwVer;
            dut.Information.ThreeGPPRelease = dev.ThreeGPPRelease;
            dut.Information.AISGMode = dev.ConvertAISG_VersionToString();
            dut.Activated = true;

            return dut;
        }

        /// <summary>
        /// Rebuilds the subunit list of a single-RET DUT from the device's subunits. It works out
        /// TiltID and motor number (MotoNum) depending on whether the product's test parameters
        /// mark it as multi-single, and on its product type. It always returns 0.
        /// </summary>
        private int AddSubunits(ref DUT dut, SRETDevice dev)
        {
            // Clearing first lets the method be called again for the same DUT without duplicating
            // subunits.
            dut.Subunits.Clear();

            // Test parameters are looked up by product type. IsMultiSingle and SuffixDigits from
            // them decide how the tilt ID is cut from the device ID below.
            Global.GlobalSettings.TestParameters testParam = Global.GetTestParameter(dut.Information.ProductType);

            for (int i = 0; i < dev.Subunits.Count; i++)
            {
                Subunit subunit = new Subunit();
                // Every subunit of a single-RET DUT gets the bare DeviceID as its SubunitID.
                // GetSubunit and the one-by-one queue therefore cannot tell such subunits apart.
                subunit.Information.SubunitID = dut.Information.DeviceID;
                subunit.Information.SubunitNr = dev.Subunits[i].SubunitNr;
                subunit.Information.Calibrated = false;
                subunit.Activated = true;
                subunit.Selected = true;

                //The following if/else is use for detect the motor number. if not, will be cause a problem on the final mapping report excel.
                if (testParam.IsMultiSingle)
                {
                    // The explicit COMMRET1 exclusion is needed because "COMMRET1" also contains
                    // "COMMRET". Without it, COMMRET1 products would take this branch instead of
                    // the table-file branch below.
                    if (dut.Information.ProductType.ToUpper().Contains("COMMRET") && !dut.Information.ProductType.ToUpper().Contains("COMMRET1"))
                    {
                        // TiltID is the last SuffixDigits characters of the ID, upper-cased. For
                        // example, ID "ABC12345B" with SuffixDigits 1 gives "B".
                        subunit.Information.TiltID = subunit.Information.SubunitID.Substring(subunit.Information.SubunitID.Length - testParam.SuffixDigits, testParam.SuffixDigits).ToUpper();
                        // The first drive config whose Array_ID matches TiltID case-insensitively
                        // supplies the motor number. If none matches, MotoNum keeps whatever value
                        // the new Subunit started with.
                        foreach (AntDriveConfig config in dev.AntDriveConfigs)
                        {
                            if (subunit.Information.TiltID == config.Array_ID.ToUpper())
                            {
                                subunit.Information.MotoNum = config.Band_Num;
                                break;
                            }
                        }
                    }
                    else if (dut.Information.ProductType.ToUpper().Contains("COMMRET1"))
                    {
                        // For COMMRET1 the suffix is not upper-cased, so the comparison with array
                        // IDs read from the table file below is case-sensitive.
                        subunit.Information.TiltID = dut.Information.DeviceID.Substring(dut.Information.DeviceID.Length - testParam.SuffixDigits, testParam.SuffixDigits);
                        // Reads the antenna model field into the device before it is read back
                        // from the first subunit on the next line. Field values are taken from
                        // dev.Subunits[0] for every i.
                        dev.invokeProcedure(dev.InvokeGetDeviceData, 1000, new List<object> { new SRETDevice.GetDeviceDataArgs(SolleNix.AISG.Fields.enumFieldNo.enumAntennaModel) });
                        // The table file is expected next to the executable, named after the
                        // antenna model with an ".ngcr" extension.
                        string file = Path.Combine(Global.ExecutablePath, dev.Subunits[0].getField(SolleNix.AISG.Fields.enumFieldNo.enumAntennaModel).ConvertRawValueTostring() + ".ngcr");
                        // Fallback motor number: the last character of DeviceID parsed as an
                        // integer, for example "...3" gives 3. A non-digit last character makes
                        // Convert throw.
                        subunit.Information.MotoNum = Convert.ToInt32(dut.Information.DeviceID.Substring(dut.Information.DeviceID.Length - 1, 1));

                        // When the table exists, the loop below can overwrite the fallback motor
                        // number with a band index.
                        if (File.Exists(file))
                        {
                            string tiltID = dut.Information.DeviceID.Substring(dut.Information.DeviceID.Length - testParam.SuffixDigits, testParam.SuffixDigits);
                            List<string> allDeviceID = new List<string>();
                            allDeviceID.Clear();
                            // Checks sections band1 to band6 for an "array id" equal to the tilt
                            // ID, and the first matching band's number becomes MotoNum. For
                            // example, tilt ID "2" found under band3 gives MotoNum 3. Empty
                            // entries are skipped.
                            for (int j = 1; j < 7; j++)
                            {
                                string id = Global.ContentValue("band" + j.ToString(), "array id", file);
                                if (id != string.Empty)
                                {
                                    if (tiltID == id)
                                    {
                                        subunit.Information.MotoNum = j;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The fallback motor number from the DeviceID suffix stays in place
                            // when the table is missing.
                            CSLog.Output.WriteLine("Cannot find cRETv1 Tilt table: " + file + "! \r\nSo the Motor Number cannot be set correctly, please do not use factory command to drive cRETv1 units!");
                        }
                    }
                    else
                    {
                        // Other multi-single products cut the tilt ID as above but take the motor
                        // number from the subunit number.
                        subunit.Information.TiltID = subunit.Information.SubunitID.Substring(subunit.Information.SubunitID.Length - testParam.SuffixDigits, testParam.SuffixDigits).ToUpper();
                        // The motor number is the subunit number with every "t" removed. For
                        // example, "t2" gives 2. A value that is not numeric after removal makes
                        // Convert throw.
                        subunit.Information.MotoNum = Convert.ToInt32(dev.Subunits[i].SubunitNr.Replace("t", ""));
                    }
                 }
                else
                {
                    // Products that are not multi-single use the subunit number itself as the tilt
                    // ID.
                    subunit.Information.TiltID = dev.Subunits[i].SubunitNr;
                    subunit.Information.MotoNum = Convert.ToInt32(dev.Subunits[i].SubunitNr.Replace("t", ""));
                }

                // Single-RET subunits share the device address unchanged. The multi-RET overload
                // appends a subunit part instead.
                subunit.Information.SubAddress = dut.Information.Address.ToString();
                dut.Subunits.Add(subunit);
            }
            // Callers ignore this value.
            return 0;
        }

        /// <summary>
        /// Multi-RET overload: every subunit gets an ID, address and motor number derived from the
        /// device's subunit number, and no table or test-parameter lookup is done.
        /// </summary>
        private int AddSubunits(ref DUT dut, MRETDevice dev)
        {
            dut.Subunits.Clear();

            for (int i = 0; i < dev.Subunits.Count; i++)
            {
                Subunit subunit = new Subunit();
                // Unlike the single-RET case, each subunit ID is unique within the device. For
                // example, DeviceID "D1" and subunit "t2" give "D1.t2".
                subunit.Information.SubunitID = dut.Information.DeviceID + "." + dev.Subunits[i].SubunitNr;
                subunit.Information.SubunitNr = dev.Subunits[i].SubunitNr;
                subunit.Information.TiltID = dev.Subunits[i].SubunitNr;
                subunit.Information.Calibrated = false;
                subunit.Activated = true;
                subunit.Selected = true;

                // With address 5 and subunit "t2", SubAddress becomes "5.2".
                subunit.Information.SubAddress = dut.Information.Address.ToString() + "." + dev.Subunits[i].SubunitNr.Replace("t", "");
                // Same conversion as SubAddress: "t2" gives 2, and a value that is not numeric
                // after removing "t" makes Convert throw.
                subunit.Information.MotoNum = Convert.ToInt32(dev.Subunits[i].SubunitNr.Replace("t", ""));
                dut.Subunits.Add(subunit);
            }
            return 0;
        }

        /// <summary>
        /// Create a DUT list.
        /// </summary>
        private int CreateDUTable()
        {
            // Appends to _dutTable without clearing it. createNewTestPlan clears it first, so
            // calling this twice in a row would duplicate DUTs.
            foreach (Device device in DeviceTable.Devices)
            {
                // TMA devices are skipped and never become DUTs.
                if (device.DeviceType == enumDeviceType.enumTMADevice)
                {
                }
                else
                {
                    System.DateTime now = System.DateTime.Now;

                    // Device types other than MRET and SRET are still added below, but AddSubunits
                    // is never called for them.
                    DUT dut = InitDUT(device);

                    if (device.DeviceType == enumDeviceType.enumMRETDevice)
                    {
                        AddSubunits(ref dut, (MRETDevice)device);
                    }
                    else if (device.DeviceType == enumDeviceType.enumSRETDevice)
                    {
                        AddSubunits(ref dut, (SRETDevice)device);
                    }
                    // Every non-TMA device gets exactly one DUT, in DeviceTable order.
                    _dutTable.Add(dut);
                }
            }

            return 0;
        }

        /// <summary>
        /// Removes each listed DUT from the staging table. DUTs not present are ignored by
        /// List.Remove.
        /// </summary>
        private int RemoveDUTsFormDUTTable(IList<DUT> duts)
        {
            if (duts.Count > 0)
            {
                foreach (DUT dut in duts)
                {
                    _dutTable.Remove(dut);
                }
            }

            return 0;
        }

        /// <summary>
        /// Linear exact-match search, used to keep the multi-single group prefixes unique.
        /// </summary>
        private bool HasExsited(string id, List<string> IDList)
        {
            foreach (string str in IDList)
            {
                if (str == id) return true;
            }
            return false;
        }

        /// <summary>
        /// Collects upper-cased product types from the staging table. Distinct keeps the first
        /// occurrence of each, so the order follows the first DUT of each model. An empty table
        /// gives an empty list.
        /// </summary>
        private List<string> GetRetModelList()
        {
            List<string> retList = new List<string>();
            retList.Clear();
            foreach (DUT dut in _dutTable)
            {
                retList.Add(dut.Information.ProductType.ToUpper());
            }
            // Models that differ only in letter case collapse into one entry here, which matches
            // the upper-case comparison in CreateRETSystemList.
            return retList.Distinct().ToList();
        }

        /// <summary>
        /// Groups the staged DUTs into RETSystem objects per product model. It returns 1 when there
        /// are no DUTs and 0 otherwise. Every DUT whose model is listed is removed from _dutTable,
        /// so after a full pass the staging table is empty.
        /// </summary>
        private int CreateRETSystemList()
        {
            // Uses the field directly, so createNewTestPlan must have created the list first.
            _retSystemList.Clear();
            List<string> retModelList = GetRetModelList();
            // With no models nothing is built. createNewTestPlan ignores this return value.
            if (retModelList.Count == 0) return 1;
            foreach (string ret in retModelList)
            {
                // One parameter set per model is shared by every system built for that model.
                Global.GlobalSettings.TestParameters testParam = Global.GetTestParameter(ret);
                IList<DUT> duts = new List<DUT>();
                duts.Clear();
                foreach (DUT dut in _dutTable)
                {
                    // This is an exact match on the upper-cased product type. Matching DUTs are
                    // removed from _dutTable straight away.
                    if (dut.Information.ProductType.ToUpper() == ret)
                    {
                        duts.Add(dut);
                    }
                }
                // Removing right after collecting means each DUT is taken by exactly one model
                // pass.
                RemoveDUTsFormDUTTable(duts);
                if (duts.Count > 0)
                {
                    IList<DUT> SRET = new List<DUT>();
                    IList<DUT> SRET_Multi = new List<DUT>();
                    IList<DUT> MRET = new List<DUT>();
                    // DUTs are split on the Type string set by InitDUT. Types other than "SRET"
                    // and "MRET" fall through and get no system.
                    foreach (DUT dut in duts)
                    {
                        if (dut.Information.Type == "SRET")
                        {
                            if (testParam.IsMultiSingle)
                            {
                                SRET_Multi.Add(dut);
                            }
                            else
                            {
                                SRET.Add(dut);
                            }
                        }
                        else if (dut.Information.Type == "MRET")
                        {
                            MRET.Add(dut);
                        }
                    }
                    // Plain single RETs: one system per DUT, named by its DeviceID, which is the
                    // name GetSystem looks up.
                    if (SRET.Count > 0)
                    {
                        foreach (DUT dut in SRET)
                        {
                            try
                            {
                                // If SetupParameter or InitTestSequence throws, the exception is
                                // logged and this DUT's system is never added, because Add comes
                                // last.
                                RETSystem retSys = new RETSystem();
                                retSys.GroupName = dut.Information.DeviceID;
                                retSys.DUTs.Add(dut);
                                retSys.SetupParameter(testParam);
                                retSys.InitTestSequence();
                                _retSystemList.Add(retSys);
                            }
                            catch (Exception ex)
                            {
                                CSLog.Output.WriteLine(ex.Message);
                            }
                        }
                    }
                    if (SRET_Multi.Count > 0)
                    {
                        // Multi-single RETs are grouped by device ID with the last SuffixDigits
                        // characters removed. For example, "ABC1231" and "ABC1232" with
                        // SuffixDigits 1 both give "ABC123" and share one system.
                        List<string> SRETInformationList = new List<string>();
                        SRETInformationList.Clear();
                        foreach (DUT dut in SRET_Multi)
                        {
                            // An ID shorter than SuffixDigits makes Substring throw here, outside
                            // the try block below.
                            string rearInform = dut.Information.DeviceID.Substring(0, dut.Information.DeviceID.Length - testParam.SuffixDigits);
                            if (!HasExsited(rearInform, SRETInformationList))
                            {
                                SRETInformationList.Add(rearInform);
                            }
                        }
                        // One system is built per unique prefix, in the order the prefixes were
                        // first seen.
                        foreach (string rearInform in SRETInformationList)
                        {
                            try
                            {
                                RETSystem retSys = new RETSystem();
                                retSys.GroupName = rearInform;
                                // Membership is a substring test on the DeviceID, not a check that
                                // the ID starts with the prefix.
                                foreach (DUT dut in SRET_Multi)
                                {
                                    if (dut.Information.DeviceID.Contains(rearInform))
                                    {
                                        retSys.DUTs.Add(dut);
                                    }
                                }
                                // Parameters are applied after all members are added, so
                                // InitTestSequence sees the whole group.
                                retSys.SetupParameter(testParam);
                                retSys.InitTestSequence();
                                _retSystemList.Add(retSys);
                            }
                            catch (Exception ex)
                            {
                                CSLog.Output.WriteLine(ex.Message);
                            }
                        }
                    }
                    // Multi-RETs get one system per DUT, because their subunits already sit inside
                    // one device.
                    if (MRET.Count > 0)
                    {
                        foreach (DUT dut in MRET)
                        {
                            try
                            {
                                RETSystem retSys = new RETSystem();
                                retSys.GroupName = dut.Information.DeviceID;
                                retSys.DUTs.Add(dut);
                                retSys.SetupParameter(testParam);
                                retSys.InitTestSequence();
                                _retSystemList.Add(retSys);
                            }
                            catch (Exception ex)
                            {
                                CSLog.Output.WriteLine(ex.Message);
                            }
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Create and update the test plan after scanning for the connected RETs. After scanning the devices we can create a list for tilt testing
        /// </summary>
        /// <returns></returns>
        public override int createNewTestPlan()
        {
            // The poller is stopped for the scan and restarted only on the success path. When no
            // devices are found it stays stopped.
            CSLog.Output.LogTest.Init();
            CSLog.Output.LogTest.Info("Scan RET devices on AISG BUS, please wait ... this may take few minutes");
            AISGPoller.getSharedInstance().stop();   

            // Resets all plan state (systems, ID queue, active ID, staging table) so a rescan
            // starts from nothing.
            if (_retSystemList == null) _retSystemList = new List<RETSystem>();
            _retSystemList.Clear();
            AllSubunitIDList.Clear();
            ActivatedSubunitID = string.Empty;
            if (_dutTable == null) _dutTable = new List<DUT>();
            _dutTable.Clear();

            // The scan runs on the AISG thread pool as SharedScript.vendorScan with no arguments.
            // This thread waits on the shared flag.
            AISGTask vendorScanTask = new AISGTask();
            vendorScanTask.ClassName = typeof(TestTilt.SharedScript);
            vendorScanTask.MethodName = "vendorScan";
            vendorScanTask.Args = null;

            // The flag is reset before subscribing and enqueuing, so a completion arriving quickly
            // cannot be missed.
            taskCompleted = false;
            vendorScanTask.OnTaskComplete += new AISGTask.OnTaskCompleteDelegate(this.ScriptTask_Completed);
            AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(vendorScanTask);

            // Busy-waits while pumping UI messages. If the task never completes, this loop never
            // ends.
            while (!taskCompleted)
            {
                Application.DoEvents();
            }

            string strCaption = null;
            // Device count is read from DeviceTable after the scan task has finished.
            if (DeviceTable.Devices.Count == 0)
            {
                strCaption = "No devices were found. Please check your AISG connections.";
                MessageBox.Show(strCaption);
                CSLog.Output.LogTest.Error(strCaption);
                // Returns the logger's error count instead of 0, so callers can treat any non-zero
                // value as failure.
                return CSLog.Output.LogTest.GetErrorCount();
            }
            else
            {
                // Order matters: the DUTs must exist before grouping empties the staging table,
                // and the systems must exist before ReadAllInformation walks them.
                CreateDUTable();
                CreateRETSystemList();
                CSLog.Output.LogTest.Info("Getting information from devices, please wait...");
                // Reads tilt and field data for every subunit before polling resumes.
                ReadAllInformation();
                CSLog.Output.LogTest.Info("Get all devices information done.");
                CSLog.Output.LogTest.Done();
                AISGPoller.getSharedInstance().run();
                return 0;
            }
        }

        /// <summary>
        /// Update test plan
        /// </summary>
        /// <returns></returns>
        public int UpdateTestPlan()
        {
            return 0;
        }

        /// <summary>
        /// Returns the first subunit with the given ID, searching systems, DUTs and subunits in
        /// list order, or null. Single-RET subunits all share their DUT's DeviceID, so for those
        /// the first subunit of the device is returned.
        /// </summary>
        public Subunit GetSubunit(string SubunitID)
        {
            if (RETSystemList.Count > 0)
            {
                foreach (RETSystem retSys in RETSystemList)
                {
                    foreach (DUT dut in retSys.DUTs)
                    {
                        foreach (Subunit subunit in dut.Subunits)
                        {
                            if (subunit.Information.SubunitID == SubunitID)
                            {
                                return subunit;
                            }
                        }
                    }
                }
            }
            return null;
        }
        

        /// <summary>
        /// Looks up a system by GroupName: a DeviceID for plain SRET and MRET systems, or the
        /// shared ID prefix for multi-single groups. Returns null if none matches.
        /// </summary>
        public RETSystem GetSystem(string SystemGroupName)
        {
            if (RETSystemList.Count > 0)
            {
                foreach (RETSystem retSys in RETSystemList)
                {
                    if (retSys.GroupName == SystemGroupName)
                    {
                        return retSys;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first DUT with the given DeviceID across all systems, or null. DUTs that
        /// ended up in no system cannot be found.
        /// </summary>
        public DUT GetDUT(string DeviceID)
        {
            if (RETSystemList.Count > 0)
            {
                foreach (RETSystem retSys in RETSystemList)
                {
                    foreach (DUT dut in retSys.DUTs)
                    {
                        if (dut.Information.DeviceID == DeviceID)
                        {
                            return dut;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Queues SharedScript.UnlockFactoryMode for one device and waits for it through RunTask.
        /// The empty subunit string targets the device rather than a subunit.
        /// </summary>
        private void UnlockFactoryMode(RETSystem sys, string deviceID)
        {
            Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
            AISGTask unlockFactoryMode = new AISGTask();
            unlockFactoryMode.ClassName = typeof(TestTilt.SharedScript);
            unlockFactoryMode.MethodName = "UnlockFactoryMode";
            unlockFactoryMode.Args = new List<object>();
            unlockFactoryMode.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(sys, deviceID, "", testResult));
            // The handler is subscribed here because RunTask only resets the flag and enqueues. A
            // task passed to RunTask without this subscription would never end RunTask's wait.
            unlockFactoryMode.OnTaskComplete += new AISGTask.OnTaskCompleteDelegate(this.ScriptTask_Completed);
            RunTask(unlockFactoryMode);
        }

        /// <summary>
        /// Enqueues a task, waits for it, then checks the result carried in its first argument. A
        /// failure is only logged, so callers continue as if the task passed.
        /// </summary>
        private void RunTask(AISGTask task)
        {
            try
            {
                Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                CSLog.Output.LogTest.Init();
                // Resetting the flag must happen before enqueuing, for the same reason as in
                // createNewTestPlan.
                taskCompleted = false;
                AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(task);
                while (!taskCompleted)
                {
                    Application.DoEvents();
                }
                // Args[0] must be a ShareScriptArgs. Any other argument layout makes the cast
                // throw, and that exception is logged by the catch below.
                TestTilt.SharedScript.ShareScriptArgs e = (TestTilt.SharedScript.ShareScriptArgs)(task.Args[0]);
                // A non-Pass status is turned into an exception so that it reaches the same log
                // path as other errors.
                if (e.Result.status != Global.TestResult.enumTestStatus.Pass)
                {
                    throw new Exception("Task failed!");
                }
            }
            catch (Exception ex)
            {
                CSLog.Output.WriteLine(ex.Message);
            }
            finally
            {
                // Done runs on every path, matching the Init at the top of the try block.
                CSLog.Output.LogTest.Done();
            }
        }

        /// <summary>
        /// Queries every DUT of every system in order. COMMRET products first get factory-mode
        /// unlock, production date and PCBA serial number. Every subunit then gets a tilt read and
        /// three field reads. Each task is awaited before the next is queued. Task results are not
        /// checked here.
        /// </summary>
        private void ReadAllInformation()
        {
            try
            {
                foreach (RETSystem retSys in RETSystemList)
                {
                    Global.TestResult testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                    foreach (DUT dut in retSys.DUTs)
                    {
                        // The test also matches COMMRET1, so both COMMRET variants get the
                        // factory-mode reads.
                        if (dut.Information.ProductType.ToUpper().Contains("COMMRET"))
                        {
                            // Unlocking comes first, before the two factory reads that follow.
                            UnlockFactoryMode(retSys, dut.Information.DeviceID);

                            //get product date
                            testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                            // Uses the same reset, subscribe, enqueue and wait sequence as
                            // RunTask, but without the result check.
                            AISGTask getCRETProductionDate = new AISGTask();
                            getCRETProductionDate.ClassName = typeof(TestTilt.SharedScript);
                            getCRETProductionDate.MethodName = "GetCRETProductionDate";
                            getCRETProductionDate.Args = new List<object>();
                            getCRETProductionDate.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, string.Empty, testResult));
                            taskCompleted = false;
                            getCRETProductionDate.OnTaskComplete += new AISGTask.OnTaskCompleteDelegate(this.ScriptTask_Completed);
                            AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(getCRETProductionDate);
                            while (!taskCompleted)
                            {
                                Application.DoEvents();
                            }

                            //get PCBA SN
                            testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                            AISGTask getCRETPCBSN = new AISGTask();
                            getCRETPCBSN.ClassName = typeof(TestTilt.SharedScript);
                            getCRETPCBSN.MethodName = "GetCRETPCBSN";
                            getCRETPCBSN.Args = new List<object>();
                            getCRETPCBSN.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, string.Empty, testResult));
                            taskCompleted = false;
                            getCRETPCBSN.OnTaskComplete += new AISGTask.OnTaskCompleteDelegate(this.ScriptTask_Completed);
                            AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(getCRETPCBSN);
                            while (!taskCompleted)
                            {
                                Application.DoEvents();
                            }
                        }

                        foreach (Subunit subunit in dut.Subunits)
                        {
                            testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                            AISGTask getTilt = new AISGTask();
                            // SRET devices use SRETScript.getTilt. Every other type, in practice
                            // MRET, uses MRETScript.antennaGetTilt.
                            if (dut.Information.Type == "SRET")
                            {
                                getTilt.ClassName = typeof(TestTilt.SRETScript);
                                getTilt.MethodName = "getTilt";
                            }
                            else
                            {
                                getTilt.ClassName = typeof(TestTilt.MRETScript);
                                getTilt.MethodName = "antennaGetTilt";
                            }
                            getTilt.Args = new List<object>();
                            getTilt.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, testResult));
                            taskCompleted = false;
                            getTilt.OnTaskComplete += new AISGTask.OnTaskCompleteDelegate(this.ScriptTask_Completed);
                            AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(getTilt);
                            while (!taskCompleted)
                            {
                                Application.DoEvents();
                            }
                        }

                        // Runs only after all tilt reads for this DUT have finished.
                        foreach (Subunit subunit in dut.Subunits)
                        {
                            testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                            SolleNix.AISG.Fields.enumFieldNo[] fieldNoArray =
                                {   SolleNix.AISG.Fields.enumFieldNo.enumAntennaModel,
                                    SolleNix.AISG.Fields.enumFieldNo.enumMinSupportedTilt,
                                    SolleNix.AISG.Fields.enumFieldNo.enumMaxSupportedTilt
                                };

                            foreach (SolleNix.AISG.Fields.enumFieldNo fieldType in fieldNoArray)
                            {
                                testResult = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                                // The task arguments name only the system, device and subunit
                                // number, so the field to read is set on the subunit just before
                                // each task.
                                subunit.TargetFieldNo = fieldType;

                                AISGTask getDeviceData = new AISGTask();
                                if (dut.Information.Type == "SRET")
                                {
                                    getDeviceData.ClassName = typeof(TestTilt.SRETScript);
                                    getDeviceData.MethodName = "getDeviceData";
                                }
                                else
                                {
                                    getDeviceData.ClassName = typeof(TestTilt.MRETScript);
                                    getDeviceData.MethodName = "antennaGetDeviceData";
                                }
                                getDeviceData.Args = new List<object>();
                                getDeviceData.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, testResult));
                                taskCompleted = false;
                                getDeviceData.OnTaskComplete += new AISGTask.OnTaskCompleteDelegate(this.ScriptTask_Completed);
                                AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(getDeviceData);
                                while (!taskCompleted)
                                {
                                    Application.DoEvents();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // One exception stops all remaining reads for every system. It is logged and
                // createNewTestPlan still returns 0.
                CSLog.Output.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Perform the test, all functions that contains AISG communications should implement through the AISG thread pool.
        /// </summary>
        public void RunTest()
        {
            // Runs one movement task for each eligible subunit, system by system, waiting for each
            // before starting the next.
            foreach (RETSystem retSys in RETSystemList)
            {
                // Prepares the system's DUT states before its subunits are checked for
                // eligibility.
                retSys.SetupDUTsUnderTest();
                foreach (DUT dut in retSys.DUTs)
                {
                    foreach (Subunit subunit in dut.Subunits)
                    {
                        // A subunit is eligible only if it is activated, its DUT is
                        // ReadyForTesting or Moving, and its test parameters name a method.
                        if (subunit.Activated && (dut.ProcessingStatus == enumProcessingStatus.ReadyForTesting || dut.ProcessingStatus == enumProcessingStatus.Moving) && subunit.TestParam.MethodName != string.Empty)
                        {
                            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                            dut.MoveTiltTask = new AISGTask();
                            // Method names are matched case-insensitively. SETTILT picks the SRET
                            // or MRET script by DUT type, and the other three always use
                            // SharedScript.
                            switch (subunit.TestParam.MethodName.ToUpper())
                            {
                                case "FINDRANGE":
                                    dut.MoveTiltTask.ClassName = typeof(TestTilt.SharedScript);
                                    dut.MoveTiltTask.MethodName = "FindRange";
                                    dut.MoveTiltTask.Args = new List<object>();
                                    dut.MoveTiltTask.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, result));
                                    break;

                                case "SETPOSITION":
                                    dut.MoveTiltTask.ClassName = typeof(TestTilt.SharedScript);
                                    dut.MoveTiltTask.MethodName = "SetPosition";
                                    dut.MoveTiltTask.Args = new List<object>();
                                    dut.MoveTiltTask.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, result));
                                    break;

                                case "SETTILT":
                                    if (dut.Information.Type == "SRET")
                                    {
                                        dut.MoveTiltTask.ClassName = typeof(TestTilt.SRETScript);
                                        dut.MoveTiltTask.MethodName = "setTilt";
                                    }
                                    else
                                    {
                                        dut.MoveTiltTask.ClassName = typeof(TestTilt.MRETScript);
                                        dut.MoveTiltTask.MethodName = "antennaSetTilt";
                                    }
                                    dut.MoveTiltTask.Args = new List<object>();
                                    dut.MoveTiltTask.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, result));
                                    break;

                                case "FASTSETTILT":
                                    dut.MoveTiltTask.ClassName = typeof(TestTilt.SharedScript);
                                    dut.MoveTiltTask.MethodName = "FastSetTilt";
                                    dut.MoveTiltTask.Args = new List<object>();
                                    dut.MoveTiltTask.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, result));
                                    break;

                                // An unrecognised method name ends the whole RunTest, so every
                                // later subunit and system is skipped.
                                default:
                                    return;
                            }

                            // These waits use the DUT's own flag and handler rather than the
                            // document-level taskCompleted.
                            dut.taskCompleted = false;
                            dut.MoveTiltTask.OnTaskComplete += new AISGTask.OnTaskCompleteDelegate(dut.ScriptTask_Completed);
                            AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(dut.MoveTiltTask);
                            // Blocks until this DUT's task completes, pumping messages meanwhile.
                            while (!dut.taskCompleted)
                            {
                                Application.DoEvents();
                            }
                        }
                        // Pumps messages once per subunit, even when the subunit was not eligible.
                        Application.DoEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the queue with every selected subunit that still has movements left, in system,
        /// DUT and subunit order. Single-RET subunits share an ID, so one DUT can add the same ID
        /// several times.
        /// </summary>
        private void GetAllSubunitIDList()
        {
            AllSubunitIDList.Clear();
            foreach (RETSystem retSys in RETSystemList)
            {
                foreach (DUT dut in retSys.DUTs)
                {
                    foreach (Subunit subunit in dut.Subunits)
                    {
                        if (subunit.Selected && subunit.TestedMovements < subunit.TestParam.TotalMovements)
                        {
                            AllSubunitIDList.Add(subunit.Information.SubunitID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deactivates every DUT and subunit and puts every DUT into Stop, clearing the way for a
        /// single activation.
        /// </summary>
        private void DeactiveAllSubunits()
        {
            foreach (RETSystem retSys in RETSystemList)
            {
                foreach (DUT dut in retSys.DUTs)
                {
                    dut.Activated = false;
                    dut.ProcessingStatus = enumProcessingStatus.Stop;
                    foreach (Subunit subunit in dut.Subunits)
                    {
                        subunit.Activated = false;
                    }
                }
            }
        }

        /// <summary>
        /// Activates the first selected, unfinished subunit whose ID equals ActivatedSubunitID,
        /// activates its DUT and sets it to cool down. If the ID is empty or no subunit matches,
        /// nothing happens.
        /// </summary>
        private void ActiveOneSubunit()
        {
            if (string.IsNullOrEmpty(ActivatedSubunitID)) return;
            // The flag carries the break out of all three nested loops, so at most one subunit is
            // activated.
            bool actived = false;
            foreach (RETSystem retSys in RETSystemList)
            {
                foreach (DUT dut in retSys.DUTs)
                {
                    foreach (Subunit subunit in dut.Subunits)
                    {
                        if (subunit.Selected && subunit.Information.SubunitID == ActivatedSubunitID && subunit.TestedMovements < subunit.TestParam.TotalMovements)
                        {
                            subunit.Activated = true;
                            dut.Activated = true;
                            // The DUT starts in ColdDown, and MoveStartTime records when this
                            // activation happened.
                            dut.ProcessingStatus = enumProcessingStatus.ColdDown;
                            dut.MoveStartTime = DateTime.Now;
                            actived = true;
                            break;
                        }
                    }
                    if (actived)
                    {
                        break;
                    }
                }
                if (actived)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Finds the DUT owning the subunit with ActivatedSubunitID, whether or not that subunit is
        /// selected or activated. Returns null if no subunit matches.
        /// </summary>
        private DUT ActivatedDUT
        {
            get
            {
                foreach (RETSystem retSys in RETSystemList)
                {
                    foreach (DUT dut in retSys.DUTs)
                    {
                        foreach (Subunit subunit in dut.Subunits)
                        {
                            if (subunit.Information.SubunitID == ActivatedSubunitID)
                            {
                                return dut;
                            }
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Advances the one-by-one state machine by a single step. It refills the queue when empty
        /// and takes its head as the active ID. It then moves the active DUT on: ColdDown becomes
        /// ReadyForTesting when cool-down is done, and Stop either hands over to the next queued
        /// subunit or returns to ColdDown. Other states are left alone.
        /// </summary>
        private void SetOneSubunitUnderTest()
        {
            // The queue is only rebuilt when empty, so subunits that became finished or deselected
            // stay queued until their turn.
            if (AllSubunitIDList.Count == 0) GetAllSubunitIDList();
            // Nothing is left to test, so the active ID is cleared and no DUT is touched.
            if (AllSubunitIDList.Count == 0)
            {
                ActivatedSubunitID = string.Empty;
            }
            else
            {
                // The head of the queue is re-read on every call, so ActivatedSubunitID always
                // follows the queue.
                ActivatedSubunitID = AllSubunitIDList[0];
                // A new plan has no activated subunit yet: the head of the queue starts.
                if (!RETSystemList.Any(s => s.DUTs.Any(d => d.Subunits.Any(u => u.Activated))))
                    ActiveOneSubunit();
                // The queue holds only IDs of existing subunits, so a DUT is expected here.
                DUT dut = ActivatedDUT;
                switch (dut.ProcessingStatus)
                {
                    // Cool-down completion is polled on each call. Until CoolDownCompleted is true
                    // the DUT stays in ColdDown and RunTestOneByOne moves nothing.
                    case enumProcessingStatus.ColdDown:
                        {
                            if (dut.CoolDownCompleted)
                            {
                                dut.ProcessingStatus = enumProcessingStatus.ReadyForTesting;
                            }
                        }
                        break;
                    // Stop means the last movement ended. The end-position flag decides whether
                    // this subunit is finished or only needs another cool-down.
                    case enumProcessingStatus.Stop:
                        {
                            // At the end position the current subunit leaves the queue and the
                            // next one takes over. For example, queue [A, B] becomes [B], and B's
                            // DUT starts in ColdDown.
                            if (dut.MovedToEndPosition)
                            {
                                // Remove drops only the first matching ID, so a duplicated
                                // single-RET ID stays queued for another turn.
                                AllSubunitIDList.Remove(ActivatedSubunitID);
                                if (AllSubunitIDList.Count == 0) GetAllSubunitIDList();
                                // Everything is deactivated before the new head is activated, so
                                // only one subunit is active afterwards. If the refilled queue is
                                // empty, all subunits are left inactive.
                                DeactiveAllSubunits();
                                if (AllSubunitIDList.Count != 0)
                                {
                                    ActivatedSubunitID = AllSubunitIDList[0];
                                    // ActiveOneSubunit only activates the subunit if it is still
                                    // selected and unfinished. ActivatedDUT on the next line does
                                    // not check either condition.
                                    ActiveOneSubunit();
                                    DUT dut2 = ActivatedDUT;
                                    // MoveEndTime is stamped on the newly activated DUT here,
                                    // marking the start of its cool-down.
                                    dut2.ProcessingStatus = enumProcessingStatus.ColdDown;
                                    dut2.MoveEndTime = DateTime.Now;
                                }
                            }
                            else
                            {
                                // Not at the end position yet: the same subunit cools down again
                                // and then continues.
                                dut.ProcessingStatus = enumProcessingStatus.ColdDown;
                                dut.MoveEndTime = DateTime.Now;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Drives one step of the sequential test. It advances the state machine, then keeps moving
        /// each activated subunit until its TestedMovements count rises, or its DUT leaves the
        /// ReadyForTesting and Moving states, or no method is configured.
        /// </summary>
        public void RunTestOneByOne()
        {
            // The state machine runs first, so a DUT that just finished cool-down becomes
            // ReadyForTesting before the eligibility check below.
            SetOneSubunitUnderTest();
            foreach (RETSystem retSys in RETSystemList)
            {
                foreach (DUT dut in retSys.DUTs)
                {
                    foreach (Subunit subunit in dut.Subunits)
                    {
                        if (subunit.Activated)
                        {
                            // Snapshot of the movement count. The loop stops once the count has
                            // risen above it.
                            int TestedMovements = subunit.TestedMovements;
                            // The loop relies on the movement task raising TestedMovements or
                            // changing the DUT state. Without either, it keeps queuing tasks.
                            while ((subunit.TestedMovements - TestedMovements) <= 0)
                            {
                                // Leaving ReadyForTesting or Moving, for example by reaching Stop,
                                // ends the loop through the break below.
                                if ((dut.ProcessingStatus == enumProcessingStatus.ReadyForTesting || dut.ProcessingStatus == enumProcessingStatus.Moving) && subunit.TestParam.MethodName != string.Empty)
                                {
                                    Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                                    dut.MoveTiltTask = new AISGTask();
                                    switch (subunit.TestParam.MethodName.ToUpper())
                                    {
                                        case "FINDRANGE":
                                            dut.MoveTiltTask.ClassName = typeof(TestTilt.SharedScript);
                                            dut.MoveTiltTask.MethodName = "FindRange";
                                            dut.MoveTiltTask.Args = new List<object>();
                                            dut.MoveTiltTask.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, result));
                                            break;

                                        case "SETPOSITION":
                                            dut.MoveTiltTask.ClassName = typeof(TestTilt.SharedScript);
                                            dut.MoveTiltTask.MethodName = "SetPosition";
                                            dut.MoveTiltTask.Args = new List<object>();
                                            dut.MoveTiltTask.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, result));
                                            break;

                                        case "SETTILT":
                                            if (dut.Information.Type == "SRET")
                                            {
                                                dut.MoveTiltTask.ClassName = typeof(TestTilt.SRETScript);
                                                dut.MoveTiltTask.MethodName = "setTilt";
                                            }
                                            else
                                            {
                                                dut.MoveTiltTask.ClassName = typeof(TestTilt.MRETScript);
                                                dut.MoveTiltTask.MethodName = "antennaSetTilt";
                                            }
                                            dut.MoveTiltTask.Args = new List<object>();
                                            dut.MoveTiltTask.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, result));
                                            break;

                                        case "FASTSETTILT":
                                            dut.MoveTiltTask.ClassName = typeof(TestTilt.SharedScript);
                                            dut.MoveTiltTask.MethodName = "FastSetTilt";
                                            dut.MoveTiltTask.Args = new List<object>();
                                            dut.MoveTiltTask.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, result));
                                            break;

                                        default:
                                            // An unknown method name ends the whole call, as in
                                            // RunTest.
                                            return;
                                    }

                                    dut.taskCompleted = false;
                                    dut.MoveTiltTask.OnTaskComplete += new AISGTask.OnTaskCompleteDelegate(dut.ScriptTask_Completed);
                                    AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(dut.MoveTiltTask);
                                    while (!dut.taskCompleted)
                                    {
                                        Application.DoEvents();
                                    }                                   
                                }
                                else
                                {
                                    // Also exits when the method name is empty, so an unconfigured
                                    // subunit does not keep the loop spinning.
                                    break;
                                }
                               Application.DoEvents();                             
                               // A short pause between movement tasks. The unit is whatever
                               // Utils.sleep uses.
                               Utils.sleep(20);                              
                            }
                        }
                        Application.DoEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Issues one more movement task for every activated subunit whose DUT is still Moving,
        /// with the same method dispatch as RunTest. Each task is awaited, followed by a short
        /// pause.
        /// </summary>
        public void CompleteMoving()
        {
            foreach (RETSystem retSys in RETSystemList)
            {
                foreach (DUT dut in retSys.DUTs)
                {
                    foreach (Subunit subunit in dut.Subunits)
                    {
                        // Only DUTs in the Moving state are included, so idle, cooling or stopped
                        // DUTs are left alone.
                        if (subunit.Activated && dut.ProcessingStatus == enumProcessingStatus.Moving && subunit.TestParam.MethodName != string.Empty)
                        {
                            Global.TestResult result = new Global.TestResult(Global.TestResult.enumTestStatus.Pass);
                            dut.MoveTiltTask = new AISGTask();
                            switch (subunit.TestParam.MethodName.ToUpper())
                            {
                                case "FINDRANGE":
                                    dut.MoveTiltTask.ClassName = typeof(TestTilt.SharedScript);
                                    dut.MoveTiltTask.MethodName = "FindRange";
                                    dut.MoveTiltTask.Args = new List<object>();
                                    dut.MoveTiltTask.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, result));
                                    break;

                                case "SETPOSITION":
                                    dut.MoveTiltTask.ClassName = typeof(TestTilt.SharedScript);
                                    dut.MoveTiltTask.MethodName = "SetPosition";
                                    dut.MoveTiltTask.Args = new List<object>();
                                    dut.MoveTiltTask.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, result));
                                    break;

                                case "SETTILT":
                                    if (dut.Information.Type == "SRET")
                                    {
                                        dut.MoveTiltTask.ClassName = typeof(TestTilt.SRETScript);
                                        dut.MoveTiltTask.MethodName = "setTilt";
                                    }
                                    else
                                    {
                                        dut.MoveTiltTask.ClassName = typeof(TestTilt.MRETScript);
                                        dut.MoveTiltTask.MethodName = "antennaSetTilt";
                                    }
                                    dut.MoveTiltTask.Args = new List<object>();
                                    dut.MoveTiltTask.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, result));
                                    break;

                                case "FASTSETTILT":
                                    dut.MoveTiltTask.ClassName = typeof(TestTilt.SharedScript);
                                    dut.MoveTiltTask.MethodName = "FastSetTilt";
                                    dut.MoveTiltTask.Args = new List<object>();
                                    dut.MoveTiltTask.Args.Add(new TestTilt.SharedScript.ShareScriptArgs(retSys, dut.Information.DeviceID, subunit.Information.SubunitNr, result));
                                    break;

                                default:
                                    // An unknown method name ends the whole call, so any remaining
                                    // DUTs are not completed.
                                    return;
                            }

                            dut.taskCompleted = false;
                            dut.MoveTiltTask.OnTaskComplete += new AISGTask.OnTaskCompleteDelegate(dut.ScriptTask_Completed);
                            AISGThreadPool.getSharedAISGThreadPool().EnqueueTask(dut.MoveTiltTask);
                            while (!dut.taskCompleted)
                            {
                                Application.DoEvents();
                            }
                            Utils.sleep(20);
                        }
                        Application.DoEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Shared completion flag for document-level task waits, reset by each caller and set by
        /// ScriptTask_Completed. Movement waits use each DUT's own flag instead.
        /// </summary>
        public bool taskCompleted = false;
        /// <summary>
        /// ID of the subunit currently under one-by-one test. It is empty when the queue is empty
        /// or after createNewTestPlan.
        /// </summary>
        public string ActivatedSubunitID = string.Empty;
        /// <summary>
        /// Queue of subunit IDs still to test one by one. The head is the active subunit, and the
        /// list is refilled by GetAllSubunitIDList when it runs empty.
        /// </summary>
        public List<string> AllSubunitIDList = new List<string>();
        #endregion -- Function --
    }
}
