using System.Collections.Generic;

namespace SolleNix
{
    /// <summary>
    /// The DUTs found by the last scan; cleared before a rescan.
    /// </summary>
    public class DUTTable : List<DUT>
    {
    }
}
