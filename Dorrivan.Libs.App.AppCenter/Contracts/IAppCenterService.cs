namespace Dorrivan.Libs.App.AppCenter.Contracts
{
    /// <summary>
    /// Crash reporting: started once with the app secret, switched on and off by the user's setting.
    /// </summary>
    public interface IAppCenterService
    {
        void Initialize(string secret);

        void EnableCrashLog(bool enableCrashLog);
    }
}
