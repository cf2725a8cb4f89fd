using Dorrivan.Libs.App.AppCenter.Contracts;
using Unity;

namespace Dorrivan.DeviceAppEvo.Initializer
{
    /// <summary>
    /// Starts AppCenter with the app ids for both platforms.
    /// </summary>
    class AppCenterInitializer : IInitializer
    {
        private readonly string _androidId;
        private readonly string _iOSId;
        private readonly IAppCenterService _appCenterService;

        public AppCenterInitializer([Dependency("AppCenterAndroidId")]string androidId, 
        [Dependency("AppCenteriOSId")]string iOSId, IAppCenterService appCenterService)
        {
            _androidId = androidId;
            _iOSId = iOSId;
            _appCenterService = appCenterService;
        }
        public void Initialize()
        {
            // Both ids are passed in one string of the form "ios=<id>;android=<id>".
            _appCenterService.Initialize($"ios={_iOSId};android={_androidId}");            
        }
    }
}
