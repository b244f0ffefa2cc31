using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace BraviLor.Scripts.Utilities.Download
{
    public static class DownloadHelper
    {
        private const long BufferSize = 81920;

        /// <summary>
        /// Streams a successful response's body to the path, reporting the bytes written so far;
        /// an unsuccessful response writes nothing.
        /// </summary>
        public static async UniTask<HttpResponseMessage> DownloadFileToPath(HttpClient httpClient, string url, string path, IProgress<long> progress, CancellationToken cancellationToken)
        {
            var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return response;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var source = await response.Content.ReadAsStreamAsync(cancellationToken))
            using (var destination = File.Create(path))
            {
                await source.CopyToAsync(destination, BufferSize, progress, cancellationToken);
            }

            return response;
        }

        /// <summary>
        /// Drops the items whose file already stands in their folder.
        /// </summary>
        public static List<DownloadItem> FilterDownloadQueue(List<DownloadItem> downloadItems)
        {
            return downloadItems.Where(item => !File.Exists($"{item.path}/{item.FileName}")).ToList();
        }
    }
}
