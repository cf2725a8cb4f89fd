namespace Dorrivan.Libs.App.Globalization.Contracts
{
    /// <summary>
    /// Gives read-only access to the current language.
    /// </summary>
    public interface ILocaleProvider
    {
        /// <summary>
        /// Gibt die aktuelle Sprache zurück.
        /// </summary>
        Locale GetLocale();
    }
}
