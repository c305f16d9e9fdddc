namespace Quirco.Common.DeviceIntergration
{
    /// <summary>
    /// Names under which device modules register their devices and the host resolves them.
    /// </summary>
    public static class KnownDeviceInterfaces
    {
        public const string KeyLockVisionline = "KeyLockVisionline";
    }
}
