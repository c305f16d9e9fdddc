/*
 * Unit tests for PmsPlusCommand, a text command format whose fields are a two-letter key, a value
 * and a semicolon.
 */
using System;
using Xunit;

namespace Torvitro.HMS.KeyLock.Visionline.Tests
{
    public class PmsPlusCommandTests
    {
        [Fact]
        public void StatusAndReadCommands_LeaveBlankAddressesOut()
        {
            Assert.Equal("CCC;EA0;TA7;", PmsPlusCommand.ReadStatus("0", "7").Body);
            // A blank address, whether whitespace or null, leaves its field out.
            Assert.Equal("CCB;", PmsPlusCommand.ReadCard(" ", null).Body);
        }

        [Fact]
        public void Parse_SplitsFieldsAtUnescapedSemicolons()
        {
            // Escapes: SR\\ decodes to a single backslash and USa\;b\\\;c to a;b\;c, so only a
            // semicolon not preceded by a backslash ends a field.
            var command = PmsPlusCommand.Parse(@"RC12;SR\\;USa\;b\\\;c;CO202612201200;NN-4;");

            Assert.Equal(new[] {"RC", "SR", "US", "CO", "NN"}, command.Data.Keys);
            Assert.Equal(12, command.GetDecimalParameter("RC"));
            // A negative number like -4 gives null from GetDecimalParameter.
            Assert.Null(command.GetDecimalParameter("NN"));
            Assert.Null(command.GetDecimalParameter("XX"));
            Assert.Equal(@"\", command.GetAsciiParameter("SR"));
            Assert.Equal(@"a;b\;c", command.GetAsciiParameter("US"));
            Assert.Null(command.GetAsciiParameter("XX"));
            var checkOut = command.GetDateTimeParameter("CO").Value;
            Assert.Equal(new DateTime(2026, 12, 20, 12, 0, 0), checkOut);
            Assert.Equal(DateTimeKind.Utc, checkOut.Kind);
            Assert.Null(command.GetDateTimeParameter("XX"));
        }
    }
}
