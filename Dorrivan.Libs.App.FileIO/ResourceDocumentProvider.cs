/*
 * Exposes one embedded manifest resource of an assembly as text, as a parsed XDocument, or as a
 * file copied to disk. The resource name is the namespace and file name joined with a dot and is
 * fixed in the constructor, while the copy keeps the plain file name. Exists checks the assembly's
 * resource list; the read paths open a new stream on each call and throw FileNotFoundException
 * when the resource is missing.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Dorrivan.Libs.App.FileIO.Contracts;

namespace Dorrivan.Libs.App.FileIO
{
    public class ResourceDocumentProvider : IXDocumentProvider, IDocumentProvider, IStringDocumentProvider
    {
        private readonly Assembly _assembly;
        private readonly string _fileName;
        private readonly string _namespace;
        private readonly string _baseFileName;

        public ResourceDocumentProvider(Assembly assembly, string @namespace, string fileName)
        {
            _assembly = assembly;
            _namespace = @namespace;
            // _namespace must already be set because GetFullyQualifiedFileName reads it; for
            // namespace "App.Resources" and "Texts.xml" the lookup name is
            // "App.Resources.Texts.xml", and _baseFileName keeps "Texts.xml" for the copy
            // destination.
            _fileName = GetFullyQualifiedFileName(fileName);
            _baseFileName = fileName;
        }

        public bool Exists()
        {
            // The match is exact and case-sensitive against the full namespace-qualified name.
            return _assembly.GetManifestResourceNames().Contains(_fileName);
        }

        public void CopyToFolder(string folder, bool overwrite)
        {
            string destinationFilePath = GetDestinationFilePath(folder);
            // An existing destination is left as it is unless overwrite is true, in which case
            // File.Create truncates it.
            if (SkipWritingFile(destinationFilePath, overwrite)) return;

            // A missing resource gives a null stream here, which throws before the destination is touched.
            using (var sourceStream = GetResourceStream())
            {
                if (sourceStream == null) throw new FileNotFoundException();
                WriteStreamToFile(destinationFilePath, sourceStream);
            }
        }

        public string GetStringDocument()
        {
            return ReadTextFromResourceFile();
        }

        public XDocument GetXDocument()
        {
            string text = ReadTextFromResourceFile();
            // XDocument.Parse throws on text that is not well-formed XML.
            return XDocument.Parse(text);
        }

        private static string ReadTextFromStream(Stream stream)
        {
            // Disposing the reader also disposes the resource stream.
            using (var reader = new StreamReader(stream))
            {
                string xmlcontent = reader.ReadToEnd();
                return xmlcontent;
            }
        }

        private static bool SkipWritingFile(string filePath, bool overwrite)
        {
            bool fileExists = File.Exists(filePath);
            return fileExists && !overwrite;
        }

        private static void WriteStreamToFile(string filePath, Stream stream)
        {
            using (var outputStream = File.Create(filePath))
            {
                stream.CopyTo(outputStream);
            }
        }

        private string GetDestinationFilePath(string folder)
        {
            return Path.Combine(folder, _baseFileName);
        }

        private string GetFullyQualifiedFileName(string fileName)
        {
            return $"{_namespace}.{fileName}";
        }

        private Stream GetResourceStream()
        {
            return _assembly.GetManifestResourceStream(_fileName);
        }

        private string ReadTextFromResourceFile()
        {
            Stream stream = GetResourceStream();
            if (stream == null)
            {
                throw new FileNotFoundException();
            }
            return ReadTextFromStream(stream);
        }
    }
}
