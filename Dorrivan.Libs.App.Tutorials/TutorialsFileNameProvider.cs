/*
 * Builds the tutorials XML file name for a locale by upper-casing the locale's language and
 * wrapping it in a fixed prefix and extension.
 */
using System;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Tutorials.Contracts;

namespace Dorrivan.Libs.App.Tutorials
{
    public class TutorialsFileNameProvider : ITutorialsFileNameProvider
    {
        #region Constructors

        public TutorialsFileNameProvider()
        {
        }

        #endregion
        
        #region ITutorialsFileNameProvider implementation

        public string GetFileName(Locale locale)
        {
            // For a locale whose Language is "en" this returns "Tutorials_EN.xml"; a null Language
            // throws NullReferenceException.
            return "Tutorials_" + locale.Language.ToUpperInvariant() + ".xml";
        }

        #endregion
    }
}
