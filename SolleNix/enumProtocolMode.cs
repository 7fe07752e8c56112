/*
 * Protocol mode codes; the single and multi RET values match those in enumDeviceType.
 */
namespace SolleNix
{
	public enum enumProtocolMode
	{
		enumDefault = 0x00,
		enumSingleRET = 0x01,
		enumMultiRET = 0x11,
		enumMulti_Single = 0x1E,
	}
}
