/*
 * Serializable record keyed by Tilt_ID and Num, holding retracted and extended values, idle and
 * active temperature, voltage and current readings, encoder state before and after, and a result
 * string; it has no logic of its own.
 */
using System;
using System.Windows.Forms;

namespace Swap_Configuration
{
    [Serializable]
    public class TelemetryData
    {
        #region Members

        public string Tilt_ID { get; set; } = string.Empty;
        public int Num { get; set; } = 0;
        public uint Retracted { get; set; } = 0;
        public uint Extended { get; set; } = 0;

        /// <summary>
        /// Float readings start at -999f rather than 0, so a zero reading differs from an unset
        /// one.
        /// </summary>
        public float Idle_Temp { get; set; } = -999f;
        public float Idle_OrdVoltage { get; set; } = -999f;
        public float Idle_AISG1Voltage { get; set; } = -999f;
        public float Idle_Current { get; set; } = -999f;

        public float Active_Temp { get; set; } = -999f;
        public float Active_OrdVoltage { get; set; } = -999f;
        public float Active_AISG1Voltage { get; set; } = -999f;
        public float Active_Current { get; set; } = -999f;

        /// <summary>
        /// The same five encoder readings appear as Before and After pairs, all starting at 0.
        /// </summary>
        public uint Encoder_AbsolutePosition_Before { get; set; } = 0;
        public uint Encoder_RelativePosition_Before { get; set; } = 0;
        public uint Encoder_ZeroPositionReading_Before { get; set; } = 0;
        public uint Encoder_DirectionSetting_Before { get; set; } = 0;
        public uint Encoder_Status_Before { get; set; } = 0;
        public uint Encoder_AbsolutePosition_After { get; set; } = 0;
        public uint Encoder_RelativePosition_After { get; set; } = 0;
        public uint Encoder_ZeroPositionReading_After { get; set; } = 0;
        public uint Encoder_DirectionSetting_After { get; set; } = 0;
        public uint Encoder_Status_After { get; set; } = 0;

        /// <summary>
        /// Result starts as "Pass" until set otherwise.
        /// </summary>
        public string Result { get; set; } = "Pass";
        #endregion
    }
}
