/*
 * Downloads a batch of assets with retries and reports aggregate byte progress. TryDownload
 * repeats Download until no item fails or the attempts run out. Each Download pass first runs
 * PreDownloadProcess: it reports a preparing status, authenticates, asks the API client for asset
 * sizes, and sorts the queue largest first. Every item is then started at once, throttled by a
 * semaphore sized to ServicePointManager.DefaultConnectionLimit. Any item's progress callback
 * recomputes totals over the whole queue. The progress sink, queue, total size and semaphore live
 * in fields shared across these calls, so calls to TryDownload on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;

using System.Net;
using System.Threading.Tasks;

using UnityEngine;

namespace BraviLor.Scripts.Utilities.Download
{
    public class DownloadManager : IDownloadManager
    {
        public DownloadManager(IApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        public async UniTask<bool> TryDownload(List<DownloadItem> downloadItems, IProgress<DownloadStatus> progress, int maxAttempts, int attemptIntervalSeconds, CancellationToken cancellationToken)
        {
            // An empty list returns true without authenticating or reporting any status.
            if (downloadItems.Count < 1)
            {
                return true;
            }
            // Stored before the first Download, because PreDownloadProcess and the per-item
            // progress callbacks report through this field.
            _progress = progress;
            
            // Download runs up to maxAttempts + 1 times. With maxAttempts 2, passes 1 and 2 fail
            // and retry, and pass 3 fails at attempt 2 and breaks; maxAttempts 0 allows a single
            // pass.
            var attempt = 0;
            while (true)
            {
                var results = await Download(downloadItems, cancellationToken);
                // Null when authentication or the size request failed; that failure is already
                // reported.
                if (results == null)
                {
                    return false;
                }

                // An empty set of failures means every item completed.
                if (!results.Any())
                {
                    return true;
                }

                // Download failed. Wait some time to re-attempt
                await UniTask.Delay(TimeSpan.FromSeconds(1), DelayType.DeltaTime, PlayerLoopTiming.Update, cancellationToken);
                // Checked after the one-second pause, so the final failure waits that second
                // before the failed status is reported.
                if (attempt >= maxAttempts)
                {
                    break;
                }
                
                // The countdown reuses the byte totals from the failed pass and changes only the
                // message. With attemptIntervalSeconds 3 it reports 3, 2 and 1, one second apart;
                // cancellation during any delay throws out of TryDownload.
                var status = GetStatusProgress();
                for (var seconds = attemptIntervalSeconds; seconds > 0; seconds--)
                {
                    status.Message = $"Download failed. Re-attempting in {seconds} seconds...";
                    _progress.Report(status);
                    Debug.LogWarning(status.Message);
                    await UniTask.Delay(TimeSpan.FromSeconds(1), DelayType.DeltaTime, PlayerLoopTiming.Update, cancellationToken);
                }
                // The next pass works on the list FilterDownloadQueue returns for the current
                // items, not on the failed results.
                downloadItems = DownloadHelper.FilterDownloadQueue(downloadItems);
                attempt++;
            }

            // Reached only through the break once the attempts are used up.
            var failedStatus = new DownloadStatus
            {
                Message = "Download failed.",
                MessageDescription = "Could not finish downloading.\nPlease re-launch the app to try again."
            };
            _progress.Report(failedStatus);
            return false;
        }

        
        
        private async UniTask<IEnumerable<DownloadResult>> Download(List<DownloadItem> downloadItems, CancellationToken cancellationToken)
        {

            // Kept in a field because GetStatusProgress sums bytes over this queue from every
            // progress callback.
            _downloadQueue = await PreDownloadProcess(downloadItems, cancellationToken);
            if (_downloadQueue == null)
            {
                // Pre-download process failed
                return null;
            }

            // Initial and maximum counts both equal the connection limit, so with a limit of 2 at
            // most two DownloadAsset calls are past WaitAsync at once.
            var connectionLimit = ServicePointManager.DefaultConnectionLimit;
            _semaphore = new SemaphoreSlim(connectionLimit, connectionLimit);

            // ToArray starts every download now; each one then waits on the semaphore.
            var tasks = _downloadQueue
                .Select(download => DownloadAsset(download, cancellationToken))
                .ToArray();

            try
            {
                var results = await Task.WhenAll(tasks);
                // Task.WhenAll keeps input order; only results that did not complete are passed on
                // to the retry loop.
                return results.Where(result => !result.IsCompleted); // Return all non-successful results
            }
            catch (Exception e)
            {
                // An exception that escapes a task, such as cancellation inside WaitAsync, which
                // sits outside DownloadAsset's try, turns every input item into a failed result
                // carrying that exception, so the retry loop still sees failures.
                Debug.Log(e);
                return downloadItems.ConvertAll(_ => new DownloadResult
                {
                    IsCompleted = false,
                    StatusCode = default(HttpStatusCode),
                    Exception = e
                });
            }
            finally
            {
                // Task.WhenAll has waited for every task by this point, so no DownloadAsset still
                // holds the semaphore when it is disposed.
                _semaphore.Dispose();
            }
        }

        private async UniTask<List<DownloadItem>> PreDownloadProcess(List<DownloadItem> downloadItems, CancellationToken cancellationToken)
        {
            var status = new DownloadStatus
            {
                Progress = 0,
                DownloadedBytes = 0,
                TotalDownloadBytes = 0,
                Message = "Preparing to download...",
                MessageDescription = string.Empty
            };
            // The first report has zero bytes and zero progress, before authentication starts.
            _progress.Report(status);

            var authenticated = await TryAuthenticate();
            if (!authenticated)
            {
                status.Message = "Download failed.";
                status.MessageDescription = "Authentication failed with the server.\nPlease check your credentials.";
                Debug.LogWarning(status.MessageDescription);
                _progress.Report(status);
                return null;
            }

            // A null queue from the API client means the size request failed. Otherwise the
            // returned items carry the sizes used below.
            var downloadQueue = await _apiClient.GetAssetSizes(downloadItems, cancellationToken);
            if (downloadQueue == null)
            {
                status.Message = "Download failed.";
                status.MessageDescription = "Could not retrieve asset size data from the server.";
                Debug.LogWarning(status.MessageDescription);
                _progress.Report(status);
                return null;
            }
            
            // The progress denominator is summed over the Size values of the input items.
            _downloadQueueSize = downloadItems.Sum(item => item.Size);
            // Sorts in descending order; for example, sizes 10, 300 and 50 become 300, 50 and 10,
            // so the largest files start first.
            downloadQueue.Sort((lhs, rhs) => rhs.Size.CompareTo(lhs.Size)); // Most size to least
            return downloadQueue;
        }

        private async Task<DownloadResult> DownloadAsset(DownloadItem downloadItem, CancellationToken cancellationToken)
        {
            await _semaphore.WaitAsync(cancellationToken);
            // Created before the try, so a thrown exception still yields a result with IsCompleted
            // false rather than a faulted task.
            var result = new DownloadResult { IsCompleted = false, StatusCode = default(HttpStatusCode), Exception = null };
            try
            {
                // The handler ignores the reported item and recomputes totals over the whole
                // queue. Progress<T> invokes it on the synchronization context captured here.
                var progress = new Progress<DownloadItem>(_ => { OnDownloadProgress(); });
                result = await _apiClient.DownloadAsset(downloadItem, progress, cancellationToken);
                return result;
            }
            catch (Exception e)
            {
                // The exception is stored and logged rather than rethrown, so one failed asset
                // does not fault Task.WhenAll.
                result.Exception = e;
                Debug.LogWarning($"Failed to download asset with the filename: {downloadItem.FileName}\n{e}");
                return result;
            }
            finally
            {
                // Released whether the download succeeded or threw, so the items waiting on the
                // semaphore can proceed.
                _semaphore.Release();
            }
        }
        
        private async Task<bool> TryAuthenticate()
        {
            const int maxAttempts = 3;
            const float attemptIntervalSeconds = 1f;
            // Passes three attempts and a one-second interval to the API client's Authenticate.
            return await _apiClient.Authenticate(maxAttempts, attemptIntervalSeconds);
        }

        
        
        private void OnDownloadProgress()
        {
            var statusProgress = GetStatusProgress();
            _progress.Report(statusProgress);
        }

        private DownloadStatus GetStatusProgress()
        {
            // Sums DownloadedBytes over every queued item, completed or not.
            var downloadQueueCurrentSize = _downloadQueue.Sum(item => item.DownloadedBytes);
            
            // Decimal division avoids integer truncation, e.g. 512 of 2048 bytes gives 0.25. A
            // total of zero gives 0.
            var progress = _downloadQueueSize == 0 ? 0 : (decimal)downloadQueueCurrentSize / _downloadQueueSize;
            var statusProgress = new DownloadStatus
            {
                Progress = Mathf.Clamp01((float)progress),
                DownloadedBytes = downloadQueueCurrentSize,
                TotalDownloadBytes = _downloadQueueSize
            };
            return statusProgress;
        }

        
        
        private readonly IApiClient _apiClient;
        private SemaphoreSlim _semaphore;
        private List<DownloadItem> _downloadQueue;
        /// <summary>
        /// Set once per pass in PreDownloadProcess and read on every progress report.
        /// </summary>
        private long _downloadQueueSize;
        private IProgress<DownloadStatus> _progress;
        private CancellationTokenSource _cancellationTokenSource;
    }
}
