/*
 * Represents one {{Name}} placeholder in a template together with the formatter for the named
 * property. Fields are found with a regular expression and kept in a set keyed by the placeholder
 * text. Fill then substitutes each distinct placeholder into a builder for a given seal check.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Export.PropertyFormatter;

namespace Dorrivan.DeviceAppEvo.Export
{
    class TemplateField
    {
        internal TemplateField(string placeholder, PropertyFormatter.ISealCheckFormatter propertyFormatter)
        {
            PropertyFormatter = propertyFormatter;

            Placeholder = placeholder;
        }

        private string Placeholder { get; }
        private PropertyFormatter.ISealCheckFormatter PropertyFormatter { get; }

        public static IEnumerable<TemplateField> GetTemplateFields(string template,
                                                                   ISealCheckPropertyFormatterFactory
                                                                       propertyFormatterFactory)
        {
            var templateFields = new HashSet<TemplateField>();

            // Only letters, digits and underscores between double braces match, so {{ Id }} stays
            // in the output unchanged; <p>{{Id}}</p><i>{{Id}}</i> yields a single field with
            // placeholder {{Id}} and property Id, because the set drops the second match by
            // placeholder.
            foreach (Match match in Regex.Matches(template, @"\{\{([A-Za-z0-9_]+)\}\}"))
            {
                var propertyName = match.Groups[1].Value;
                var placeholder = match.Value;

                templateFields.Add(new TemplateField(placeholder,
                                                     propertyFormatterFactory.CreateFormatter(propertyName)));
            }

            return templateFields;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime type must match, so a derived type never equals a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((TemplateField) obj);
        }

        public void Fill(SealCheck sealCheck, StringBuilder stringBuilder)
        {
            // StringBuilder.Replace swaps every occurrence of the placeholder, so one field per
            // distinct placeholder covers repeated placeholders.
            stringBuilder.Replace(Placeholder, PropertyFormatter.Format(sealCheck));
        }

        public override int GetHashCode()
        {
            // A null placeholder hashes to 0, matching Equals, which treats two null placeholders
            // as equal.
            return Placeholder?.GetHashCode() ?? 0;
        }

        protected bool Equals(TemplateField other)
        {
            return string.Equals(Placeholder, other.Placeholder);
        }
    }
}
