/*
 * Returns the first non-whitespace value among the configured property names, checked in order. If
 * there is none, it returns "?".
 */
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.Libs.App.Contacts
{
    public class ContactSortingPropertyMapper
    {
        private readonly string[] _propertyNames;

        public ContactSortingPropertyMapper(params string[] propertyNames)
        {
            _propertyNames = propertyNames;
        }

        public string MapSortingProperty(Contact contact)
        {
            // For example, with ("FamilyName","GivenName"), a contact with a blank family name and
            // given name "Bo" yields "Bo"; an empty list always yields "?".
            foreach (var propertyName in _propertyNames)
            {
                var propVal = contact.GetPropertyValue<string>(propertyName);
                if (!string.IsNullOrWhiteSpace(propVal))
                {
                    return propVal;
                }
            }
            return "?";
        }
    }
}
