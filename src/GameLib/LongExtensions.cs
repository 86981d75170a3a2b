using System;
using System.Globalization;

namespace GameLib.GenericTypesExtensions
{
    /// <summary>
    /// Size text for byte counts, as the launcher screen shows them ("0B", "512B", "1.5KB", "2.25MB").
    /// </summary>
    public static class LongExtensions
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Divides by 1024 until the value fits its unit, rounded to the given number of decimals.
        /// </summary>
        public static string Convert(this long bytes, int decimals)
        {
            double value = bytes;
            int unit = 0;
            while (Math.Abs(value) >= 1024 && unit < Units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return Math.Round(value, decimals).ToString(CultureInfo.InvariantCulture) + Units[unit];
        }
    }
}
