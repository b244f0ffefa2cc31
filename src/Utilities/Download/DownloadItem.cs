/*
 * Describes one file to fetch: the source asset, the target folder, the expected Size (which
 * ApiClient.GetAssetSizes may overwrite) and DownloadedBytes, which ApiClient.DownloadAsset
 * updates while it streams.
 */
using System.IO;
using BraviLor.Scripts.Models;

namespace BraviLor.Scripts.Utilities.Download
{
    /// <summary>
    /// Contains information about a downloading item
    /// </summary>
    public class DownloadItem
    {
        /// <summary>
        /// This is computed from DownloadUrl on each read; it is the key matched against the size
        /// reply and the name used on disk.
        /// </summary>
        public string FileName => Path.GetFileName(cachedAsset.DownloadUrl);
        public CachedAsset cachedAsset { get; private set; }
        public long DownloadedBytes;
        public string path { get; set; }
        public long Size { get; set; }

        public DownloadItem(CachedAsset cachedAsset, string path, long size)
        {
            Size = size;
            this.cachedAsset = cachedAsset;
            this.path = path;
            DownloadedBytes = 0;
        }
    }
}
