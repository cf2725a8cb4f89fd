/*
 * Builds the template fields of an HTML template by passing it, together with the property
 * formatter factory given at construction, to TemplateField's static scanner; the result has one
 * field per distinct placeholder.
 */
using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.Export.PropertyFormatter;

namespace Dorrivan.DeviceAppEvo.Export
{
    class TemplateFieldFactory : ITemplateFieldFactory
    {
        private readonly ISealCheckPropertyFormatterFactory _sealCheckPropertyFormatterFactory;

        public TemplateFieldFactory(ISealCheckPropertyFormatterFactory sealCheckPropertyFormatterFactory)
        {
            _sealCheckPropertyFormatterFactory = sealCheckPropertyFormatterFactory;
        }

        public IEnumerable<TemplateField> CreateTemplateFields(string htmlTemplate)
        {
            return TemplateField.GetTemplateFields(htmlTemplate, _sealCheckPropertyFormatterFactory);
            
        }
    }
}
