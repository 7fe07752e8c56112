using System;
using System.Reflection;

namespace SolleNix
{
    /// <summary>
    /// Version of this program, for the title bar.
    /// </summary>
    public static class AssemblyInfo
    {
        public static Version Version
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }
    }
}
