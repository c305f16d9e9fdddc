/*
 * Drives the key card encoder over TCP. Each operation opens a client, sends one command, waits on
 * the status reply and then checks the result code. A read turns the reply fields into card
 * details. A write stores the returned serial number on the caller's card object.
 */
using Quirco.Common.DeviceIntergration;
using Quirco.Common.DeviceIntergration.KeyCard;

namespace Torvitro.HMS.KeyLock.Visionline
{
    public class VisionlineDevice : BaseKeyCardDevice<VisionlineDeviceSettings>
    {
        public override VisionlineDeviceSettings GetDefaultSettings()
        {
            return VisionlineDeviceSettings.Default;
        }

        public override KeyCardReadInfo ReadCard()
        {
            using (var client = new VisionlineTcpClient(this))
            {
                var request = PmsPlusCommand.ReadCard(DeviceSettings.Encoder, DeviceSettings.TerminalAddress);
                var readResult = client.SendCommandAndReceiveStatus(request);
                // Throws InvalidOperationException if the reply has no numeric RC field. Besides
                // Success, CardOverridden and CardIsValid also count as a valid read.
                var resultCode = (PmsPlusResultCode) readResult.GetDecimalParameter(PmsPlusPreamble.ResultCode).Value;
                switch (resultCode)
                {
                    case PmsPlusResultCode.Success:
                        break;
                    case PmsPlusResultCode.CardOverridden: // Physics overridden by another card
                    case PmsPlusResultCode.CardIsValid:
                        break;
                    default:
                        throw new VisionlineDeviceException(this, readResult);
                }

                return ReadInfo(readResult);
            }
        }

        public override void WriteCard(KeyCardInfo cardInfo, string userName, CardCreationMode mode)
        {
            using (var client = new VisionlineTcpClient(this))
            {
                var command = PmsPlusCommand.WriteCard(DeviceSettings.Encoder, DeviceSettings.TerminalAddress, userName, cardInfo, mode);
                var result = client.SendCommandAndReceiveStatus(command);
                // Only Success is accepted here, and a missing RC compares as unequal, so it
                // throws too.
                if (result.GetDecimalParameter(PmsPlusPreamble.ResultCode) != (int) PmsPlusResultCode.Success)
                    throw new VisionlineDeviceException(this, result);
                // Stores the unescaped SR value on the caller's object, or null when the reply
                // lacks it.
                cardInfo.CardId = result.GetAsciiParameter(PmsPlusPreamble.SerialNumber);
            }
        }

        /// <summary>
        /// Any field missing from the reply is left null in the result.
        /// </summary>
        internal static KeyCardReadInfo ReadInfo(PmsPlusCommand result)
        {
            return new KeyCardReadInfo
            {
                RoomNo = result.GetAsciiParameter(PmsPlusPreamble.GuestRoom),
                DateTimeFrom = result.GetDateTimeParameter(PmsPlusPreamble.CheckinTime),
                DateTimeTo = result.GetDateTimeParameter(PmsPlusPreamble.CheckoutTime),
                KeyCardStatus = result.GetAsciiParameter(PmsPlusPreamble.ErrorText),
                GuestName = result.GetAsciiParameter(PmsPlusPreamble.UserSurname)
            };
        }
    }
}
