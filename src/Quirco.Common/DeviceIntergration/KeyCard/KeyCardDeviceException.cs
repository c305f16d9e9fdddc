using System;
using System.Linq;

namespace Quirco.Common.DeviceIntergration.KeyCard
{
    public class KeyCardDeviceException : Exception
    {
        /// <summary>
        /// The message holds the non-empty ones of the three, one a line.
        /// </summary>
        public KeyCardDeviceException(string deviceSettings, string description, string message)
            : base(string.Join(Environment.NewLine,
                               new[] {deviceSettings, description, message}.Where(s => !string.IsNullOrEmpty(s))))
        {
        }
    }
}
