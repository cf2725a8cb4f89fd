/*
 * Declares turning a template string into a sequence of placeholder fields.
 */
using System.Collections.Generic;


namespace Dorrivan.Libs.App.Globalization.Contracts
{
    public interface ILocalizableFieldFactory
    {
        IEnumerable<ILocalizableField> CreateLocalizableFields(string template);
    }
}
