namespace Dorrivan.Libs.App.Globalization.Contracts
{
    /// <summary>
    /// Lists the languages the application can switch to.
    /// </summary>
    public interface IAvailableLocalesProvider
    {
        /// <summary>
        /// Gibt alle möglichen Sprachen zurück, auf die die
        /// Anwendung umschalten kann
        /// </summary>
        Locale[] GetAvailableLocales();
    }
}
