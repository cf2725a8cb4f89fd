// Stand-in for the phone: `dotnet run --project stubs/PhoneHost -- --data DIR` starts the app and reads the commands
// from standard input, showing the screen after each.
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataFolder = args.SkipWhile(a => a != "--data").Skip(1).FirstOrDefault() ?? Path.Combine(Environment.CurrentDirectory, "phone-data");
            using (var phone = Phone.Start(dataFolder, CreateApp))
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
        public static Application CreateApp(Phone phone) => new Application();
    }
}
