/*
 * Computes the 16-bit HDLC frame check sequence with the reflected polynomial 0x8408, working out
 * each table entry on the fly instead of storing a table.
 */
using System;

namespace SolleNix.AISG
{
	static class Checksum
	{
		public const Int32 FCS_INITIAL = 0xFFFF;
		private const Int32 FCS_POLYNOMIAL = 0x8408;
		private const Int32 FCS_GOOD = 0xF0B8;

		public static Int32 fcs_table(Int32 b)
		{
			Int32 v = b & 0xFF;
			for (int n = 0; n < 8; n++) {
				if ((v & 1) == 1) {
					v = (v >> 1) ^ FCS_POLYNOMIAL;
				} else {
					v = (v >> 1);
				}
			}
			return v & FCS_INITIAL;
		}

		/// <summary>
		/// Run over a whole frame including its two FCS bytes; an intact frame leaves the residue
		/// FCS_GOOD.
		/// </summary>
		public static bool fcsCheck(Byte[] stream)
		{
			Int32 uFcs = FCS_INITIAL;
			for (int i = 0; i < stream.Length; i++) {
				uFcs = (uFcs >> 8) ^ fcs_table((uFcs ^ stream[i]) & 0xFF);
			}
			return uFcs == FCS_GOOD;
		}
	}
}
