namespace SolleNix.Scripts
{
    /// <summary>
    /// GLS procedure codes, sent as the EP byte by GLSScript.
    /// </summary>
    public enum Function
    {
        GLS_CLEAR_ACTIVE_ALARMS = 0x77,
        GLS_GET_ALARM_STATUS = 0x78,
        GLS_GET_SUPPORTED_FUNCTIONS = 0x7A,
        GLS_SET_COORDINATE = 0xAA,
        GLS_GET_COORDINATE = 0xAB,
        GLS_SET_ALTITUDE = 0xAC,
        GLS_GET_ALTITUDE = 0xAD,

        /// <summary>
        /// Not sent by any command; only has to differ from the codes above.
        /// </summary>
        GLS_UNSOLICITED_MT_MESSAGES = 0xAE,
    }
}
