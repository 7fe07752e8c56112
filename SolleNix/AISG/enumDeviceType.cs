/*
 * Fixed numeric device-type codes; the values are not contiguous.
 */
namespace SolleNix.AISG
{
	public enum enumDeviceType
	{
		enumSRETDevice = 0x01,
		enumTMADevice = 0x02,
		enumMRETDevice = 0x11,
		enumASDDevice = 0x23,
		enumGLSDevice = 0x25,
		enumRAEDevice = 0x31,
	}
}
