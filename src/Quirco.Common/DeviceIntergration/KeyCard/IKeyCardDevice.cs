namespace Quirco.Common.DeviceIntergration.KeyCard
{
    /// <summary>
    /// A key-card encoder as the host calls it.
    /// </summary>
    public interface IKeyCardDevice
    {
        KeyCardReadInfo ReadCard();

        void WriteCard(KeyCardInfo cardInfo, string userName, CardCreationMode mode);
    }
}
