/*
 * Finds the localizable fields in a template through LocalizableField.GetLocalizableFields. It
 * passes along the injected string localizer, which those fields receive for looking up their
 * text.
 */
using Dorrivan.Libs.App.Globalization.Contracts;
using System.Collections.Generic;

namespace Dorrivan.Libs.App.Globalization
{
    public class LocalizableFieldFactory : ILocalizableFieldFactory
    {
        private readonly IStringLocalizer _stringLocalizer;

        public LocalizableFieldFactory(IStringLocalizer stringLocalizer)
        {
            _stringLocalizer = stringLocalizer;
        }

        public IEnumerable<ILocalizableField> CreateLocalizableFields(string template)
        {
            return LocalizableField.GetLocalizableFields(template, _stringLocalizer);
        }
    }
}
