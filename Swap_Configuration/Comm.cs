using Swap_Configuration;
using System.IO.Ports;
using System.Runtime.Serialization.Formatters.Binary;

namespace Swap_Configuration
{
    public enum enumProcessingStatus
    {
        Stop = 0,
        ReadyForTesting = 1,
        Moving = 2,
        ColdDown = 3,
    }
#if SWAP_AISG_COPY // out of the build: the program uses SolleNix.enumProtocolMode and the SolleNix.AISG enums

    public enum enumProtocolMode
    {
        enumDefault = 0,
        /// <summary>
        /// These values match enumDeviceType: 0x01 for single RET and 0x11 for multi RET.
        /// </summary>
        enumSingleRET = 0x01,
        enumMultiRET = 0x11,
        /// <summary>
        /// This value is decimal 30, not hex like the values above it.
        /// </summary>
        enumMulti_Single = 30
    }
}

namespace Swap_Configuration.AISG
{
    public enum enum3GPPRelease
    {
        Release_6 = 6,
        Release_7,
        Release_8,
        Release_9,
        Release_10,
        /// <summary>
        /// Release_11 is not defined, so casting 11 gives an unnamed value.
        /// </summary>
        Release_12 = 12,
    }

    public enum enumAISGVersion
    {
        enumAISG11 = 0x1,
        enumAISG20 = 0x2,
    }

    public enum enumDeviceType
    {
        enumSRETDevice = 0x01,
        enumTMADevice = 0x02,
        enumMRETDevice = 0x11,
    }
}
#else
}
#endif
