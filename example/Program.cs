/*
 * Command-line host for the Visionline key-card device. It lets the module register the device in
 * a Unity container and resolves it by its known name as IKeyCardDevice. It then reads a card or
 * writes one from the arguments, exiting 0 on success, 1 on a device error and 2 on bad usage.
 */
using System;
using System.Globalization;
using System.Text;
using Quirco.Common.DeviceIntergration;
using Quirco.Common.DeviceIntergration.KeyCard;
using Unity;

namespace Torvitro.HMS.KeyLock.Visionline.Example
{
    /// <summary>
    /// Does the host's part: loads the module into a Unity container, resolves the device by its
    /// name, then issues or reads a card.
    /// </summary>
    public static class Program
    {
        private const string Usage = "usage: issue|override ROOM CHECKOUT [GUEST [CHECKIN [AREAS]]] | read";

        public static int Main(string[] args)
        {
            // Code-page encodings are not available by default on .NET Core; registering them
            // first lets any code-page encoding be resolved later.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var container = new UnityContainer();
            new VisionlineModule(container).Initialize();
            var device = container.Resolve<IKeyCardDevice>(KnownDeviceInterfaces.KeyLockVisionline);

            try
            {
                // Only the exact single argument read takes this path; read with extra arguments
                // falls through to the usage check.
                if (args.Length == 1 && args[0] == "read")
                {
                    var info = device.ReadCard();
                    Console.WriteLine("Room: {0}", info.RoomNo);
                    Console.WriteLine("Guest: {0}", info.GuestName);
                    Console.WriteLine("Check-in: {0:yyyy-MM-dd HH:mm}", info.DateTimeFrom);
                    Console.WriteLine("Check-out: {0:yyyy-MM-dd HH:mm}", info.DateTimeTo);
                    Console.WriteLine("Status: {0}", info.KeyCardStatus);
                    return 0;
                }

                if (args.Length < 3 || (args[0] != "issue" && args[0] != "override"))
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }

                // Optional arguments are positional, so an area list needs a guest and check-in
                // before it: issue 101 2026-12-20T12:00 Ann 2026-12-13T14:00 POOL,GYM yields
                // AccessAreas POOL and GYM.
                var card = new KeyCardInfo
                {
                    RoomNo = args[1],
                    DateTimeTo = ParseDate(args[2]),
                    GuestName = args.Length > 3 ? args[3] : null,
                    DateTimeFrom = args.Length > 4 ? ParseDate(args[4]) : (DateTime?) null,
                    AccessAreas = args.Length > 5 ? args[5].Split(',') : null,
                };
                // Only issue and override get past the check above, so anything but override means
                // New.
                var mode = args[0] == "override" ? CardCreationMode.Override : CardCreationMode.New;
                device.WriteCard(card, Environment.UserName, mode);
                Console.WriteLine("Card issued, serial number {0}", card.CardId);
                return 0;
            }
            catch (KeyCardDeviceException exception)
            {
                // Only KeyCardDeviceException is caught; any other exception leaves Main
                // unhandled.
                Console.Error.WriteLine(exception.Message);
                return 1;
            }
        }

        private static DateTime ParseDate(string text)
        {
            // Invariant culture keeps the accepted formats the same whatever the machine's locale,
            // so 2026-12-20 12:00 parses everywhere.
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
