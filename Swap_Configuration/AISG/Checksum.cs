namespace Swap_Configuration.AISG
{   
        /// <summary>
        /// CRC-16 frame check sequence over the reflected polynomial, checked against the standard
        /// residue.
        /// </summary>
        static class Checksum
        {
            public const int FCS_INITIAL = 0xFFFF;
        /// <summary>
        /// F(x) = x^16 + x^12 + x^5 + 1
        /// </summary>
            private const int FCS_POLYNOMIAL = 0x8408;
            /// <summary>
            /// Check Constant
            /// </summary>
            private const int FCS_GOOD = 0xF0B8;

            /* reverse lookup table */
            public static int fcs_table(int b)
            {
                // Computes one table entry on the fly: shifts the low byte eight times instead of
                // using a stored table.
                int c = b & 0xFF;
                for (int i = 0; i < 8; i++)
                {
                    if ((c & 0x0001) == 1)
                    {
                        c = (c >> 1) ^ FCS_POLYNOMIAL;
                    }
                    else
                    {
                        c >>= 1;
                    }
                }
                return (c & FCS_INITIAL);
            }

            /* fcsCheck */
            /* calculates checksum over stream; it is used for both the Tx and Rx case */
            public static bool fcsCheck(byte[] stream)
            {
                // Register starts at all ones; each byte updates it from the low byte,
                // right-shifting.
                int cfcs = FCS_INITIAL;
                for (int i = 0; i < stream.Length; i++)
                {
                    int x1 = ((cfcs) >> 8) & 0xFF;
                    int x2 = (cfcs ^ (stream[i])) & 0xFF;
                    int x3 = fcs_table(x2);
                    int x4 = (x1 ^ x3);
                    cfcs = (x4 & FCS_INITIAL);
                }
                // The stream must include its two received FCS bytes; a correct frame then always
                // leaves the fixed residue 0xF0B8.
                return cfcs == FCS_GOOD;
            }
        }
}
