/*
 * A scripted TCP peer for tests. The constructor starts listening on a free loopback port and runs
 * Serve on a background task. The test points the device at Port, drives it, then calls
 * ReceivedLines, which first waits for Serve to end. Only lines beginning "CCC;" are answered,
 * with the constructor's replies in their given order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Torvitro.HMS.KeyLock.Visionline.Tests
{
    /// <summary>
    /// Serves one connection on 127.0.0.1: records each line it receives and answers each status
    /// request with the next of the given replies, closing the connection when they run out.
    /// </summary>
    internal sealed class FakeEncoder
    {
        private readonly Encoding _encoding = Encoding.GetEncoding(1251);
        /// <summary>
        /// Port 0 lets the system choose a free port, read back through Port.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Queue<string> _replies;
        private readonly List<string> _lines = new List<string>();
        private readonly Task _serving;

        public FakeEncoder(params string[] replies)
        {
            _replies = new Queue<string>(replies);
            _listener.Start();
            _serving = Task.Run(Serve);
        }

        /// <summary>
        /// Code page 1251 is unavailable on .NET Core until this provider is registered;
        /// registering at module load lets the _encoding initializer succeed.
        /// </summary>
        [ModuleInitializer]
        internal static void RegisterCodePages()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public int Port
        {
            get { return ((IPEndPoint) _listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// The lines received, once the device has closed the connection.
        /// </summary>
        public List<string> ReceivedLines()
        {
            // Fails if the connection isn't closed within ten seconds; the wait also orders this
            // read of _lines after Serve's writes.
            Assert.True(_serving.Wait(TimeSpan.FromSeconds(10)));
            return _lines;
        }

        private void Serve()
        {
            using (var client = _listener.AcceptTcpClient())
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, _encoding);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    _lines.Add(line);
                    if (!line.StartsWith("CCC;"))
                        continue;
                    // With no reply left the loop ends and the connection closes, so a status
                    // request past the script sees the peer hang up.
                    if (_replies.Count == 0)
                        break;
                    var datagram = _encoding.GetBytes(_replies.Dequeue() + "\r\n");
                    stream.Write(datagram, 0, datagram.Length);
                }
            }
            _listener.Stop();
        }
    }
}
