/*
 * Turns a tutorials XML document into an array of named groups. Each direct "Group" child of the
 * root becomes one group of Tutorial objects, built from that group's "Tutorial" children.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Dorrivan.Libs.App.Tutorials.Contracts;

namespace Dorrivan.Libs.App.Tutorials
{
    public class TutorialsParser : ITutorialsParser
    {
        #region Constructors

        public TutorialsParser()
        {
        }
        #endregion

        #region ITutorialsParser implementation

        public Core.Group<Tutorial>[] ParseTutorials(XDocument document)
        {
            if (document.Root == null)
                throw new ArgumentException("The tutorials document must have a root element.");

            // ToArray forces the whole document to be read here, so a nameless group throws from
            // this call. Children of the root not named "Group" are ignored, and a root with no
            // groups yields an empty array.
            return document.Root
                .Elements("Group")
                .Select(e => new Core.Group<Tutorial>(TutorialsFromGroupElement(e), GroupNameFrom(e)))
                .ToArray();
        }

        #endregion

        #region Privates

        private static string GroupNameFrom(XElement e)
        {
            // Only a missing name attribute throws; an empty name is accepted.
            var groupNameAttribute = e.Attribute("name");
            if (groupNameAttribute == null)
                throw new ArgumentException("Every tutorial group must have a name.");
            return groupNameAttribute.Value;
        }

        private Tutorial[] TutorialsFromGroupElement(XElement groupElement)
        {
            // A group with no "Tutorial" children gives an empty array. A missing attribute leaves
            // its property null.
            return groupElement.Elements("Tutorial")
                .Select(e => new Tutorial
                {
                    Title = e.Attribute("title")?.Value,
                    Description = e.Attribute("description")?.Value,
                    PreviewImage = FromBase64(e.Attribute("preview")?.Value),
                    VideoId = e.Attribute("video")?.Value
                })
                .ToArray();
        }

        private byte[] FromBase64(string value)
        {
            // A missing preview gives an empty array; text that is not valid base64 makes
            // Convert.FromBase64String throw FormatException.
            return value == null ? new byte[0] : Convert.FromBase64String(value);
        }

        #endregion
    }
}
