/*
 * Prism module that registers VisionlineDevice as IKeyCardDevice in Unity under the name
 * KnownDeviceInterfaces.KeyLockVisionline.
 */
using Unity;
using Prism.Modularity;
using Quirco.Common.DeviceIntergration;
using Quirco.Common.DeviceIntergration.KeyCard;

namespace Torvitro.HMS.KeyLock.Visionline
{
    public class VisionlineModule : IModule
    {
        private readonly IUnityContainer _container;

        public VisionlineModule(IUnityContainer container)
        {
            _container = container;
        }

        public void Initialize()
        {
            _container.RegisterType<IKeyCardDevice, VisionlineDevice>(KnownDeviceInterfaces.KeyLockVisionline);
        }
    }
}
