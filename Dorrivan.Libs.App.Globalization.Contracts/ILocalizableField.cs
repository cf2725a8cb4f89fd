using System.Text;


namespace Dorrivan.Libs.App.Globalization.Contracts
{
    /// <summary>
    /// Ein Platzhalter in einem lokalisierten Text
    /// </summary>
    public interface ILocalizableField
    {
        /// <summary>
        /// Writes this placeholder's value into the text being built.
        /// </summary>
        void Fill(StringBuilder stringBuilder);
    }
}
