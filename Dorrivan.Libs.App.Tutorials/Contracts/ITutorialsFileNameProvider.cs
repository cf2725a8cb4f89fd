using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.Libs.App.Tutorials.Contracts
{
    public interface ITutorialsFileNameProvider
    {
        /// <summary>
        /// The tutorials list file name for the given locale.
        /// </summary>
        string GetFileName(Locale locale);
    }
}
