using System;

namespace Swap_Configuration
{
    /// <summary>
    /// One test record: the result of one move of one subunit.
    /// </summary>
    [Serializable]
    public class TestData
    {
        public string Tilt_ID { get; set; } = string.Empty;
        public int Num { get; set; } = 0;
        public DateTime RecordTime { get; set; } = DateTime.Now;
        public string ChamberTemp { get; set; } = string.Empty;
        public string RETInternalTemp { get; set; } = string.Empty;
        public string Method { get; set; } = string.Empty;
        public uint TargetPosition { get; set; } = 0;
        public uint ActualPosition { get; set; } = 0;
        public int JamRetries_Before { get; set; } = 0;
        public int JamRetries_After { get; set; } = 0;
        public string FailureCode { get; set; } = string.Empty;
        public string Result { get; set; } = string.Empty;
        public string AISGTrace { get; set; } = string.Empty;
        public string TemporaryMovementCounters { get; set; } = string.Empty;
    }

    /// <summary>
    /// A force sensor record of a RET system; nothing fills the list yet.
    /// </summary>
    [Serializable]
    public class ForceSensor
    {
    }
}
