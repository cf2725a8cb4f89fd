// Stand-in for Prism.Forms (Prism.Services.IDeviceService, Prism.AppModel.RuntimePlatform): the Xamarin.Forms Device
// members the app calls, behind Prism's service.
using System;
using Prism.AppModel;
using Xamarin.Forms;

namespace Prism.AppModel
{
    public enum RuntimePlatform
    {
        Unknown,
        Android,
        iOS
    }
}

namespace Prism.Services
{
    public interface IDeviceService
    {
        RuntimePlatform RuntimePlatform { get; }

        void BeginInvokeOnMainThread(Action action);

        void OpenUri(Uri uri);
    }

    public class DeviceService : IDeviceService
    {
        /// <summary>
        /// Device.RuntimePlatform by name; Unknown for a platform the app does not tell apart.
        /// </summary>
        public RuntimePlatform RuntimePlatform =>
            Enum.TryParse(Device.RuntimePlatform, out RuntimePlatform platform) ? platform : RuntimePlatform.Unknown;

        public void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);

        public void OpenUri(Uri uri) => Device.OpenUri(uri);
    }
}
