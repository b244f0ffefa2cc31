/*
 * A progress snapshot that pairs a message and description with a fraction and byte counts.
 */
namespace BraviLor.Scripts.Utilities.Download
{
    public struct DownloadStatus
    {
        public float Progress;
        public string MessageDescription { get; set; }
        public long DownloadedBytes;
        public long TotalDownloadBytes;
        public string Message;

        /// <summary>
        /// This allows positional unpacking in this order: var (message, description, progress,
        /// downloaded, total) = status;
        /// </summary>
        public void Deconstruct(out string message, out string description, out float progress, out long downloadedBytes, out long totalBytes)
        {
            message = Message;
            description = MessageDescription;
            progress = Progress;
            downloadedBytes = DownloadedBytes;
            totalBytes = TotalDownloadBytes;
        }
    }
}
