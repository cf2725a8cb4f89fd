/*
 * Declares how a string is looked up by its key.
 */
namespace Dorrivan.Libs.App.Globalization.Contracts
{
    public interface IStringLocalizer
    {
        string GetString(string key);
    }
}
