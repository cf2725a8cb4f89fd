/*
 * Round-trips two files through a zip archive built from the compression module's registrations.
 * Files are added from in-memory streams, and the archive is closed into one stream. That stream
 * is then reopened, and its entries are read back with their names and content.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Compression;
using Dorrivan.Libs.App.Compression.Contracts;
using Prism.Ioc;
using Xunit;

namespace DeviceAppEvo.Tests.Libs
{
    public class CompressionTests
    {
        [Fact]
        public async Task Files_added_to_an_archive_are_read_back_from_its_stream()
        {
            var factory = Modules.Load(new CompressionModule()).Resolve<IZipArchiveFactory>();
            var archive = factory.CreateZipArchive();
            await archive.AddFileAsync("app.db", new MemoryStream(new byte[] { 1, 2, 3 }));
            await archive.AddFileAsync("img/a.jpg", new MemoryStream(Encoding.UTF8.GetBytes("jpeg")));

            // CloseAndGetStream comes after every AddFileAsync call. The reopened archive is
            // expected to list entries in the order they were added, with the folder part of
            // "img/a.jpg" kept.
            var files = factory.CreateZipArchive(archive.CloseAndGetStream()).GetAllFiles();

            Assert.Equal(new[] { "app.db", "img/a.jpg" }, files.Select(f => f.FileName));
            var content = new MemoryStream();
            files[1].Stream.CopyTo(content);
            Assert.Equal("jpeg", Encoding.UTF8.GetString(content.ToArray()));
        }
    }
}
