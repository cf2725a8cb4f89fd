namespace Dorrivan.Libs.App.Logging.Contracts
{
    /// <summary>
    /// One memory sample: the heap's limit, its current size and the free part of it.
    /// </summary>
    public class MemoryInfo
    {
        public MemoryValue MaxMemory { get; set; }

        public MemoryValue FreeMemory { get; set; }

        public MemoryValue TotalMemory { get; set; }

        public MemoryValue UsedMemory => TotalMemory - FreeMemory;

        /// <summary>
        /// Used share of the current heap, 0 to 1.
        /// </summary>
        public double UsageTotal => UsedMemory / TotalMemory;

        /// <summary>
        /// Used share of the heap's limit, 0 to 1.
        /// </summary>
        public double UsageMax => UsedMemory / MaxMemory;

        public override string ToString()
        {
            return $"Used: {UsedMemory} ({UsageTotal:P}), Free: {FreeMemory}, Total: {TotalMemory}, Max: {MaxMemory} ({UsageMax:P})";
        }
    }
}
