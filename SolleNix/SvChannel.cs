/*
 * Pairs a byte SVID with a double value; as a struct it is copied on assignment.
 */
namespace SolleNix
{
	public struct SvChannel
	{
		public byte SVID;
		public double Value;
	}
}
