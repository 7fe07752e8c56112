/*
 * Each member's value equals its release number, with Unknow as 0; AISGPoller reconnects devices
 * as Release_19.
 */
namespace SolleNix.AISG
{
	public enum enum3GPPRelease
	{
		Unknow = 0,
		Release_6 = 6,
		Release_7 = 7,
		Release_8 = 8,
		Release_9 = 9,
		Release_10 = 10,
		Release_11 = 11,
		Release_12 = 12,
		Release_13 = 13,
		Release_14 = 14,
		Release_15 = 15,
		Release_16 = 16,
		Release_17 = 17,
		Release_18 = 18,
		Release_19 = 19,
	}
}
