/*
 * Serializable connection and polling settings for the encoder, with a factory for default values.
 */
using System;
using Quirco.Common.DeviceIntergration;

namespace Torvitro.HMS.KeyLock.Visionline
{
    [Serializable]
    public class VisionlineDeviceSettings : SerializableSettings
    {
        /// <summary>
        /// Builds a new instance on each read, so changing the result does not change later
        /// defaults.
        /// </summary>
        public static VisionlineDeviceSettings Default
        {
            get
            {
                return new VisionlineDeviceSettings
                {
                    Server = "127.0.0.1",
                    Port = 4000,
                    WaitProcessingTime = 300,
                    MaxWaitCycleCount = 15,
                    Encoder = "0",
                    TerminalAddress = string.Empty,
                };
            }
        }

        public string Server { get; set; }
        public int Port { get; set; }
        public int WaitProcessingTime { get; set; }
        public int MaxWaitCycleCount { get; set; }
        public string Encoder { get; set; }
        public string TerminalAddress { get; set; }

        public override string ToString()
        {
            return string.Format(
                "VisionlineDeviceSettings {{ Server = {0}, Port = {1}, WaitProcessingTime = {2}, MaxWaitCycleCount = {3}, Encoder = {4}, TerminalAddress = {5} }}",
                Server, Port, WaitProcessingTime, MaxWaitCycleCount, Encoder, TerminalAddress);
        }
    }
}
