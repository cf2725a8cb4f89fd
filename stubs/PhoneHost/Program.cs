// Stand-in for the phone: `dotnet run --project stubs/PhoneHost -- --data DIR [--cloud-port N]` starts the app and
// reads the commands from standard input, showing the screen after each (--cloud-port: the cloud stand-in's port).
using System;
using System.IO;
using System.Linq;
using Dorrivan.DeviceAppEvo;
using Dorrivan.DeviceAppEvo.Database;
using Microsoft.AppCenter.Crashes;
using Prism.Unity;
using Unity;
using Xamarin.Auth;
using Xamarin.Forms;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataFolder = args.SkipWhile(a => a != "--data").Skip(1).FirstOrDefault() ?? Path.Combine(Environment.CurrentDirectory, "phone-data");
            AccountStore.FilePath = Path.Combine(Path.GetFullPath(dataFolder), "accounts.json");
            Crashes.ReportFolder = Path.Combine(Path.GetFullPath(dataFolder), "crashes");
            var cloudPort = args.SkipWhile(a => a != "--cloud-port").Skip(1).Select(int.Parse).Cast<int?>().FirstOrDefault();
            using (var phone = Phone.Start(dataFolder, p =>
            {
                p.CloudPort = cloudPort;
                return CreateApp(p);
            }))
            {
                phone.Echo = Console.IsInputRedirected;
                if (!phone.Echo) Console.WriteLine("commands: " + Phone.Commands);
                phone.Run(Console.In, Console.Out);
            }
        }

        /// <summary>
        /// The application the phone starts, as MainActivity.LoadInitialView creates it, with the platform's
        /// registrations from a <see cref="HostInitializer"/>.
        /// </summary>
        public static Application CreateApp(Phone phone)
        {
            var app = new App(new HostInitializer(phone));
            phone.DarkModeChanged = dark => app.SetTheme(dark ? AppTheme.Dark : AppTheme.Light);
            phone.Shortcuts["add-seal-check"] = app.AddSealCheck;
            phone.Shortcuts["scan-error-code"] = app.ScanErrorCode;
            phone.Pausing = () =>
            {
                foreach (var database in ((UnityContainerExtension)app.Container).Instance.ResolveAll<IDatabase>())
                {
                    database.CloseConnection();
                }
            };
            return app;
        }
    }
}
