using System;
using System.Globalization;

namespace Quirco.Common.DeviceIntergration
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Parses the text exactly in the given format as a UTC time: the same clock digits, Kind Utc.
        /// </summary>
        public static DateTime ParseUtcExact(string format, string text)
        {
            return DateTime.ParseExact(text, format, CultureInfo.InvariantCulture,
                                       DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }
    }
}
