using System;
using System.Collections.Generic;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Dorrivan.DeviceAppEvo.Views;
using Prism;
using Prism.Unity;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Auth;
using Environment = Android.OS.Environment;
using Uri = System.Uri;
using Dorrivan.Libs.App.Backup.Contracts;
using System.Linq;
using Dorrivan.DeviceAppEvo.Database;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;


namespace Dorrivan.DeviceAppEvo.Droid
{
    [Activity(Label = "MELAconnect", Icon = "@drawable/MELAconnect", Theme = "@style/MainTheme.Splash", Name = "de.dorrivan.deviceapp.MainActivity", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode, Exported = true)]
    [MetaData("android.app.shortcuts", Resource = "@xml/shortcuts")]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Gets the current instance
        /// </summary>
        public static MainActivity Instance { get; private set; }

        #region Private Fields


        bool _isInDarkMode = false;

        private readonly Dictionary<int, Action> _registeredCallbacks = new Dictionary<int, Action>();
        private readonly Android.Graphics.Color _lightNavigationBarColor = Xamarin.Forms.Color.WhiteSmoke.ToAndroid();
        private readonly Android.Graphics.Color _darkNavigationBarColor = Xamarin.Forms.Color.Black.ToAndroid();

        App _loadedApp;

        #endregion // Private Fields

        #region Properties

        public IUnityContainer Container { get; set; }

        #endregion

        #region Methods

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Both ZXing and the permissions plugin receive every result; each must ignore request
            // codes it did not issue.
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public int RegisterCallback(Action callback)
        {
            lock (_registeredCallbacks)
            {
                // Finds the lowest free id from 1, so freed ids are reused: with 1 and 3
                // registered the next id is 2.
                var orderedIds = _registeredCallbacks.Keys.OrderBy(k => k).ToArray();

                int nextId = 1;
                while (orderedIds.Contains(nextId))
                {
                    nextId++;
                }

                _registeredCallbacks.Add(nextId, callback);

                return nextId;
            }
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Only the night bits of UiMode are compared, so other UI mode changes leave the theme
            // alone.
            var isDarkModeNow = (newConfig.UiMode & UiMode.NightMask) == UiMode.NightYes;
            if (_isInDarkMode != isDarkModeNow)
            {
                _isInDarkMode = isDarkModeNow;

                /* 
                 * When you set a theme on the window or the activity, this will not change the launcher icon and the title as these are set in the AndroidManifest.xml. 
                 * Therefore, to update these when the theme changes, you need to recreate the activity:
                 * */
                Recreate();
            }

            UpdateNavigationBarColor(isDarkModeNow);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The callback id lives in bits 8 to 15 of the request code, so it must stay between 1
            // and 255; for example request code 0x0305 yields id 3. Ids above 255 can never be
            // matched.
            int callbackId = (requestCode & 0xFF00) >> 8;
            if (RemoveCallbackById(callbackId, out var callback))
            {
                // The callback is removed before it runs, so each one fires at most once.
                callback();
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            if (!IsTaskRoot)
            {
                // When MELAconnect is launched via app shortcut while it is already in background, another copy
                // of this activity is created in the same task, so we have to finish this instance immediately
                // and let GC clean it up. This is required since shortcuts have a prepared launch action / URI.
                //
                // It seems to happen because Android OS prefer Intent.FLAG_ACTIVITY_NEW_TASK flags from the app
                // shortcuts what can be preferred in another device settings, e.g. default UI launcher (Samsung One UI).
                base.OnCreate(savedInstanceState);
                // base.OnCreate must still run before Finish, because Android requires it for
                // every activity instance.
                Finish();
                return;
            }

            Window.RequestFeature(WindowFeatures.ActionBar);

            var uiModeManager = GetSystemService(UiModeService) as UiModeManager;
            // The theme is set before base.OnCreate so the first inflated views already use the
            // right style.
            var isDarkMode = uiModeManager.NightMode == UiNightMode.Yes;

            UpdateAppTheme(isDarkMode);
            UpdateNavigationBarColor(isDarkMode);

            base.OnCreate(savedInstanceState);

            // Instance is set only for the task root copy; finished duplicate copies never replace
            // it.
            Instance = this;

            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            SetupExceptionHandler();
            InitializeLibraries(savedInstanceState);
            LoadInitialView();

            // The theme is applied again once _loadedApp exists, because the first call had no app
            // to update.
            UpdateAppTheme(isDarkMode);
        }

        protected override void OnPause()
        {
            // Databases are closed on both pause and stop, so CloseConnection has to tolerate
            // being called on a connection that is already closed.
            CloseDatabases();

            base.OnPause();
        }

        protected override void OnStop()
        {
            CloseDatabases();

            base.OnStop();
        }

        private void LoadInitialView()
        {
            // AndroidInitializer assigns Container during registration, so Container is null until
            // this has run.
            _loadedApp = new App(new AndroidInitializer(this));
            LoadApplication(_loadedApp);

            // A shortcut's action query parameter triggers at most the one matching action after
            // the app has loaded.
            IsActionSet("scanErrorCode", () => _loadedApp.ScanErrorCode());
            IsActionSet("addSealCheck", () => _loadedApp.AddSealCheck());
        }

        private void IsActionSet(string actionName, Action onExecute)
        {
            if (Intent.Data?.GetQueryParameter("action") == actionName)
            {
                onExecute();
            }
        }

        private void InitializeLibraries(Bundle savedInstanceState)
        {
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            /* Initialize Carousel View plugin */
            global::CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();

            /* Reset CustomTabsClosingMessage to hides browser navigation bar and the toolbar while loading an OAuth2 web page */
            CustomTabsConfiguration.CustomTabsClosingMessage = null;
            Xamarin.Auth.Presenters.XamarinAndroid.AuthenticationConfiguration.Init(this, savedInstanceState);

            /* Initialize User Dialogs plugin */
            Acr.UserDialogs.UserDialogs.Init(this);

            /* Enable a better support while using Lottie animations */
            Lottie.Forms.Droid.AnimationViewRenderer.Init();

            /* initialize xamarin essentials */
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
        }

        private void SetupExceptionHandler()
        {
            // Three hooks cover domain, unobserved task and Java-side exceptions; all of them
            // write through LogException.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledException;
        }

        private bool RemoveCallbackById(int callbackId, out Action callback)
        {
            lock (_registeredCallbacks)
            {
                return _registeredCallbacks.Remove(callbackId, out callback);
            }
        }

        /* Exception Handler Section */
        [HandleProcessCorruptedStateExceptions]
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            LogException(e.ExceptionObject as Exception);
        }

