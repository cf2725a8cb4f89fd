/*
 * Chooses the text formatter used for a named seal check property.
 */
namespace Dorrivan.DeviceAppEvo.Export.PropertyFormatter
{
    public interface ISealCheckPropertyFormatterFactory
    {
        ISealCheckFormatter CreateFormatter(string propertyName);
    }
}
