/*
 * Builds the placeholder fields found in an HTML template string.
 */
using System.Collections.Generic;

namespace Dorrivan.DeviceAppEvo.Export
{
    interface ITemplateFieldFactory
    {
        IEnumerable<TemplateField> CreateTemplateFields(string htmlTemplate);
    }
}
