/*
 * Holds an archived seal check as string data with its file name.
 */
namespace Dorrivan.Libs.App.Communication.Contracts
{
    public class ArchivedSealCheck
    {
        public string Data { get; set; }
        public string FileName { get; set; }
    }
}
