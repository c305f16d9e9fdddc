/*
 * Base for a device protocol client over TCP: the constructor connects at once, subclasses
 * exchange data through Stream, and the static LogData helpers trace what is sent or received at
 * trace level.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Common.Logging;

namespace Quirco.Common.DeviceIntergration.KeyCard
{
    /// <summary>
    /// A TCP connection to a key-card device, opened by the constructor and closed by Dispose.
    /// </summary>
    public abstract class KeyCardDeviceTcpClient : IDisposable
    {
        protected static readonly ILog Log = LogManager.GetLogger(typeof (KeyCardDeviceTcpClient));

        private readonly TcpClient _client;

        protected KeyCardDeviceTcpClient(string server, int port)
        {
            // Connecting in the constructor means that a server which can't be reached throws
            // before any object exists.
            _client = new TcpClient(server, port);
        }

        protected Stream Stream
        {
            get { return _client.GetStream(); }
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        protected static void LogData(string caption, string text)
        {
            Log.TraceFormat("{0}: {1}", caption, text);
        }

        protected static void LogData(string caption, byte[] data)
        {
            // Bytes are logged as dash-separated hex, e.g. 0x52 0x43 gives 52-43.
            Log.TraceFormat("{0}: {1}", caption, BitConverter.ToString(data));
        }
    }
}
