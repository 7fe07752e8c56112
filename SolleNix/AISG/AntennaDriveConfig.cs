/*
 * Holds a band number and two ID strings, which start as zero and empty rather than null.
 */
using System.IO.Ports;

namespace SolleNix.AISG
{
    [System.Serializable]
    public class AntennaDriveConfig
    {
        public int Band_Num { get; set; } = 0;
        public string DriveRodID { get; set; } = string.Empty;
        public string Array_ID { get; set; } = string.Empty;

        public AntennaDriveConfig(){}
    }




}
