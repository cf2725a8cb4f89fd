/*
 * Checks the manuals and tutorials modules through one shared container. It covers parsing the
 * manuals list and the tutorials XML, the list file names per language, and turning a web
 * exception into a download error.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Manuals;
using Dorrivan.Libs.App.Tutorials;
using Dorrivan.Libs.App.Manuals.Contracts;
using Dorrivan.Libs.App.Tutorials.Contracts;
using Prism.Ioc;
using Xunit;

namespace DeviceAppEvo.Tests.Libs
{
    public class ManualsAndTutorialsTests
    {
        private readonly IContainerExtension _container = Modules.Load(new ManualsModule(), new TutorialsModule());

        [Fact]
        public void Manuals_list_is_parsed_with_large_sizes_and_missing_attributes()
        {
            var manuals = _container.Resolve<IManualsListParser>().ParseManuals(XDocument.Parse(
                "<Manuals><Manual deviceTypeName='MELAtherm 10' fileName='mt10.pdf' fileSize='3000000000'/><Manual/></Manuals>")).ToArray();

            // fileSize 3000000000 is above int's range, so it is expected to be read as a long.
            Assert.Equal(("MELAtherm 10", "mt10.pdf", 3000000000L), (manuals[0].DeviceTypeName, manuals[0].FileName, manuals[0].FileSize));
            // A Manual element without attributes gives empty strings and size 0. An empty
            // document gives no manuals.
            Assert.Equal((string.Empty, string.Empty, 0L), (manuals[1].DeviceTypeName, manuals[1].FileName, manuals[1].FileSize));
            Assert.Empty(_container.Resolve<IManualsListParser>().ParseManuals(new XDocument()));
        }

        [Fact]
        public void List_file_names_follow_the_language()
        {
            var locale = Locale.Create("de");

            // Language "de" is expected to give the upper-case suffix _DE for both list files.
            Assert.Equal("Manuals_DE.xml", _container.Resolve<IManualsListFileNameProvider>().GetFileName(locale));
            Assert.Equal("Tutorials_DE.xml", _container.Resolve<ITutorialsFileNameProvider>().GetFileName(locale));
        }

        [Fact]
        public void A_failed_download_is_reported_as_such()
        {
            Assert.Equal(ManualDownloadError.DownloadFailed,
                _container.Resolve<IManualDownloadErrorFactory>().CreateForException(new System.Net.WebException()));
        }

        [Fact]
        public void Tutorials_are_parsed_into_named_groups()
        {
            // The preview text is expected to decode to the bytes 1, 2, 3, and a tutorial without
            // one gets an empty array. A group with no tutorials still appears, empty, and groups
            // keep their document order.
            var groups = _container.Resolve<ITutorialsParser>().ParseTutorials(XDocument.Parse(
                "<Tutorials><Group name='Start'><Tutorial title='T1' description='D1' preview='AQID' video='v1'/><Tutorial title='T2'/></Group>" +
                "<Group name='Care'/></Tutorials>"));

            Assert.Equal(new[] { "Start", "Care" }, groups.Select(g => g.GroupHeader));
            var first = groups[0][0];
            Assert.Equal(("T1", "D1", "v1"), (first.Title, first.Description, first.VideoId));
            Assert.Equal(new byte[] { 1, 2, 3 }, first.PreviewImage);
            Assert.Empty(groups[0][1].PreviewImage);
            Assert.Empty(groups[1]);
        }

        [Theory]
        [InlineData("<Tutorials><Group><Tutorial title='T'/></Group></Tutorials>")]
        [InlineData("<Tutorials><Group name='G'><Tutorial preview='not base64!'/></Group></Tutorials>")]
        public void Unnamed_groups_and_broken_previews_fail_the_parse(string xml)
        {
            Assert.ThrowsAny<Exception>(() => _container.Resolve<ITutorialsParser>().ParseTutorials(XDocument.Parse(xml)));
        }
    }
}
