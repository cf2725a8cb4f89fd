/*
 * Turns one seal check into the bytes of a finished document.
 */
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Export
{
    public interface ISealCheckFormatter
    {
        byte[] FormatSealCheck(SealCheck sealCheck);
    }
}
