using System;
using System.Collections.Generic;
using System.Linq;
using SolleNix;
using SolleNix.AISG;

namespace Swap_Configuration
{
    /// <summary>
    /// One unit under the tilt life test: what was read from it, its motor subunits, and the state
    /// of the move in progress. The move state (ProcessingStatus, times, telemetry) is per unit, so
    /// only one of its subunits is moved at a time.
    /// </summary>
    [Serializable]
    public class DUT
    {
        public DeviceInfo Information { get; set; } = new DeviceInfo();
        public IList<Subunit> Subunits { get; set; } = new List<Subunit>();

        public enumProcessingStatus ProcessingStatus { get; set; } = enumProcessingStatus.Stop;
        /// <summary>
        /// Picked for the test by RETSystem (or TiltTestPlanDocument in one-by-one mode).
        /// </summary>
        public bool Activated { get; set; } = false;
        /// <summary>
        /// Set by the move scripts when the current target is the end position of the test.
        /// </summary>
        public bool MovedToEndPosition { get; set; } = false;
        public bool StopOnFailure { get; set; } = false;
        /// <summary>
        /// This unit's share of the system's movements; RETSystem.SetupParameter sets it.
        /// </summary>
        public int TotalMovements { get; set; } = 0;
        public int TimeoutSec { get; set; } = 180;
        public int CoolDownSec { get; set; } = 35;
        public DateTime MoveStartTime { get; set; } = DateTime.Now;
        public DateTime MoveEndTime { get; set; } = DateTime.Now;
        /// <summary>
        /// SubunitNr ("t1", "t2", ...) of the subunit SetupSubunitsUnderTest activated last.
        /// </summary>
        public string ActiveSubunitNr { get; set; } = string.Empty;
        /// <summary>
        /// Parameter bytes the scripts append to the next command.
        /// </summary>
        public byte[] DeliveryParam { get; set; } = new byte[0];

        public TelemetryItems IdleTelemetry { get; set; } = new TelemetryItems();
        public TelemetryItems ActiveTelemetry { get; set; } = new TelemetryItems();
        /// <summary>
        /// True while the active telemetry of the running move is still to be read.
        /// </summary>
        public bool MeasActiveTelemetry { get; set; } = false;
        public EncoderStatisticsItems EncoderBefore { get; set; } = new EncoderStatisticsItems();
        public EncoderStatisticsItems EncoderAfter { get; set; } = new EncoderStatisticsItems();

        /// <summary>
        /// The move task of this unit and its completion flag, set by ScriptTask_Completed.
        /// </summary>
        public AISGTask MoveTiltTask { get; set; }
        public bool taskCompleted = false;

        public void ScriptTask_Completed(AISGTask sender, AISGTask.ScriptTaskEventArgs e)
        {
            taskCompleted = true;
        }

        /// <summary>
        /// Antenna model read from the first subunit; empty before it is read.
        /// </summary>
        public string Ant_Model
        {
            get { return Subunits.Count > 0 ? Subunits[0].Information.AntennaModel : string.Empty; }
        }

        /// <summary>
        /// Selected while any of its subunits is selected.
        /// </summary>
        public bool Selected
        {
            get { return Subunits.Any(s => s.Selected); }
        }

        public bool OnMoving
        {
            get { return ProcessingStatus == enumProcessingStatus.Moving; }
        }

        /// <summary>
        /// Complete once CoolDownSec have passed since the last move ended.
        /// </summary>
        public bool CoolDownCompleted
        {
            get { return (DateTime.Now - MoveEndTime).TotalSeconds >= CoolDownSec; }
        }

        public int TestedMovements
        {
            get { return Subunits.Sum(s => s.TestedMovements); }
        }

        /// <summary>
        /// Movements of the selected subunits only.
        /// </summary>
        public int EffectiveTotalMovements
        {
            get { return Subunits.Where(s => s.Selected).Sum(s => s.TestParam.TotalMovements); }
        }

        public int EffectiveTestedMovements
        {
            get { return Subunits.Where(s => s.Selected).Sum(s => s.TestedMovements); }
        }

        /// <summary>
        /// A selected subunit still has movements left, or has done them but not yet ended at its
        /// end position (the same rule as RETSystem.HasDUTNeedToBeTested).
        /// </summary>
        public bool HasSubunitNeedToBeTested
        {
            get { return Subunits.Any(NeedsTest); }
        }

        private static bool NeedsTest(Subunit subunit)
        {
            return subunit.Selected && (subunit.TestedMovements < subunit.TestParam.TotalMovements || !subunit.MovedToEndPosition);
        }

        /// <summary>
        /// Activates the one subunit to move next. The active subunit keeps moving until it reaches
        /// its end position; then the next subunit in order (wrapping round) that needs testing
        /// takes over. With none left, every subunit is deactivated.
        /// </summary>
        public void SetupSubunitsUnderTest()
        {
            int active = -1;
            for (int i = 0; i < Subunits.Count; i++)
            {
                if (Subunits[i].Information.SubunitNr == ActiveSubunitNr) active = i;
                Subunits[i].Activated = false;
            }
            if (active >= 0 && Subunits[active].Selected && !Subunits[active].MovedToEndPosition)
            {
                Subunits[active].Activated = true;
                return;
            }
            for (int n = 1; n <= Subunits.Count; n++)
            {
                Subunit next = Subunits[(active + n) % Subunits.Count];
                if (NeedsTest(next))
                {
                    next.Activated = true;
                    ActiveSubunitNr = next.Information.SubunitNr;
                    return;
                }
            }
        }

        /// <summary>
        /// Modes not listed map to "Default".
        /// </summary>
        public string ConvertProtocolMode2String(enumProtocolMode mode)
        {
            switch (mode)
            {
                case enumProtocolMode.enumMultiRET:
                    return "Multi RET";
                case enumProtocolMode.enumSingleRET:
                    return "Single RET";
                case enumProtocolMode.enumMulti_Single:
                    return "Multi-Single";
                default:
                    return "Default";
            }
        }
    }
}
