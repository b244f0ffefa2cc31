/*
 * Download client: authentication taking an attempt count and an interval in seconds, a size
 * lookup for download items, and the download of one item with progress.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace BraviLor.Scripts.Utilities.Download
{
    public interface IApiClient
    {
        UniTask<bool> Authenticate(int attempts, float intervalSeconds);
        UniTask<List<DownloadItem>> GetAssetSizes(List<DownloadItem> downloadItems, CancellationToken cancellationToken);
        UniTask<DownloadResult> DownloadAsset(DownloadItem downloadItem, IProgress<DownloadItem> progress, CancellationToken cancellationToken);
    }
}
