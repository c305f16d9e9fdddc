/*
 * Base for key-card devices configured by a settings type: subclasses supply default settings and
 * the read and write operations, and the base keeps one settings instance per device.
 */
namespace Quirco.Common.DeviceIntergration.KeyCard
{
    public abstract class BaseKeyCardDevice<TSettings> : IKeyCardDevice
        where TSettings : SerializableSettings
    {
        private TSettings _deviceSettings;

        /// <summary>
        /// The default settings until the host changes them.
        /// </summary>
        public TSettings DeviceSettings
        {
            // The settings object is created on first access and then kept, so changes made to the
            // returned object stick.
            get { return _deviceSettings ?? (_deviceSettings = GetDefaultSettings()); }
        }

        public abstract TSettings GetDefaultSettings();

        public abstract KeyCardReadInfo ReadCard();

        public abstract void WriteCard(KeyCardInfo cardInfo, string userName, CardCreationMode mode);
    }
}
