namespace Launcher.Launcher.Runtime.Data
{
    /// <summary>
    /// One reading of a running operation's progress, as the launcher screen shows it.
    /// </summary>
    public class ProgressState
    {
        public ProgressState(long processedBytes, long totalBytes, string message)
        {
            ProcessedBytes = processedBytes;
            TotalBytes = totalBytes;
            Message = message;
        }

        public long TotalBytes { get; }

        public long ProcessedBytes { get; }

        public string Message { get; }

        /// <summary>
        /// Whole percent of the processed bytes, 0 while the total is unknown.
        /// </summary>
        public int Percent => TotalBytes > 0 ? (int) (ProcessedBytes * 100 / TotalBytes) : 0;

        public string GetDescription()
        {
            return Message;
        }
    }
}
