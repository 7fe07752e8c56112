using System;
using SolleNix.AISG;

namespace Swap_Configuration
{
    /// <summary>
    /// One motor (tilt) of a DUT under the tilt life test, with its test parameters and progress.
    /// </summary>
    [Serializable]
    public class Subunit
    {
        public SubunitInfo Information { get; set; } = new SubunitInfo();
        /// <summary>
        /// This subunit's copy of the test parameters; RETSystem.SetupParameter fills it.
        /// </summary>
        public Global.GlobalSettings.TestParameters TestParam { get; set; } = new Global.GlobalSettings.TestParameters();
        /// <summary>
        /// Field read or written by the next device data command.
        /// </summary>
        public Fields.enumFieldNo TargetFieldNo { get; set; }
        /// <summary>
        /// Outgoing message kept per subunit, so a busy poll can resend it.
        /// </summary>
        public AISGComm.aisg_msg_struct Msg_Out { get; set; } = new AISGComm.aisg_msg_struct();

        public bool Activated { get; set; } = false;
        public bool Selected { get; set; } = false;
        /// <summary>
        /// Target of the current move: a tilt or a sensor position, depending on the method.
        /// </summary>
        public uint TargetPosition { get; set; } = 0;
        /// <summary>
        /// STEP mode direction: true while stepping up to the maximum.
        /// </summary>
        public bool MoveToMax { get; set; } = false;
        public bool MovedToEndPosition { get; set; } = false;
        public int TestedMovements { get; set; } = 0;
        /// <summary>
        /// Lifetime motor jam retries last read from the device.
        /// </summary>
        public int MotorJamRetries { get; set; } = 0;
        /// <summary>
        /// AISG trace and movement counters of the failed move, copied into its test record.
        /// </summary>
        public string FailedAISGTrace { get; set; } = string.Empty;
        public string TemporaryMovementCouters { get; set; } = string.Empty;

        public int FailureCount { get; private set; } = 0;

        /// <summary>
        /// Counts one failed move; the failure text itself goes into the test record.
        /// </summary>
        public void UpdateFailure(string failure)
        {
            FailureCount++;
        }

        public void ResetFailures()
        {
            FailureCount = 0;
        }
    }
}
