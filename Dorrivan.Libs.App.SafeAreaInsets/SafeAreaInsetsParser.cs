/*
 * Reads safe area inset definitions from XML, where each InsetsForPhoneTypes child of the root
 * must carry phone-types, portrait-insets and landscape-insets attributes. The phone-types value
 * is split on semicolons, and every phone type gets its own record sharing that element's two
 * thickness values. Those values are converted by the Xamarin.Forms ThicknessTypeConverter.
 * Records come back in document order, flattened across all elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms;

namespace Dorrivan.Libs.App.SafeAreaInsets
{
    internal class SafeAreaInsetsParser : ISafeAreaInsetsParser
    {
        private static readonly string PhoneTypeAttributeName = "phone-types";
        private static readonly string LandscapeInsetsAttributeName = "landscape-insets";
        private static readonly string PortraitInsetsAttributeName = "portrait-insets";
        private static readonly string InsetsForDeviceElementName = "InsetsForPhoneTypes";
        private static readonly string ElementDoesNotContainAttributeExceptionMessage = 
            "Element does not contain a \"{0}\" attribute.\r\n\t{1}";

        private readonly ThicknessTypeConverter _thicknessTypeConverter;

        public SafeAreaInsetsParser(ThicknessTypeConverter thicknessTypeConverter)
        {
            _thicknessTypeConverter = thicknessTypeConverter;
        }

        public IEnumerable<Contracts.SafeAreaInsets> ParseSafeAreaInsets(XDocument document)
        {
            var safeAreaInsets = new List<Contracts.SafeAreaInsets>();

            var allInsetsForPhonesElements = GetAllInsetsElements(document);
            foreach (var element in allInsetsForPhonesElements) safeAreaInsets.AddRange(ParseSafeAreaInsetsFromElement(element));

            return safeAreaInsets;
        }

        private static IEnumerable<XElement> GetAllInsetsElements(XDocument document)
        {
            // A document without a root, or with no matching children, yields no elements and thus
            // an empty list rather than an error.
            return document.Root?.Elements(InsetsForDeviceElementName) ??
                   Enumerable.Empty<XElement>();
        }

        private static IEnumerable<string> GetPhoneTypes(XElement element)
        {
            // For example, "A;B" gives two phone types, A and B. The attribute must already be
            // checked to exist, since Attribute returns null otherwise.
            return element.Attribute(PhoneTypeAttributeName).Value.Split(';');
        }

        private static void CheckAttributeExists(XElement element, string attributeName)
        {
            // The message names the missing attribute and includes the element's XML so the
            // offending entry can be found.
            if (element.Attribute(attributeName) == null)
                throw new Exception(string.Format(ElementDoesNotContainAttributeExceptionMessage, 
                    attributeName, element));
        }

        private IEnumerable<Contracts.SafeAreaInsets> ParseSafeAreaInsetsFromElement(XElement element)
        {
            CheckAttributeExists(element, PhoneTypeAttributeName);
            CheckAttributeExists(element, PortraitInsetsAttributeName);
            CheckAttributeExists(element, LandscapeInsetsAttributeName);

            // Select is lazy, but AddRange in ParseSafeAreaInsets enumerates it at once, so
            // conversion errors surface during that call. Inset strings take the converter's
            // forms, such as "10", "10,20" or "1,2,3,4".
            return GetPhoneTypes(element).Select(phoneType => new Contracts.SafeAreaInsets
            {
                PhoneType = phoneType,
                LandscapeSafeAreaInsets = (Thickness) _thicknessTypeConverter
                    .ConvertFromInvariantString(element.Attribute(LandscapeInsetsAttributeName).Value),
                PortraitSafeAreaInsets = (Thickness) _thicknessTypeConverter
                    .ConvertFromInvariantString(element.Attribute(PortraitInsetsAttributeName).Value)
            });
        }
    }
}
