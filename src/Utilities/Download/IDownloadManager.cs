/*
 * Downloads a list of items, reporting DownloadStatus progress, given an attempt limit and an
 * interval in seconds; returns a bool.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace BraviLor.Scripts.Utilities.Download
{
    public interface IDownloadManager
    {
        UniTask<bool> TryDownload(List<DownloadItem> downloadItems, IProgress<DownloadStatus> progress, int maxAttempts, int attemptIntervalSeconds, CancellationToken cancellationToken);
    }
}
