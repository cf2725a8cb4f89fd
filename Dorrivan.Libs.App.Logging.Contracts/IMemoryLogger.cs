namespace Dorrivan.Libs.App.Logging.Contracts
{
    /// <summary>
    /// Samples the memory use periodically once started; Info tags each sample, e.g. with the
    /// current page.
    /// </summary>
    public interface IMemoryLogger
    {
        string Info { get; set; }

        bool LogToCsvFile { get; set; }

        void Start();
    }
}
