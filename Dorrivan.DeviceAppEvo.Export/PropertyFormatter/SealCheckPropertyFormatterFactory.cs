/*
 * Picks the property formatter for a placeholder name: ImageSource gets the Base64 formatter held
 * by this factory, and any other name gets a new default formatter.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorrivan.DeviceAppEvo.Export.PropertyFormatter
{
    class SealCheckPropertyFormatterFactory : ISealCheckPropertyFormatterFactory
    {
        private readonly Dictionary<string, ISealCheckFormatter> _formatters = new Dictionary<string, ISealCheckFormatter>
                                                                               {
                                                                                   {"ImageSource", new Base64Formatter("ImageSource")}
                                                                               };

        public ISealCheckFormatter CreateFormatter(string propertyName)
        {
            // Names compare case-sensitively, so imageSource falls back to the default formatter;
            // the fallback object is built on every call, even when a match is found.
            return
                _formatters.Where(kvp => kvp.Key == propertyName)
                           .Select(kvp => kvp.Value)
                           .DefaultIfEmpty(new DefaultSealCheckPropertyFormatter(propertyName))
                           .FirstOrDefault();
        }
    }
}
