/*
 * Coordinates one group of DUTs in a movement test: it holds the DUT list, the telemetry and test
 * record buffers, the force sensors and the test parameters, and it derives movement totals, the
 * failure budget and the overall status from the DUTs and their subunits. SetupParameter spreads
 * the configured movement count over the DUTs and then spreads each DUT's share over its subunits.
 * InitTestSequence clears the records and resets the per-DUT state. Each SetupDUTsUnderTest call
 * then advances the activated DUTs one step through ColdDown, ReadyForTesting and Stop, and in
 * multi-single mode hands the turn to another DUT in next, alternating or random order. Status
 * also depends on the shared Global.IsRunning flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Swap_Configuration
{


    [Serializable()]
    public class RETSystem
    {


        /// <summary>
        /// Public field that the DUTs property also exposes; both refer to the same list, so
        /// changes through either are seen by every total and status computed here.
        /// </summary>
        public IList<DUT> _duts = new List<DUT>();
        /// <summary>
        /// Main and temporary buffers for telemetry and test results; ClearAllRecord empties all
        /// four lists.
        /// </summary>
        private List<TelemetryData> _TelemetryRecords = new List<TelemetryData>();
        private List<TelemetryData> _tempTelemetryRecords = new List<TelemetryData>();
        private List<TestData> _TestRecords = new List<TestData>();
        private List<TestData> _TempTestRecords = new List<TestData>();

        private List<ForceSensor> _forceSensors = new List<ForceSensor>();


        /// <summary>
        /// Cache of DUT indices for random hand-over: RandomSequence fills it when empty, and
        /// GetRandomDUTIndex removes each DUT index as that DUT finishes its turn.
        /// </summary>
        private List<int> _randomSequence = new List<int>();


        private Global.GlobalSettings.TestParameters _testParameters = new Global.GlobalSettings.TestParameters();
        /// <summary>
        /// The field initializer has already created an empty list, so the null check and Clear
        /// leave a new instance with zero DUTs.
        /// </summary>
        public RETSystem()
        {
            if ((_duts == null))
            {
                this._duts = new List<DUT>();
            }

            this._duts.Clear();
        }

        public IList<DUT> DUTs
        {
            get
            {
                return _duts;
            }
            set
            {
                _duts = value;
            }
        }

        public List<TelemetryData> TelemetryRecords
        {
            get
            {
                return _TelemetryRecords;
            }
            set
            {
                _TelemetryRecords = value;
            }
        }

        public List<TelemetryData> TempTelemetryRecords
        {
            get
            {
                return _tempTelemetryRecords;
            }
            set
            {
                _tempTelemetryRecords = value;
            }
        }
        public List<TestData> TestRecords
        {
            get
            {
                return _TestRecords;
            }
            set
            {
                _TestRecords = value;
            }
        }

        public List<TestData> TempTestRecords
        {
            get
            {
                return _TempTestRecords;
            }
            set
            {
                _TempTestRecords = value;
            }
        }
        public List<ForceSensor> ForceSensors
        {
            get
            {
                return _forceSensors;
            }
            set
            {
                _forceSensors = value;
            }
        }

        /// <summary>
        /// Reports the first DUT's antenna model as the group's model; with no DUTs it returns the
        /// literal text "NULL", not a null reference.
        /// </summary>
        public string Ant_Model
        {
            get
            {
                if ((_duts.Count() > 0))
                {
                    return _duts[0].Ant_Model;
                }
                else
                {
                    return "NULL";
                }

            }
        }

        /// <summary>
        /// Takes the product type of the first DUT only, with the same "NULL" text when the list is
        /// empty.
        /// </summary>
        public string Ret_Model
        {
            get
            {
                if ((_duts.Count() > 0))
                {
                    return _duts[0].Information.ProductType;
                }
                else
                {
                    return "NULL";
                }

            }
        }
        public int DUT_Amount
        {
            get
            {
                return _duts.Count();
            }
        }
        /// <summary>
        /// Sums the per-subunit targets that SetupParameter assigns, so after splitting 10
        /// movements over three DUTs the result is 10 again as long as every DUT has at least one
        /// subunit.
        /// </summary>
        public int TotalMovements
        {
            get
            {
                int total = 0;
                foreach ( DUT dut in DUTs)
                {
                    foreach (Subunit subunit in dut.Subunits)
                    {
                        total = total + subunit.TestParam.TotalMovements;
                    }
                }
                return total;
            }
        }
        /// <summary>
        /// Tested movements are summed at DUT level, while TotalMovements above is summed from the
        /// subunits.
        /// </summary>
        public int TestedMovements
        {
            get
            {
                int total = 0;
                foreach (DUT dut in DUTs)
                {
                    total += dut.TestedMovements;
                }
                return total;
            }
        }
        public int EffectiveTotalMovements
        {
            get
            {
                int total = 0;
                foreach (DUT dut in DUTs)
                {
                    total += dut.EffectiveTotalMovements;
                }
                return total;
            }
        }
        public int EffectiveTestedMovements
        {
            get
            {
                int total = 0;
                foreach (DUT dut in DUTs)
                {
                    total += dut.EffectiveTestedMovements;
                }
                return total;
            }
        }
        /// <summary>
        /// A moving DUT counts as pending straight away. Otherwise unselected subunits are skipped.
        /// A selected subunit is pending while its tested count is below its target, and also after
        /// reaching the target until MovedToEndPosition is set. For example, a selected subunit at
        /// 5 of 5 movements that has not yet reached its end position still returns true.
        /// </summary>
        public bool HasDUTNeedToBeTested
        {
            get
            {
                if (this.OnMoving) return true;
                foreach (DUT dT in this.DUTs)
                {
                    foreach (Subunit subunit in dT.Subunits)
                    {
                        if (!subunit.Selected || subunit.TestedMovements >= subunit.TestParam.TotalMovements)
                        {
                            if (!subunit.Selected || subunit.MovedToEndPosition)
                            {
                                continue;
                            }
                            return true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Interleaves the first half of the DUT indices with the second half, with num being the
        /// count divided by two and rounded up. Five DUTs give num 3 and the order 0,3,1,4,2; four
        /// give 0,2,1,3. The Count check stops odd counts from adding index 5 past the end. The
        /// list is rebuilt on every read and is empty when there are no DUTs.
        /// </summary>
        public List<int> AlternatingSequence
        {
            get
            {
                List<int> list = new List<int>();
                int num = (int)Math.Floor((decimal)this.DUTs.Count / 2) + this.DUTs.Count % 2;
                for (int j = 0; j < num; j++)
                {
                    list.Add(j);
                    if (list.Count < this.DUTs.Count)
                    {
                        list.Add(j + num);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Fills the cache only when it is empty, with the indices of selected DUTs whose effective
        /// tested movements are below their total. After removals empty it, the next read rebuilds
        /// it from the current DUT state.
        /// </summary>
        public List<int> RandomSequence
        {
            get
            {
                if (this._randomSequence.Count == 0)
                {
                    for (int j = 0; j < this.DUTs.Count; j++)
                    {
                        if (this.DUTs[j].Selected && this.DUTs[j].EffectiveTestedMovements < this.DUTs[j].TotalMovements)
                        {
                            this._randomSequence.Add(j);
                        }
                    }
                }
                return this._randomSequence;
            }
            set
            {
                this._randomSequence = value;
            }
        }

        public string GroupName { get; set; }

        /// <summary>
        /// The checks run in order and the first match wins. Because &amp;&amp; binds tighter than
        /// ||, Fail comes first when StopOnFailure is set and any failure exists, or when failures
        /// exceed MaxFailureRecord. For example, with StopOnFailure off and 2000 effective
        /// movements the limit is 6, so 7 failures give Fail. Reaching the total gives Testing
        /// while the global run flag is set and Pass afterwards. Unfinished work with nothing
        /// selected gives Skip.
        /// </summary>
        public Global.TestResult.enumTestStatus TestingStatus
        {
            get
            {
                if (this.testParameters.StopOnFailure && this.FailureCount > 0 || this.FailureCount > this.MaxFailureRecord)
                {
                    return Global.TestResult.enumTestStatus.Fail;
                }
                if (this.TestedMovements >= this.TotalMovements && this.FailureCount <= this.MaxFailureRecord)
                {
                    if (Global.IsRunning)
                    {
                        return Global.TestResult.enumTestStatus.Testing;
                    }
                    return Global.TestResult.enumTestStatus.Pass;
                }
                if (this.TestedMovements < this.TotalMovements && !this.Selected)
                {
                    return Global.TestResult.enumTestStatus.Skip;
                }
                // With nothing tested and no run active, the group has not started. Otherwise the
                // status is Stop when the run has ended or when no DUT is still pending, and
                // Testing while work remains.
                if (this.TestedMovements == 0 && !Global.IsRunning)
                {
                    return Global.TestResult.enumTestStatus.Not_Test;
                }
                else
                {
                    if (!Global.IsRunning)
                    {
                        return Global.TestResult.enumTestStatus.Stop;

                    }
                    else
                    {
                        if (!this.HasDUTNeedToBeTested)
                        {
                            return Global.TestResult.enumTestStatus.Stop;
                        }
                        else
                        {
                            return Global.TestResult.enumTestStatus.Testing;
                        }
                    }
                }
            }
        }
        public Global.GlobalSettings.TestParameters testParameters
        {
            get
            {
                return _testParameters;
            }
            set
            {
                _testParameters = value;
            }
        }

        /// <summary>
        /// Divides the total movements evenly over the DUTs and gives one extra to the first DUTs
        /// in list order until the remainder runs out. It then splits each DUT's share over that
        /// DUT's subunits in the same way. For example, 10 movements over 3 DUTs give 4,3,3, and a
        /// share of 3 over two subunits gives 2,1. An empty DUT list or a DUT with no subunits
        /// makes the division throw DivideByZeroException.
        /// </summary>
        public void SetupParameter(Global.GlobalSettings.TestParameters _param)
        {
            _testParameters = _param;

            int remainder;
            int total = _testParameters.TotalMovements / this.DUTs.Count;

            remainder = _testParameters.TotalMovements % this.DUTs.Count;

            foreach (DUT dut in this.DUTs)
            {
               
                dut.TotalMovements = total;

                // StopOnFailure, TimeoutSec and CoolDownSec are written both to the DUT and,
                // below, to each subunit's TestParam, so both levels start from the same values.
                dut.StopOnFailure = _testParameters.StopOnFailure;
                if (remainder > 0)
                {
                    dut.TotalMovements += 1;
                    remainder -= 1;
                }
           

                dut.TimeoutSec = _testParameters.TimeoutSec;
                dut.CoolDownSec = _testParameters.CoolDownSec;

                int subunit_total = dut.TotalMovements / dut.Subunits.Count;
                int subunit_remainder = dut.TotalMovements % dut.Subunits.Count;

                foreach (Subunit subunit in dut.Subunits)
                {
                    // Copies every test setting onto each subunit's own parameter object; only
                    // TotalMovements differs per subunit.
                    subunit.TestParam.IsMultiSingle = _testParameters.IsMultiSingle;
                    subunit.TestParam.JamRetryEnable = _testParameters.JamRetryEnable;
                    subunit.TestParam.SuffixDigits = _testParameters.SuffixDigits;
                    subunit.TestParam.CoolDownSec = _testParameters.CoolDownSec;
                    subunit.TestParam.CustomMax = _testParameters.CustomMax;
                    subunit.TestParam.CustomMin = _testParameters.CustomMin;
                    subunit.TestParam.DriveMotorSpeed = _testParameters.DriveMotorSpeed;
                    subunit.TestParam.EndOfPosition = _testParameters.EndOfPosition;
                    subunit.TestParam.FastSetTiltSupport = _testParameters.FastSetTiltSupport;
                    subunit.TestParam.FindRangeSupport = _testParameters.FindRangeSupport;
                    subunit.TestParam.IndexMotorSpeed = _testParameters.IndexMotorSpeed;
                    subunit.TestParam.MethodName = _testParameters.MethodName;
                    subunit.TestParam.ProdName = _testParameters.ProdName;
                    subunit.TestParam.SetPositionSupport = _testParameters.SetPositionSupport;
                    subunit.TestParam.StopOnFailure = _testParameters.StopOnFailure;
                    subunit.TestParam.TimeoutSec = _testParameters.TimeoutSec;
                    subunit.TestParam.MovingRange = _testParameters.MovingRange;
                    subunit.TestParam.EndValue = _testParameters.EndValue;

                    subunit.TestParam.TotalMovements = subunit_total;
                    if (subunit_remainder > 0)
                    {
                        subunit.TestParam.TotalMovements += 1;
                        subunit_remainder -= 1;
                    }
                
                } 
            }
        }
   
        /// <summary>
        /// The getter is true if any DUT is selected. The setter writes the flag to every subunit
        /// of every DUT rather than to the DUT objects themselves.
        /// </summary>
        public bool Selected
        {
            get
            {
                foreach (DUT dut in this.DUTs)
                {
                    if (dut.Selected)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                foreach (DUT dut in this.DUTs)
                {
                    foreach (Subunit subunit in dut.Subunits)
                    {
                        subunit.Selected = value;
                    }
                }
            }
        }

        /// <summary>
        /// Failure budget: zero under StopOnFailure; otherwise 0.3% of effective movements above
        /// 1000 and 0.5% at or below, rounded to the nearest integer by Convert.ToInt32. The rate
        /// change means 1000 movements allow 5 failures while 1001 allow only 3.
        /// </summary>
        public int MaxFailureRecord
        {
            get
            {
                if (testParameters.StopOnFailure)
                {
                    return 0;
                }
                else
                {
                    if (EffectiveTotalMovements > 1000)
                    {
                        return Convert.ToInt32(EffectiveTotalMovements * 0.003);
                    }
                    else
                    {
                        return Convert.ToInt32(EffectiveTotalMovements * 0.005);
                    }
                }
            }
        }

        /// <summary>
        /// Sums failures over every subunit; ClearAllRecord resets these counts through
        /// ResetFailures.
        /// </summary>
        public int FailureCount
        {
            get
            {
                int total = 0;
                foreach (DUT dut in DUTs)
                {
                    foreach (Subunit subunit in dut.Subunits)
                    {
                        total = total + subunit.FailureCount;
                    }
                }
                return total;
            }
        }

        /// <summary>
        /// Builds a 15-column report row with fixed positions: group name, RET model and antenna
        /// model at 0 to 2, four empty columns, total and tested movements at 7 and 8, selection at
        /// 9, a constant "0" at 10, failure count and limit at 11 and 12, an empty column at 13 and
        /// status at 14.
        /// </summary>
        public string[] GetSysReportRowData()
        {
            string[] array = new string[15];
            int num = 0;
            array[num] = this.GroupName;
            num++;
            array[num] = this.Ret_Model;
            num++;
            array[num] = this.Ant_Model;
            num++;
            array[num] = "";
            num++;
            array[num] = "";
            num++;
            array[num] = "";
            num++;
            array[num] = "";
            num++;
            array[num] = this.TotalMovements.ToString();
            num++;
            array[num] = this.TestedMovements.ToString();
            num++;
            array[num] = this.Selected.ToString();
            num++;
            array[num] = "0";
            num++;
            array[num] = this.FailureCount.ToString();
            num++;
            array[num] = this.MaxFailureRecord.ToString();
            num++;
            array[num] = "";
            num++;
            array[num] = this.TestingStatus.ToString();
            return array;
        }

        /// <summary>
        /// Builds a 16-column row whose layout differs from the report row: an empty column at 9,
        /// selection at 10, an empty column at 11, "0" at 12, failures at 13, limit at 14 and
        /// status at 15. Each call re-evaluates TestingStatus, which can scan every subunit.
        /// </summary>
        public string[] GetSysRowData()
        {
            string[] array = new string[16];
            int num = 0;
            array[num] = this.GroupName;
            num++;
            array[num] = this.Ret_Model;
            num++;
            array[num] = this.Ant_Model;
            num++;
            array[num] = "";
            num++;
            array[num] = "";
            num++;
            array[num] = "";
            num++;
            array[num] = "";
            num++;
            array[num] = this.TotalMovements.ToString();
            num++;
            array[num] = this.TestedMovements.ToString();
            num++;
            array[num] = "";
            num++;
            array[num] = this.Selected.ToString();
            num++;
            array[num] = "";
            num++;
            array[num] = "0";
            num++;
            array[num] = this.FailureCount.ToString();
            num++;
            array[num] = this.MaxFailureRecord.ToString();
            num++;
            array[num] = this.TestingStatus.ToString();
            return array;
        }

        public bool OnMoving
        {
            get
            {
                foreach (DUT dut in this.DUTs)
                {
                    if (dut.OnMoving)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the first DUT that is activated, selected and in Stop status, or null when none
        /// matches.
        /// </summary>
        public DUT GetMoveEndDUT
        {
            get
            {
                foreach (DUT dut in this.DUTs)
                {
                    if (dut.Activated && dut.Selected && dut.ProcessingStatus == enumProcessingStatus.Stop)
                    {
                        return dut;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Linear search by ordinal string equality; when two DUTs share an ID, the first in list
        /// order is returned, and null is returned when none matches.
        /// </summary>
        public DUT GetDUTbyDeviceID(string DeviceID)
        {
            foreach (DUT dut in this.DUTs)
            {
                if (dut.Information.DeviceID == DeviceID)
                {
                    return dut;
                }
            }
            return null;
        }

        /// <summary>
        /// Reading this property changes state: an activated DUT that is no longer selected is
        /// deactivated while the list is built. SetupDUTsUnderTest uses this to drop deselected
        /// DUTs from the rotation.
        /// </summary>
        public List<string> ActivatedDUTIDList
        {
            get
            {
                List<string> list = new List<string>();
                list.Clear();
                foreach (DUT dT in this.DUTs)
                {
                    if (dT.Activated)
                    {
                        if (dT.Selected)
                        {
                            list.Add(dT.Information.DeviceID);
                        }
                        else
                        {
                            dT.Activated = false;
                        }
                    }
                }
                return list;
            }
        }

        public void ClearAllRecord()
        {
            this.TempTestRecords.Clear();
            this.TestRecords.Clear();
            this.TempTelemetryRecords.Clear();
            this.TelemetryRecords.Clear();
            foreach (DUT dut in this.DUTs)
            {
                foreach (Subunit subunit in dut.Subunits)
                {
                    subunit.ResetFailures();
                }
            }
        }
        /// <summary>
        /// Clears the records first, then returns each DUT to an inactive Stop state with its
        /// move-end time set to now, and resets each subunit's direction flag, activation and
        /// tested count. The random-order cache and each DUT's active subunit number are left as
        /// they are.
        /// </summary>
        public void InitTestSequence()
        {
            this.ClearAllRecord();
            foreach (DUT dut in this.DUTs)
            {
                dut.Activated = false;
                dut.MoveEndTime = DateTime.Now;
                dut.ProcessingStatus = enumProcessingStatus.Stop;
                foreach (Subunit subunit in dut.Subunits)
                {
                    subunit.MoveToMax = false;
                    subunit.Activated = false;
                    subunit.TestedMovements = 0;
                }
            }
        }

        /// <summary>
        /// One scheduling step. When no DUT is active, it starts either the first pending DUT
        /// (multi-single mode with more than one DUT) or every pending DUT. Otherwise it advances
        /// each active DUT: from ColdDown to ReadyForTesting once its cool-down has completed, and
        /// from Stop either to the next DUT or into a new cool-down. DUTs in any other status are
        /// left unchanged in this call.
        /// </summary>
        public void SetupDUTsUnderTest()
        {
            // Deselecting every subunit after a failure under StopOnFailure makes the
            // ActivatedDUTIDList read below deactivate all DUTs and return an empty list.
            if (this.testParameters.StopOnFailure && this.FailureCount > 0)
            {
                this.Selected = false;
            }
            List<string> activatedDUTIDList = this.ActivatedDUTIDList;
            if (activatedDUTIDList.Count == 0)
            {
                if (this.testParameters.IsMultiSingle && this.DUTs.Count > 1)
                {
                    foreach (DUT dut in this.DUTs)
                    {
                        dut.Activated = false;
                        dut.ProcessingStatus = enumProcessingStatus.Stop;
                    }

                    // Only the first pending DUT is started, with its MoveEndTime reset, so that a
                    // single DUT runs at a time.
                    foreach (DUT dut2 in this.DUTs)
                    {
                        if (dut2.HasSubunitNeedToBeTested)
                        {
                            dut2.Activated = true;
                            dut2.ProcessingStatus = enumProcessingStatus.ColdDown;
                            dut2.MoveEndTime = DateTime.Now;
                            dut2.SetupSubunitsUnderTest();
                            break;
                        }
                    }
                }
                else
                {
                    foreach (DUT dut3 in this.DUTs)
                    {
                        if (dut3.HasSubunitNeedToBeTested)
                        {
                            dut3.Activated = true;
                            dut3.ProcessingStatus = enumProcessingStatus.ColdDown;
                            dut3.SetupSubunitsUnderTest();
                        }
                        else
                        {
                            dut3.Activated = false;
                            dut3.ProcessingStatus = enumProcessingStatus.Stop;
                        }
                    }
                }
            }
            else
            {
                foreach (string text in activatedDUTIDList)
                {
                    DUT dut4 = this.GetDUTbyDeviceID(text);
                    switch (dut4.ProcessingStatus)
                    {
                        case enumProcessingStatus.ColdDown:
                            if (dut4.CoolDownCompleted)
                            {
                                dut4.ProcessingStatus = enumProcessingStatus.ReadyForTesting;
                            }
                            break;
                        case enumProcessingStatus.Stop:
                            if (dut4.MovedToEndPosition)
                            {
                                if (this.testParameters.IsMultiSingle && this.DUTs.Count > 1)
                                {
                                    int index;
                                    // Only for RET models whose name contains "COMMRET":
                                    // alternating order until half of the effective movements are
                                    // done, then random order. With 100 effective movements, the
                                    // switch happens once 50 are tested.
                                    if (this.Ret_Model.ToUpper().Contains("COMMRET"))
                                    {
                                        if (this.EffectiveTestedMovements >= this.EffectiveTotalMovements / 2)
                                        {
                                            index = this.GetRandomDUTIndex(dut4);
                                        }
                                        else
                                        {
                                            index = this.GetAlternatingDUTIndex(dut4);
                                        }
                                    }
                                    else
                                    {
                                        index = this.GetNextDUTIndex(dut4);
                                    }
                                    // The finished DUT is stopped before the chosen one is
                                    // started. When the index helpers fall back to the same DUT
                                    // because no other DUT is pending, that DUT is started again
                                    // only if it still has work.
                                    dut4.Activated = false;
                                    dut4.ProcessingStatus = enumProcessingStatus.Stop;
                                    if (index >= 0)
                                    {
                                        if (this.DUTs[index].HasSubunitNeedToBeTested)
                                        {
                                            this.DUTs[index].Activated = true;
                                            this.DUTs[index].ProcessingStatus = enumProcessingStatus.ColdDown;
                                            this.DUTs[index].MoveEndTime = DateTime.Now;
                                            this.DUTs[index].SetupSubunitsUnderTest();
                                            continue;
                                        }
                                        this.DUTs[index].Activated = false;
                                        this.DUTs[index].ProcessingStatus = enumProcessingStatus.Stop;
                                        continue;
                                    }
                                    continue;
                                }
                                else if (dut4.HasSubunitNeedToBeTested)
                                {
                                    dut4.Activated = true;
                                    dut4.MoveEndTime = DateTime.Now;
                                    dut4.ProcessingStatus = enumProcessingStatus.ColdDown;
                                    dut4.SetupSubunitsUnderTest();
                                    continue;
                                }
                                else
                                {
                                    dut4.Activated = false;
                                    dut4.ProcessingStatus = enumProcessingStatus.Stop;
                                    continue;
                                }
                            }
                            else
                            {
                                dut4.Activated = true;
                                dut4.ProcessingStatus = enumProcessingStatus.ColdDown;
                                dut4.MoveEndTime = DateTime.Now;
                                dut4.SetupSubunitsUnderTest();
                                continue;
                            }
                    }
                }
            }
        }


      
        /// <summary>
        /// Round-robin choice: search forward from the previous DUT, then wrap to the start, and
        /// finally fall back to the previous DUT itself, so a non-empty list never yields -1. For
        /// example, with 4 DUTs, previous index 2 and only DUT 0 pending, index 3 fails and the
        /// wrap returns 0. If the previous DUT is not found, the search starts as if it were index
        /// 0.
        /// </summary>
        private int GetNextDUTIndex(DUT PreViousActivatedDUT)
        {
            int preIndex = 0;
            int newIndex = -1;
            for (int i = 0; i < this.DUTs.Count; i++)
            {
                if (this.DUTs[i] == PreViousActivatedDUT)
                {
                    preIndex = i;
                    break;
                }
            }
            for (int j = preIndex + 1; j < this.DUTs.Count; j++)
            {
                if (this.DUTs[j].HasSubunitNeedToBeTested)
                {
                    newIndex = j;
                    break;
                }
            }
            if (newIndex < 0)
            {
                for (int k = 0; k < preIndex; k++)
                {
                    if (this.DUTs[k].HasSubunitNeedToBeTested)
                    {
                        newIndex = k;
                        break;
                    }
                }
            }
            if (newIndex < 0)
            {
                newIndex = preIndex;
            }
            return newIndex;
        }

        private int GetRandomDUTIndex(DUT PreViousActivatedDUT)
        {
            int PreIndex = 0;
            int NewIndex = -1;

            for (int i = 0; i < this.DUTs.Count; i++)
            {
                if (this.DUTs[i] == PreViousActivatedDUT)
                {
                    PreIndex = i;
                    break;
                }
            }

            // List<int>.Remove removes the first occurrence of the value, here the previous DUT's
            // index, not the entry at that position. Reading RandomSequence first refills the
            // cache if it is empty.
            this.RandomSequence.Remove(PreIndex);

            if (this.RandomSequence.Count > 0)
            {
                // Picks a uniformly random entry from the remaining candidates; Next's upper bound
                // is exclusive, so upperbound + 1 makes the last entry reachable. The chosen DUT
                // is not checked for pending work here; the caller does that.
                int upperbound = this.RandomSequence.Count - 1;
                Random random = new Random();
                int value = random.Next(0, upperbound + 1);
                NewIndex = this.RandomSequence[value];
            }
            
            if (NewIndex < 0)
            {
                NewIndex = PreIndex;
            }
            return NewIndex;
        }
        /// <summary>
        /// Locates the previous DUT in AlternatingSequence, then searches forward and wraps, in the
        /// same way as the round-robin helper. With 5 DUTs the order is 0,3,1,4,2, so after DUT 3
        /// the candidates are 1, 4, 2 and then 0. When the previous DUT is not found, dex stays -1
        /// and the forward search covers the whole sequence. AlternatingSequence is rebuilt on each
        /// access inside these loops.
        /// </summary>
        private int GetAlternatingDUTIndex(DUT PreViousActivatedDUT)
        {
            int PreIndex = 0;
            int NewIndex = -1;

            for (int i = 0; i < this.DUTs.Count; i++)
            {
                if (this.DUTs[i] == PreViousActivatedDUT)
                {
                    PreIndex = i;
                    break;
                }
            }


            int dex = -1;
            for (int i = 0; i < this.AlternatingSequence.Count; i++)
            {
                if (this.AlternatingSequence[i] == PreIndex)
                {
                    dex = i;
                    break;
                }
            }


            for (int i = dex + 1; i < this.AlternatingSequence.Count; i++)
            {
                if (this.DUTs[this.AlternatingSequence[i]].HasSubunitNeedToBeTested)
                {
                    NewIndex = this.AlternatingSequence[i];
                    break;
                }
            }
            if (NewIndex < 0)
            {
                for (int i = 0; i < dex; i++)
                {
                    if (this.DUTs[this.AlternatingSequence[i]].HasSubunitNeedToBeTested)
                    {
                        NewIndex = this.AlternatingSequence[i];
                        break;
                    }
                }
            }
            if (NewIndex < 0)
            {
                NewIndex = PreIndex;
            }
            return NewIndex;
        }

        /// <summary>
        /// Cycles the active subunit label through "t1", "t2" and so on, and wraps after the last
        /// subunit. An empty label or a single subunit always gives "t1"; with 3 subunits, "t3"
        /// becomes "t1". Text left after removing every "t" that is not a number makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        public void UpdateSubunitTestSequence(DUT dut)
        {
            int index;

            if (dut.ActiveSubunitNr == string.Empty) dut.ActiveSubunitNr = "t1";
            else
            {
                if (dut.Subunits.Count == 1) dut.ActiveSubunitNr = "t1";
                else
                {
                    index = Convert.ToInt32(dut.ActiveSubunitNr.ToLower().Replace("t", ""));
                    index += 1;
                    if (index > dut.Subunits.Count) index = 1;
                    dut.ActiveSubunitNr = "t" + index.ToString();
                }
            }  
        }
    }
}
