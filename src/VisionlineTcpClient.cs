/*
 * Sends commands to the encoder as CRLF-terminated lines in code page 1251 over the base class
 * stream. It then polls with status requests and reads each reply up to LF, ETX or end of stream.
 * While the result code stays Processing, it sleeps for the configured interval and polls again,
 * until it either gets another result code or runs out of cycles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Quirco.Common.DeviceIntergration.KeyCard;

namespace Torvitro.HMS.KeyLock.Visionline
{
    internal class VisionlineTcpClient : KeyCardDeviceTcpClient
    {
        private const string CommandSeparator = "\r\n";

        protected static Encoding Encoding = Encoding.GetEncoding(1251);

        private readonly VisionlineDevice _device;
        private readonly TimeSpan _waitProcessingTime;
        private readonly int _maxWaitCycleCount;

        private readonly string _encoderAddress;
        private readonly string _terminalAddress;

        public VisionlineTcpClient(VisionlineDevice device)
            : base(device.DeviceSettings.Server, device.DeviceSettings.Port)
        {
            _device = device;

            var settings = device.DeviceSettings;
            _waitProcessingTime = TimeSpan.FromMilliseconds(settings.WaitProcessingTime);
            _maxWaitCycleCount = settings.MaxWaitCycleCount;

            _encoderAddress = settings.Encoder;
            _terminalAddress = settings.TerminalAddress;
        }

        /// <summary>
        /// The loop test is count &lt;= max, so max + 1 polls happen before the timeout. With the
        /// defaults of 15 and 300 ms that is 16 polls and about 4.8 seconds of sleeping.
        /// </summary>
        public PmsPlusCommand SendCommandAndReceiveStatus(PmsPlusCommand command)
        {
            SendCommand(command);

            var statusLoopCount = 0;
            do
            {
                SendCommand(PmsPlusCommand.ReadStatus(_encoderAddress, _terminalAddress));
                var result = GetCommandFromStream(Stream);
                Log.TraceFormat("Command received: {0}", result.Body);

                if (result.GetDecimalParameter(PmsPlusPreamble.ResultCode) != (int) PmsPlusResultCode.Processing)
                    return result;

                Thread.Sleep(_waitProcessingTime);
                statusLoopCount++;
            } while (statusLoopCount <= _maxWaitCycleCount);

            throw new VisionlineDeviceException(_device, "Device read timeout");
        }

        internal static PmsPlusCommand GetCommandFromStream(System.IO.Stream stream)
        {
            var list = new List<byte>();
            var readComplete = false;

            while (!readComplete)
            {
                // The terminator byte is not kept, and a CR before LF is removed by the trims
                // below.
                var b = stream.ReadByte();
                if (b == -1 || // End Of stream
                    b == 0xA ||
                    b == 0x3)
                    readComplete = true;
                else
                    list.Add((byte) b);
            }

            var datagram = list.ToArray();
            var text = Encoding.GetString(datagram).TrimStart();
            LogData("String received", text);
            var result = PmsPlusCommand.Parse(text.Trim());
            LogData("Data received", result.Body);
            return result;
        }

        private void SendCommand(PmsPlusCommand command)
        {
            // Each command is one line ending in CRLF, encoded with the same code page used for
            // reading.
            var datagram = Encoding.GetBytes(command.Body + CommandSeparator);

            LogData("Sending command", command.Body);
            LogData("Sending datagram", datagram);

            Stream.Write(datagram, 0, datagram.Length);
        }
    }
}
