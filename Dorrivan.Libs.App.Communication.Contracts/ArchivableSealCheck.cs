/*
 * Carries a seal check to be archived as a stream and its file name.
 */
namespace Dorrivan.Libs.App.Communication.Contracts
{
    public class ArchivableSealCheck
    {
        public System.IO.Stream Stream { get; set; }
        public string FileName { get; set; }
    }
}
