/*
 * Renders each public constant in the nested Settings class as text, one "name = value" line each,
 * found through reflection.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace SolleNix
{
    public class CS
    {
        public class Settings
        {
            public const bool TEST_BENCH_OFFLINE = true;
            public const AISG.enum3GPPRelease TEST_3GPP_RELEASE_NUMBER = AISG.enum3GPPRelease.Release_19;
        }
        public static string GetSettings()
        {
            string result = string.Empty;

            foreach (FieldInfo field in typeof(Settings).GetFields())
            {
                // GetRawConstantValue yields an enum constant's underlying number, not its member
                // name.
                result += field.Name.ToString() + " = " + field.GetRawConstantValue().ToString() + Environment.NewLine;
            }

            return result;
        }
    }
}
