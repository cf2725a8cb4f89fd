/*
 * Declares turning an original text into its localized form.
 */
namespace Dorrivan.Libs.App.Globalization.Contracts
{
    public interface ITextLocalizer
    {
        string LocalizeText(string originalText);
    }
}
