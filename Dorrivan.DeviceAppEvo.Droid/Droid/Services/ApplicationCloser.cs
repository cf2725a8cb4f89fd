/*
 * Closes the app by finishing the injected context when it is an Activity; any other context makes
 * Close do nothing.
 */
using Android.App;
using Android.Content;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.DeviceAppEvo.Droid.Services
{
    public class ApplicationCloser : IApplicationCloser
    {
        private readonly Context _context;

        public ApplicationCloser(Context context)
        {
            _context = context;
        }

        public void Close() => (_context as Activity)?.Finish();
    }
}
