/*
 * Tests of the Visionline device as the host resolves it from the module's container, run against
 * a FakeEncoder that records each line received and answers with the given replies in order. They
 * check the default settings, the exact command lines written, the unescaping of read fields,
 * accepted and rejected result codes, and the polling limit.
 */
using System;
using System.Collections.Generic;
using Quirco.Common.DeviceIntergration;
using Quirco.Common.DeviceIntergration.KeyCard;
using Unity;
using Xunit;

namespace Torvitro.HMS.KeyLock.Visionline.Tests
{
    public class VisionlineDeviceTests
    {
        /// <summary>
        /// Kind is Unspecified; DateTime equality compares ticks only, so these still equal the Utc
        /// values the device parses.
        /// </summary>
        private static readonly DateTime CheckIn = new DateTime(2026, 12, 13, 14, 0, 0);
        private static readonly DateTime CheckOut = new DateTime(2026, 12, 20, 12, 0, 0);

        [Fact]
        public void Initialize_RegistersDeviceWithDefaultSettings()
        {
            var settings = ResolveDevice().DeviceSettings;

            Assert.Equal("127.0.0.1", settings.Server);
            Assert.Equal(4000, settings.Port);
            Assert.Equal(300, settings.WaitProcessingTime);
            Assert.Equal(15, settings.MaxWaitCycleCount);
            Assert.Equal("0", settings.Encoder);
            Assert.Equal(string.Empty, settings.TerminalAddress);
        }

        [Fact]
        public void WriteCard_OverrideSendsEscapedFieldsAndStoresSerialNumber()
        {
            var encoder = new FakeEncoder("RC0;SR1234;");
            var card = new KeyCardInfo
            {
                RoomNo = "101",
                GuestName = @"O\Brien; Jr",
                DateTimeFrom = CheckIn,
                DateTimeTo = CheckOut,
                AccessAreas = new[] {"POOL", "GYM"},
            };

            ResolveDevice(encoder).WriteCard(card, "anna", CardCreationMode.Override);

            // One write command, then one status poll. Fields appear in this fixed order, areas
            // are comma-joined in CR, the user name goes in IO, the guest's backslash and
            // semicolon are escaped, and the override mode adds JR1.
            Assert.Equal(new List<string>
                         {
                             @"CCA;EA0;IOanna;CO202612201200;GR101;CRPOOL,GYM;CI202612131400;USO\\Brien\; Jr;SR?;JR1;AM1;",
                             "CCC;EA0;",
                         },
                         encoder.ReceivedLines());
            // The serial number from the SR field of the reply becomes CardId.
            Assert.Equal("1234", card.CardId);
        }

        [Fact]
        public void WriteCard_NewCardLeavesBlankFieldsOut()
        {
            var encoder = new FakeEncoder("RC0;SR7;");
            // A whitespace guest, an empty area list and a null user each drop their field, and
            // mode New sends no JR1.
            var card = new KeyCardInfo {RoomNo = "12", GuestName = " ", DateTimeTo = CheckOut, AccessAreas = new string[0]};

            ResolveDevice(encoder).WriteCard(card, null, CardCreationMode.New);

            Assert.Equal("CCA;EA0;CO202612201200;GR12;SR?;AM1;", encoder.ReceivedLines()[0]);
        }

        /// <summary>
        /// A reply without RC gets the fallback description given in the second row.
        /// </summary>
        [Theory]
        [InlineData("RC10061;ETNo room;", "The field's value was invalid", "No room")]
        [InlineData("ETJammed;", "Код ошибки неизвестен", "Jammed")]
        public void WriteCard_OtherResultThrowsWithDescriptionAndDeviceText(string reply, string description, string errorText)
        {
            var encoder = new FakeEncoder(reply);
            var device = ResolveDevice(encoder);
            var card = new KeyCardInfo {RoomNo = "12", DateTimeTo = CheckOut};

            var exception = Assert.Throws<VisionlineDeviceException>(() => device.WriteCard(card, null, CardCreationMode.New));

            // The message lines are the settings' ToString, the result-code description and the
            // device's ET text.
            Assert.Equal(new[] {device.DeviceSettings.ToString(), description, errorText}, MessageLines(exception));
            // A failed write leaves CardId unset.
            Assert.Null(card.CardId);
        }

