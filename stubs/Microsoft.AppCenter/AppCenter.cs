// Stand-in for Microsoft.AppCenter: Start records the app secret and starts the services handed to it; there is no server.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>Phone host hook: the secret of the last Start, null before it.</summary>
        public static string AppSecret { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            if (services.Contains(typeof(Crashes.Crashes))) Crashes.Crashes.Start();
        }
    }
}
