/*
 * Builds and parses semicolon-terminated text commands, where each field is a two-character
 * preamble followed by a value, and backslashes and semicolons in values are escaped with a
 * backslash. Factory methods start from an empty Body and append escaped fields in a fixed order,
 * while Parse wraps received text as it is. Every change to Body swaps in a new lazily built
 * dictionary from preamble to raw value. The typed getters read that dictionary and decode the
 * values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Common.Logging;
using Quirco.Common.DeviceIntergration;
using Quirco.Common.DeviceIntergration.KeyCard;

namespace Torvitro.HMS.KeyLock.Visionline
{
    public class PmsPlusCommand
    {
        /// <summary>
        /// Twelve digits down to the minute with no seconds, used both when writing and when
        /// parsing date fields.
        /// </summary>
        private const string DateTimeFormat = "yyyyMMddHHmm";

        private static readonly ILog Logger = LogManager.GetLogger(typeof (PmsPlusCommand));

        /// <summary>
        /// Matches lazily up to the first semicolon preceded by an even number of backslashes, so
        /// for GRa\;b; the content is GRa\;b and for GRx\\; it is GRx\\.
        /// </summary>
        private static readonly Regex FieldPattern = new Regex(@"(?<content>.*?(?<!\\)(?:\\\\)*);", RegexOptions.Compiled);
        private string _body;
        /// <summary>
        /// Lazy, so the regex runs only when Data is first read after a Body change.
        /// </summary>
        private Lazy<Dictionary<string, string>> _data;

        /// <summary>
        /// Every built command starts with the CC field, then EA and TA only when those addresses
        /// are not blank.
        /// </summary>
        private PmsPlusCommand(string commandCode, string encoderAddress, string terminalAddress)
            : this(string.Empty)
        {
            AddAsciiParameter(PmsPlusPreamble.Command, commandCode);

            if (!string.IsNullOrWhiteSpace(encoderAddress))
                AddAsciiParameter(PmsPlusPreamble.EncoderAddress, encoderAddress);
            if (!string.IsNullOrWhiteSpace(terminalAddress))
                AddAsciiParameter(PmsPlusPreamble.TerminalAddress, terminalAddress);
        }

        private PmsPlusCommand(string body)
        {
            Body = body;
            ReinitializeData();
        }

        public string Body
        {
            get { return _body; }
            private set
            {
                _body = value;
                ReinitializeData();
            }
        }

        public Dictionary<string, string> Data
        {
            get { return _data.Value; }
        }

        public static PmsPlusCommand Parse(string text)
        {
            return new PmsPlusCommand(text);
        }

        public static PmsPlusCommand ReadStatus(string encoderAddress, string terminalAddress)
        {
            return new PmsPlusCommand(PmsPlusCommandCode.ReadStatus, encoderAddress, terminalAddress);
        }

        public static PmsPlusCommand ReadCard(string encoderAddress, string terminalAddress)
        {
            return new PmsPlusCommand(PmsPlusCommandCode.ReadCard, encoderAddress, terminalAddress);
        }

        /// <summary>
        /// DateTimeTo must have a value or .Value throws. Fields follow CC, EA and TA in the order
        /// IO, CO, GR, CR, CI, US, SR, JR, AM, and access areas are joined with commas, so areas A
        /// and B give CRA,B;. JR=1 is added only in Override mode.
        /// </summary>
        public static PmsPlusCommand WriteCard(string encoderAddress, string terminalAddress, string operatorId, KeyCardInfo card, CardCreationMode mode)
        {
            var command = new PmsPlusCommand(PmsPlusCommandCode.IssueCard, encoderAddress, terminalAddress);
            if (!string.IsNullOrWhiteSpace(operatorId))
                command.AddAsciiParameter(PmsPlusPreamble.IssueOperatorId, operatorId);

            command.AddDateTimeParameter(PmsPlusPreamble.CheckoutTime, card.DateTimeTo.Value)
                   .AddAsciiParameter(PmsPlusPreamble.GuestRoom, card.RoomNo);

            if (card.AccessAreas != null && card.AccessAreas.Any())
                command.AddAsciiParameter(PmsPlusPreamble.CommonRoom, string.Join(",", card.AccessAreas));

            if (card.DateTimeFrom.HasValue)
                command.AddDateTimeParameter(PmsPlusPreamble.CheckinTime, card.DateTimeFrom.Value);

            if (!string.IsNullOrWhiteSpace(card.GuestName))
                command.AddAsciiParameter(PmsPlusPreamble.UserSurname, card.GuestName);

            command.AddAsciiParameter(PmsPlusPreamble.SerialNumber, "?");

            if (mode == CardCreationMode.Override)
                command.AddAsciiParameter(PmsPlusPreamble.Joiner, "1");

            command.AddAsciiParameter(PmsPlusPreamble.AnswerMode, "1");

            return command;
        }

        /// <summary>
        /// NumberStyles.None accepts plain digits only, so a sign, surrounding spaces or an
        /// overflowing value log a warning and give null, the same result as a missing field.
        /// </summary>
        public int? GetDecimalParameter(string preamble)
        {
            string field;
            if (!Data.TryGetValue(preamble, out field))
                return null;

            int value;
            if (!int.TryParse(field, NumberStyles.None, CultureInfo.InvariantCulture, out value))
            {
                Logger.WarnFormat("Cannot parse decimal field {0} with value {1}", preamble, field);
                return null;
            }
            return value;
        }

        /// <summary>
        /// Reverses the escaping used when writing, so the raw value a\;b\\c becomes a;b\c, while
        /// any other backslash is kept as it is.
        /// </summary>
        public string GetAsciiParameter(string preamble)
        {
            string field;
            if (!Data.TryGetValue(preamble, out field))
                return null;

            var sb = new StringBuilder();
            for (var i = 0; i < field.Length; i++)
            {
                // Checking for the last character first keeps field[i + 1] inside the string, and
                // a trailing lone backslash is copied unchanged.
                if (i == field.Length - 1)
                {
                    sb.Append(field[i]);
                    break;
                }

                if (field[i] == '\\' && field[i + 1] == '\\')
                {
                    sb.Append('\\');
                    i++;
                }

                else if (field[i] == '\\' && field[i + 1] == ';')
                {
                    sb.Append(';');
                    i++;
                }

                else
                    sb.Append(field[i]);
            }

            return sb.ToString();
        }

        public DateTime? GetDateTimeParameter(string preamble)
        {
            string field;
            if (!Data.TryGetValue(preamble, out field))
                return null;
            // The raw value goes straight to DateTimeHelper with the same format used for writing,
            // and the value is not unescaped first.
            return DateTimeHelper.ParseUtcExact(DateTimeFormat, field);
        }

        private void ReinitializeData()
        {
            // For CCA;EA0; this gives CC mapped to A and EA mapped to 0, and text after the last
            // unescaped semicolon is dropped. A repeated preamble or a field shorter than two
            // characters throws on the first read of Data.
            _data = new Lazy<Dictionary<string, string>>(() => FieldPattern.Matches(Body)
                                                                           .Cast<Match>()
                                                                           .Select(m => m.Groups["content"].Value)
                                                                           .ToDictionary(c => c.Substring(0, 2),
                                                                                         c => c.Substring(2)));
        }

        private PmsPlusCommand AddAsciiParameter(string preamble, string parameter)
        {
            // Backslashes must be doubled before semicolons are escaped, otherwise the backslash
            // added by \; would be doubled too, so a;b\ becomes a\;b\\.
            parameter = parameter.Replace(@"\", @"\\").Replace(@";", @"\;");

            // Assigning through the Body property resets the cached Data.
            Body += string.Format("{0}{1};", preamble, parameter);
            return this;
        }

        private PmsPlusCommand AddDateTimeParameter(string preamble, DateTime parameter)
        {
            // The invariant culture keeps the digits independent of the thread culture, and the
            // value is written as given with no time zone conversion.
            var textParameter = parameter.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            return AddAsciiParameter(preamble, textParameter);
        }
    }
}
