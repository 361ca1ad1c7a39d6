using System;
using System.Linq;

namespace ViManager.utilities
{
    public static class Common
    {
        /// <summary>
        /// The digits of the text read as one number ("PT5S" gives 5); 0 when there are none or
        /// they do not fit an int.
        /// </summary>
        public static int GetDigits(string text)
        {
            int number;
            int.TryParse(new string((text ?? string.Empty).Where(char.IsDigit).ToArray()), out number);
            return number;
        }

        /// <summary>
        /// The version that the text's digits and dots spell: "V2.1.0" gives 2.1.0 and "5" gives
        /// 5.0; text that holds no version gives 0.0.0.
        /// </summary>
        public static Version GetFwVersion(string text)
        {
            string version = new string((text ?? string.Empty).Where(c => char.IsDigit(c) || c == '.').ToArray()).Trim('.');
            if (!version.Contains("."))
            {
                version += ".0";
            }
            Version fwVersion;
            return Version.TryParse(version, out fwVersion) ? fwVersion : new Version(0, 0, 0);
        }
    }
}
