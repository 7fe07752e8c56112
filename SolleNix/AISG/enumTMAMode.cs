/*
 * TMA operating mode, with -1 while it has not been determined.
 */
namespace SolleNix.AISG
{
	public enum enumTMAMode
	{
		enumUnknown = -1,
		enumAmplifier = 0,
		enumBypass = 1,
	}
}
