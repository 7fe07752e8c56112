namespace SolleNix.AISG
{
	/// <summary>
	/// Frame types of AISGComm.aisg_msg_struct.frameType. The two names of each value come from
	/// different callers.
	/// </summary>
	public enum enumFrameType
	{
		enumTypeI = 0x00,
		i_type = 0x00,
		enumTypeRR = 0x01,
		rr_type = 0x01,

		/// <summary>
		/// Disconnected mode: the device has dropped the link.
		/// </summary>
		enumTypeFRMR = 0x0F,
		disc_cmd_type = 0x0F,
	}
}
