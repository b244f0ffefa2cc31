/*
 * Exercises DownloadManager and ApiClient against the shared server's asset endpoint. The Download
 * helper turns each file name into a DownloadItem whose URL is ApiUrl + "AssetsApi/" + name. It
 * runs TryDownload with the given key, and StatusLog captures every progress report for the
 * assertions. The tests cover a full copy, a wrong key, a missing file with a retry, and which key
 * ApiClient sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Utilities.Download;
using BraviLor.Scripts.ViewModels;
using Xunit;
using static BraviLor.Scripts.Tests.ApiServerFixture;

namespace BraviLor.Scripts.Tests
{
    [Collection(ApiCollection.Name)]
    public class DownloadTests
    {
        /// <summary>
        /// Reports can arrive on other threads and after TryDownload returns, so writes are locked
        /// and Statuses returns a snapshot copy.
        /// </summary>
        private class StatusLog : IProgress<DownloadStatus>
        {
            private readonly List<DownloadStatus> _statuses = new List<DownloadStatus>();

            public void Report(DownloadStatus status)
            {
                lock (_statuses)
                {
                    _statuses.Add(status);
                }
            }

            public DownloadStatus[] Statuses
            {
                get
                {
                    lock (_statuses)
                    {
                        return _statuses.ToArray();
                    }
                }
            }
        }

        private readonly ApiServerFixture _fixture;

        public DownloadTests(ApiServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task TryDownload_BringsEveryAssetWithProgress()
        {
            var folder = Path.Combine(_fixture.Folder, "download");
            var log = new StatusLog();

            // Both files come from development 1's key, and success is reported only when every
            // item arrives.
            Assert.True(await Download(KeyOne, folder, log, "plan.txt", "prices.txt"));

            foreach (var fileName in new[] { "plan.txt", "prices.txt" })
            {
                Assert.Equal(File.ReadAllText(Path.Combine(_fixture.AssetsFolder, fileName)), File.ReadAllText(Path.Combine(folder, fileName)));
            }
            // The test expects no partial files named *.temp left behind after a successful
            // download.
            Assert.Empty(Directory.GetFiles(folder, "*.temp"));
            // Byte counts reach the log through Progress<T> callbacks, which may run after the download.
            Assert.True(SpinWait.SpinUntil(() => log.Statuses.Any(status => status.Progress == 1f), TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public async Task TryDownload_FailsWithTheAuthenticationMessageForAWrongKey()
        {
            var log = new StatusLog();

            // A key the server rejects makes TryDownload return false, and the last report carries
            // the authentication message.
            Assert.False(await Download("wrong-key", Path.Combine(_fixture.Folder, "unauthorised"), log, "plan.txt"));

            Assert.Equal("Authentication failed with the server.\nPlease check your credentials.", log.Statuses.Last().MessageDescription);
        }

        [Fact]
        public async Task TryDownload_RetriesThenFailsForAMissingAsset()
        {
            var folder = Path.Combine(_fixture.Folder, "missing");
            var log = new StatusLog();

            Assert.False(await Download(KeyOne, folder, log, "missing.txt"));

            // A failed attempt reports the retry message with progress reset to 0 before trying
            // again.
            Assert.Contains(log.Statuses, status => status.Message == "Download failed. Re-attempting in 1 seconds..." && status.Progress == 0f);
            Assert.Equal("Download failed.", log.Statuses.Last().Message);
            // After the final failure no file exists at the target path.
            Assert.False(File.Exists(Path.Combine(folder, "missing.txt")));
        }

        [Fact]
        public async Task Request_SendsTheActiveDevelopmentsKey()
        {
            // The same ApiClient serves both calls, and the response is the server's raw JSON with
            // its own lowercase property names.
            var appViewModel = new ApplicationViewModel { ActiveDevelopmentInfo = new DevelopmentInfo { Id = 1, RegistrationKey = KeyOne } };
            var apiClient = new ApiClient(appViewModel, _fixture.Settings());

            Assert.Equal("{\"name\":\"Oak Park\"}", await apiClient.Request("api/v1/GetDevelopmentSettings/1/False"));

            // Replacing ActiveDevelopmentInfo between calls is enough to switch to KeyTwo and get
            // Elm's settings, so the key is read for each request.
            appViewModel.ActiveDevelopmentInfo = new DevelopmentInfo { Id = 2, RegistrationKey = KeyTwo };
            Assert.Equal("{\"name\":\"Elm Park\"}", await apiClient.Request("api/v1/GetDevelopmentSettings/2/False"));
        }

        private async Task<bool> Download(string key, string folder, StatusLog log, params string[] fileNames)
        {
            var appViewModel = new ApplicationViewModel { ActiveDevelopmentInfo = new DevelopmentInfo { Id = 1, RegistrationKey = key } };
            // Each call builds its own view model, client and manager, so no download state
            // carries over between tests.
            var downloadManager = new DownloadManager(new ApiClient(appViewModel, _fixture.Settings()));
            var downloadItems = fileNames
                .Select(fileName => new DownloadItem(new CachedAsset { DownloadUrl = _fixture.ApiUrl + "AssetsApi/" + fileName }, folder, 0))
                .ToList();
            // CancellationToken.None means these downloads are never cancelled.
            return await downloadManager.TryDownload(downloadItems, log, 1, 1, CancellationToken.None);
        }
    }
}
