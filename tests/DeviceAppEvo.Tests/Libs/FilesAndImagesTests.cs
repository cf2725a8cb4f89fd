/*
 * Tests CSS injection and image file storage. The class acts as the inner string document
 * provider, whose HTML holds the injection marker; the decorator replaces that marker with style
 * rules built from four colours. The image test points the images module at a temporary folder and
 * saves, reads and deletes a file under a generated name.
 */
using System;
using System.IO;
using Dorrivan.Libs.App.FileIO;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Images;
using Dorrivan.Libs.App.Images.Contracts;
using Dorrivan.Libs.App.PlatformValues.Contracts;
using Prism.Ioc;
using Xamarin.Forms;
using Xunit;

namespace DeviceAppEvo.Tests.Libs
{
    public class FilesAndImagesTests : IStringDocumentProvider
    {
        /// <summary>
        /// Each test instance gets a new temporary folder, so image files from different tests
        /// don't meet.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        [Fact]
        public void Theme_colours_are_injected_as_css_at_the_marker()
        {
            var decorator = new InjectCssResourceDocumentProviderDecorator(this)
            {
                HeaderColor = new Color(1, 0.5, 0), BackgroundColor = Color.Black, TextColor = Color.White, LinkColor = new Color(0, 0, 1)
            };

            // Components 1, 0.5, 0 are expected as #ff7f00, so 0.5 becomes 7f, that is 127 of 255.
            // Each rule ends in a CRLF, and the marker comment is replaced while the surrounding
            // style tags stay.
            Assert.Equal("<style>h1 { color: #ff7f00; }\r\nbody { background-color: #000000; color: #ffffff; }\r\na { color: #0000ff; }\r\n</style><p>x</p>",
                decorator.GetStringDocument());
        }

        [Fact]
        public void Images_are_saved_in_a_new_image_folder_read_and_deleted()
        {
            var container = Modules.Load(new ImagesModule());
            container.RegisterInstance<IPlatformValues>(new TestPlatformValues(_folder));
            var images = container.Resolve<IImageProvider>();
            var name = images.CreateUniqueImageFileName("jpg");

            images.SaveImage(name, new byte[] { 1, 2 });

            Assert.EndsWith(".jpg", name);
            Assert.Equal(new byte[] { 1, 2 }, images.ReadImage(name));
            images.DeleteImage(name);
            // The file is expected under the "img" subfolder, the ImageFolderPath that
            // TestPlatformValues gives for this folder.
            Assert.False(File.Exists(Path.Combine(_folder, "img", name)));
        }

        public string GetStringDocument() => "<style><!-- INJECT_CSS --></style><p>x</p>";

        public void CopyToFolder(string folder, bool overwrite) => throw new NotSupportedException();
    }
}
