// A stand-in for the key-card encoder, a device that can't be had here. It answers the text
// protocol over TCP as the module expects of the device, keeping the last issued card in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace VisionlineEncoder
{
    public static class Program
    {
        private static readonly Queue<string> Replies = new Queue<string>();
        private static string _card;
        private static int _serial;

        /// <summary>
        /// Serves one connection after another on 127.0.0.1 until it is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var encoding = Encoding.GetEncoding(1251);
            var port = args.Length > 0 ? int.Parse(args[0]) : 4000;
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Encoder stand-in listening on 127.0.0.1:{0}", port);

            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, encoding);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        Console.WriteLine("<- {0}", line);
                        var reply = Answer(ParseFields(line));
                        if (reply == null)
                            continue;
                        Console.WriteLine("-> {0}", reply);
                        var datagram = encoding.GetBytes(reply + "\r\n");
                        stream.Write(datagram, 0, datagram.Length);
                    }
                }
            }
        }

        /// <summary>
        /// A command gets no line of its own: its result is answered by the second status request
        /// after it, the first being told that the encoder is processing.
        /// </summary>
        private static string Answer(Dictionary<string, string> fields)
        {
            string command;
            fields.TryGetValue("CC", out command);
            switch (command)
            {
                case "A":
                    Pend(IssueCard(fields));
                    return null;
                case "B":
                    Pend(_card == null ? "RC41;ETNo card in the encoder;" : "RC0;" + _card);
                    return null;
                case "C":
                    return Replies.Count > 0 ? Replies.Dequeue() : "RC0;";
                default:
                    return null;
            }
        }

        private static void Pend(string result)
        {
            Replies.Clear();
            Replies.Enqueue("RC4;");
            Replies.Enqueue(result);
        }

        private static string IssueCard(Dictionary<string, string> fields)
        {
            string room;
            if (!fields.TryGetValue("GR", out room) || room.Length == 0)
                return "RC10061;ETThe guest room is missing;";

            var card = new StringBuilder();
            foreach (var key in new[] {"GR", "CI", "CO", "US"})
            {
                string value;
                if (fields.TryGetValue(key, out value))
                    card.AppendFormat("{0}{1};", key, value);
            }
            _card = card.ToString();
            _serial++;
            return string.Format("RC0;SR{0};", _serial);
        }

        /// <summary>
        /// Splits a line into its XXvalue; fields, keeping the values escaped as they came.
        /// </summary>
        private static Dictionary<string, string> ParseFields(string line)
        {
            var fields = new Dictionary<string, string>();
            var field = new StringBuilder();
            for (var i = 0; i < line.Length; i++)
            {
                if (line[i] == '\\' && i + 1 < line.Length)
                {
                    field.Append(line[i]).Append(line[++i]);
                }
                else if (line[i] == ';')
                {
                    if (field.Length >= 2)
                        fields[field.ToString(0, 2)] = field.ToString(2, field.Length - 2);
                    field.Clear();
                }
                else
                {
                    field.Append(line[i]);
                }
            }
            return fields;
        }
    }
}