        [Fact]
        public void ReadCard_WaitsWhileProcessingAndReturnsUnescapedFields()
        {
            // The first poll answers RC4, so the device polls again before reading the fields.
            var encoder = new FakeEncoder("RC4;", @"RC0;GR10\;1;CI202612131400;CO202612201200;USO\\Brien;ETValid;");

            var info = ResolveDevice(encoder).ReadCard();

            Assert.Equal(new List<string> {"CCB;EA0;", "CCC;EA0;", "CCC;EA0;"}, encoder.ReceivedLines());
            Assert.Equal("10;1", info.RoomNo);
            Assert.Equal(@"O\Brien", info.GuestName);
            Assert.Equal(CheckIn, info.DateTimeFrom);
            Assert.Equal(CheckOut, info.DateTimeTo);
            // Dates read from the card come back with Kind Utc.
            Assert.Equal(DateTimeKind.Utc, info.DateTimeTo.Value.Kind);
            Assert.Equal("Valid", info.KeyCardStatus);
        }

        [Theory]
        [InlineData(13)]
        [InlineData(46)]
        public void ReadCard_AcceptsValidAndOverriddenCards(int resultCode)
        {
            // Besides 0, result codes 13 and 46 are accepted.
            var encoder = new FakeEncoder(string.Format("RC{0};GR5;", resultCode));

            Assert.Equal("5", ResolveDevice(encoder).ReadCard().RoomNo);
        }

        /// <summary>
        /// Code 41 has its own description, while an undescribed code such as 999 is shown by its
        /// number.
        /// </summary>
        [Theory]
        [InlineData(41, "No card was inserted in the encoder")]
        [InlineData(999, "999")]
        public void ReadCard_OtherCodeThrowsWithDescriptionAndDeviceText(int resultCode, string description)
        {
            var encoder = new FakeEncoder(string.Format("RC{0};ETInsert a card;", resultCode));
            var device = ResolveDevice(encoder);

            var exception = Assert.Throws<VisionlineDeviceException>(() => device.ReadCard());

            Assert.Equal(new[] {device.DeviceSettings.ToString(), description, "Insert a card"}, MessageLines(exception));
        }

        [Fact]
        public void ReadCard_GivesUpAfterMaxWaitCycleCountPlusOnePolls()
        {
            var encoder = new FakeEncoder("RC4;", "RC4;", "RC4;");
            var device = ResolveDevice(encoder);
            // This works because DeviceSettings returns the same cached object each time.
            device.DeviceSettings.MaxWaitCycleCount = 2;

            var exception = Assert.Throws<VisionlineDeviceException>(() => device.ReadCard());

            // A timeout carries no device text, so the message has two lines.
            Assert.Equal(new[] {device.DeviceSettings.ToString(), "Device read timeout"}, MessageLines(exception));
            // With MaxWaitCycleCount 2 the device sends the read command and then 2 + 1 = 3 status
            // polls, all answered RC4, before giving up: 4 lines in all.
            Assert.Equal(4, encoder.ReceivedLines().Count);
        }

        private static VisionlineDevice ResolveDevice()
        {
            var container = new UnityContainer();
            new VisionlineModule(container).Initialize();
            // Cast to the concrete device to reach its typed DeviceSettings.
            return (VisionlineDevice) container.Resolve<IKeyCardDevice>(KnownDeviceInterfaces.KeyLockVisionline);
        }

        /// <summary>
        /// The device as the host gets it, pointed at the encoder and waiting 1 ms between polls.
        /// </summary>
        private static VisionlineDevice ResolveDevice(FakeEncoder encoder)
        {
            var device = ResolveDevice();
            device.DeviceSettings.Port = encoder.Port;
            device.DeviceSettings.WaitProcessingTime = 1;
            return device;
        }

        private static string[] MessageLines(Exception exception)
        {
            // String.Split(string) splits on the whole newline sequence, matching the
            // Environment.NewLine join in KeyCardDeviceException.
            return exception.Message.Split(Environment.NewLine);
        }
    }
}
