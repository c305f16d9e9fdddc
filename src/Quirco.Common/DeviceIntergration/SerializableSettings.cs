using System;

namespace Quirco.Common.DeviceIntergration
{
    /// <summary>
    /// Base of the settings a device is configured with; the host stores them serialized.
    /// </summary>
    [Serializable]
    public abstract class SerializableSettings
    {
    }
}
