/*
 * Renders one seal check as a UTF-8 HTML document. The template is scanned for placeholder fields
 * once, when the formatter is built. On each call the localized template is copied into a builder,
 * and every field replaces its placeholder with the formatted property value.
 */
using System.Collections.Generic;
using System.Text;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.DeviceAppEvo.Export
{
    class HtmlSealCheckFormatter : ISealCheckFormatter
    {
        private readonly string _htmlTemplate;
        private readonly ITextLocalizer _textLocalizer;
        private readonly IEnumerable<TemplateField> _templateFields;

        public HtmlSealCheckFormatter(string htmlTemplate, 
                                      ITemplateFieldFactory templateFieldFactory, 
                                      ITextLocalizer textLocalizer)
        {
            _htmlTemplate = htmlTemplate;
            _textLocalizer = textLocalizer;
            // Fields are found in the raw template here once and reused for every seal check this
            // instance formats.
            _templateFields = templateFieldFactory.CreateTemplateFields(_htmlTemplate);
        }

        public byte[] FormatSealCheck(SealCheck sealCheck)
        {
            // Localization runs on every call before filling, so the placeholders are replaced in
            // the localized text.
            var stringBuilder = InitializeFormatter(_textLocalizer.LocalizeText(_htmlTemplate));

            FillTemplateFields(sealCheck, stringBuilder);

            return GetBytes(stringBuilder);
        }

        private StringBuilder InitializeFormatter(string template)
        {
            return new StringBuilder(template);
        }

        private byte[] GetBytes(StringBuilder stringBuilder)
        {
            // Encoding.GetBytes emits no byte-order mark, so the bytes start directly with the
            // document text.
            return Encoding.UTF8.GetBytes(stringBuilder.ToString());
        }

        private void FillTemplateFields(SealCheck sealCheck, StringBuilder stringBuilder)
        {
            foreach (var templateField in _templateFields)
            {
                templateField.Fill(sealCheck, stringBuilder);
            }
        }
    }
}
