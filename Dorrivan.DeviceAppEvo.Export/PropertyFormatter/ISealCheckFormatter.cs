/*
 * Turns one property of a seal check into text for a template.
 */
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Export.PropertyFormatter
{
    public interface ISealCheckFormatter
    {
        string Format(SealCheck sealCheck);
    }
}
