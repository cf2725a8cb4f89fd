/*
 * Localizes text by copying it into a StringBuilder. Each field that the factory finds in the
 * original text then fills itself into that one buffer, in the order the factory returns them, and
 * the final buffer content is returned.
 */
using Dorrivan.Libs.App.Globalization.Contracts;
using System.Text;

namespace Dorrivan.Libs.App.Globalization
{
    public class TextLocalizer : ITextLocalizer
    {
        private readonly ILocalizableFieldFactory _localizableFieldFactory;

        public TextLocalizer(ILocalizableFieldFactory localizableFieldFactory)
        {
            _localizableFieldFactory = localizableFieldFactory;
        }

        public string LocalizeText(string originalText)
        {
            var fields = _localizableFieldFactory.CreateLocalizableFields(originalText);
            StringBuilder localized = new StringBuilder(originalText);

            foreach (var field in fields)
            {
                // Every field edits the same buffer in turn, so each field works on the text as
                // the fields before it left it.
                field.Fill(localized);
            }

            return localized.ToString();
        }
    }
}