        private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            LogException(e.Exception);
        }

        private void AndroidEnvironmentOnUnhandledException(object sender, RaiseThrowableEventArgs e)
        {
            LogException(e.Exception);
        }

        private void LogException(Exception e, [CallerMemberName] string handlerName = null)
        {
            try
            {
                // Each crash overwrites last_exception.log, so only the latest exception is kept.
                // A null exception writes an empty file.
                File.WriteAllText(Path.Combine(GetExternalFilesDir(null).AbsolutePath, "last_exception.log"), $"{e}");
            }
            catch (Exception)
            {
                // we failed to write the log, it can happen when close the app again after rebuild;
            }
        }

        private void CloseDatabases()
        {
            // Every registered IDatabase is closed, whichever module registered it.
            var dbs = Container.ResolveAll<IDatabase>();

            foreach (var db in dbs)
            {
                db.CloseConnection();
            }
        }

        private void UpdateAppTheme(bool darkMode, Action onUpdatedTheme = null)
        {
            _loadedApp?.SetTheme(darkMode ? AppTheme.Dark : AppTheme.Light);

            SetTheme(darkMode ? Resource.Style.MainDarkTheme : Resource.Style.MainLightTheme);

            if (_isInDarkMode != darkMode)
            {
                _isInDarkMode = darkMode;

                onUpdatedTheme?.Invoke();
            }
        }

        private void UpdateNavigationBarColor(bool darkMode)
        {
            Window.SetNavigationBarColor(darkMode ? _darkNavigationBarColor : _lightNavigationBarColor);
            // Light mode sets the light navigation bar flag so its icons stay dark enough to see
            // on WhiteSmoke.
            Window.DecorView.SystemUiVisibility = darkMode ? StatusBarVisibility.Visible : (StatusBarVisibility)SystemUiFlags.LightNavigationBar;
        }

        #endregion
    }
}
