namespace Dorrivan.Libs.App.Logging.Contracts
{
    /// <summary>
    /// A row of the log table the Azure local store keeps next to the device errors.
    /// </summary>
    public class LogEntry
    {
        public string Id { get; set; }
    }
}
