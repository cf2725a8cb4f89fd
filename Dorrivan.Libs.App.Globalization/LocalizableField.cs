/*
 * Finds placeholders of the form {{L:Name}} in a template, resolves each Name through the string
 * localizer, and returns one field per distinct placeholder. Each field's Fill then writes its
 * localized text into a StringBuilder in place of the placeholder. Equality and hashing use only
 * the placeholder text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.Libs.App.Globalization
{
    public class LocalizableField : ILocalizableField
    {
        private readonly string _placeholder;
        private readonly string _localization;

        internal LocalizableField(string placeholder, string localization)
        {
            _placeholder = placeholder;
            _localization = localization;
        }

        public static IEnumerable<ILocalizableField> GetLocalizableFields(string template,
            IStringLocalizer stringLocalizer)
        {
            var result = new HashSet<ILocalizableField>();

            // Only letters and underscores are allowed in the key, so "{{L:Page_Title}}" gives the
            // key "Page_Title", while "{{L:Title2}}" is not matched.
            foreach (Match match in Regex.Matches(template, @"\{\{L\:([A-Za-z_]+)}\}"))
            {
                // A repeated placeholder is still looked up again, but the HashSet keeps only the
                // first field added for it.
                result.Add(new LocalizableField(match.Value, stringLocalizer.GetString(match.Groups[1].Value)));
            }

            return result;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so an instance of a subclass never equals a
            // base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((LocalizableField)obj);
        }

        public void Fill(StringBuilder stringBuilder)
        {
            // Replaces every occurrence, so one call covers a placeholder repeated in the
            // template.
            stringBuilder.Replace(_placeholder, _localization);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return _placeholder?.GetHashCode() ?? 0;
        }

        protected bool Equals(LocalizableField other)
        {
            return string.Equals(_placeholder, other._placeholder);
        }
    }
}
