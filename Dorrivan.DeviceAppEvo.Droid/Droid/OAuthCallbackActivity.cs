using Android.App;
using Android.Content;
using Unity;
using Dorrivan.DeviceAppEvo.Views;
using System;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Backup.Contracts;
using Xamarin.Auth;
using Android.OS;

namespace Dorrivan.DeviceAppEvo.Droid
{
    [Activity(Label = "OAuth2CallbackActivity")]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataSchemes = new[] { "de.dorrivan.deviceapp" },
        DataPath = "/oauth2redirect")]
    public class OAuthCallbackActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Assumes MainActivity already exists and has its container; a cold start through this
            // redirect would throw here.
            var auth = MainActivity.Instance.Container.Resolve<IAuthentication>();
            auth.ProcessWebAuthenticationResult(new Uri(Intent.DataString));

            // We found out that the device isn't reliable to be informed about closing
            // iCloud OAuth2 dialog. Sometimes it happens really fast, so "StartSync"
            // will not be recognized by the authentication, what leads to a failed authentication.
            // Currently we reset CustomTabsClosingMessage to fix this issue.
            CustomTabsConfiguration.CustomTabsClosingMessage = null;


            /* finish the activity */
            Finish();

            /* Start the activity again */
            Task.Run(() =>
            {
                // SingleTop with ClearTop brings the existing MainActivity forward instead of
                // stacking a new copy on top of it.
                Intent intent = new Intent(ApplicationContext, typeof(MainActivity));
                intent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
                StartActivity(intent);
            });
        }
    }
}
