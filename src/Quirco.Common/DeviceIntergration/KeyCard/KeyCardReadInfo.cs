namespace Quirco.Common.DeviceIntergration.KeyCard
{
    public class KeyCardReadInfo : KeyCardInfo
    {
        /// <summary>
        /// The device's own text about the card read.
        /// </summary>
        public string KeyCardStatus { get; set; }
    }
}
