/*
 * Talks to the server's AssetsApi endpoints through one shared HttpClient: it authenticates, sends
 * GET and POST requests, looks up file sizes in a batch and downloads single files. Every request
 * first passes through UpdateHeaders, which resets the Registration-Key default header from the
 * active development info. As a result, each call carries the key that is active at send time.
 * URLs are built by joining AppSettings.ApiUrl directly to a relative path with no leading slash,
 * so ApiUrl must end with a separator. Downloads are written to a ".temp" file and renamed to the
 * final name only after a successful, uncancelled response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Services;
using BraviLor.Scripts.ViewModels;
using UnityEngine;

namespace BraviLor.Scripts.Utilities.Download
{
    public class ApiClient : IApiClient
    {
        private readonly ApplicationViewModel _appViewModel;
        private readonly HttpClient _httpClient;
        private readonly SettingsService _settingsService;

        public ApiClient(ApplicationViewModel appViewModel, SettingsService settingsService)
        {
            this._appViewModel = appViewModel;
            this._settingsService = settingsService;

            // These ServicePointManager values are static and process-wide, not tied to this
            // client: they allow 20 connections per endpoint and refresh DNS every 120000 ms.
            ServicePointManager.DefaultConnectionLimit = 20;
            ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(2).TotalMilliseconds;
            
            // One client serves every call, so its DefaultRequestHeaders are shared by all
            // requests made through this instance.
            this._httpClient = new HttpClient();
        }

        /// <summary>
        /// Attempt to authenticate with the server, retrying if it fails
        /// </summary>
        /// <returns></returns>
        public async UniTask<bool> Authenticate(int attempts, float intervalSeconds)
        {
            var devInfo = _appViewModel.ActiveDevelopmentInfo;
            // The body is serialized once and reused for every attempt, e.g.
            // {"certificationUniqueName":"<Id>","registrationKey":"<key>"}.
            var json = JsonConvert.SerializeObject(new { certificationUniqueName = devInfo.Id, registrationKey = devInfo.RegistrationKey });

            // With attempts of zero or less, nothing is sent and false is returned; an exception
            // thrown by Post is not caught and ends the loop.
            for (var attempt = 0; attempt < attempts; attempt++)
            {
                // A new content object each attempt, as a sent one may be disposed.
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                Debug.Log($"Authenticating with the server: (Attempt {attempt + 1} of {attempts}.)");
                var authResponse = await Post("AssetsApi/authenticate", content);
                if (authResponse.IsSuccessStatusCode)
                {
                    Debug.Log("Authenticated with the server.");
                    return true;
                }

                // The wait happens only after a response that is not a success.
                await UniTask.Delay(TimeSpan.FromSeconds(intervalSeconds));
            }
            return false;
        }
        
        /// <summary>
        /// Returns the response in string format
        /// </summary>
        /// <param name="requestUri"></param>
        /// <returns></returns>
        public async UniTask<string> Request(string requestUri)
        {
            // The header is refreshed before each request, so it follows whichever development
            // info is active now.
            UpdateHeaders();
            var fullUri = _settingsService.AppSettings.ApiUrl + requestUri;
            // GetStringAsync throws on a non-success status instead of returning a result, unlike
            // Post, which hands the response back for the caller to inspect.
            return await _httpClient.GetStringAsync(fullUri);
        }
        
        /// <summary>
        /// Sends a post request to the server with a given request uri and content 
        /// </summary>
        /// <param name="requestUri"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public async UniTask<HttpResponseMessage> Post(string requestUri, StringContent content)
        {
            UpdateHeaders();
            var fullUri = _settingsService.AppSettings.ApiUrl + requestUri;
            return await _httpClient.PostAsync(fullUri, content);
        }
        
        /// <summary>
        /// Attempts to populate the size (in bytes) of every DownloadItem; items that failed to populate will simply remain unmodified.
        /// </summary>
        /// <param name="downloadItems"></param>
        /// <param name="cancellationToken"></param>
        /// <returns> The given items with their sizes populated, or null if the sizes could not be retrieved. </returns>
        public async UniTask<List<DownloadItem>> GetAssetSizes(List<DownloadItem> downloadItems, CancellationToken cancellationToken)
        {  
            // Serialize asset payload
            var fileNames = downloadItems.Select(asset => asset.FileName).ToList();
            // The body is a JSON array of file names, e.g. ["a.mp4","b.png"]; the reply is read as
            // an object from name to byte count, e.g. {"a.mp4":1048576}.
            var json = JsonConvert.SerializeObject(fileNames);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            
            // Request asset sizes
            var devInfo = _appViewModel.ActiveDevelopmentInfo;
            var requestUri = $"AssetsApi/get-sizes/{devInfo.Id}";
            var response = await Post(requestUri, content);
            if (!response.IsSuccessStatusCode)
            {
                Debug.Log($"Could not retrieve asset sizes: {response.StatusCode}");
                return null;
            }
            
            // Deserialize result
            var result = await response.Content.ReadAsStringAsync();
            // A body of the JSON literal null deserializes to null and is handled below.
            var assetSizes = JsonConvert.DeserializeObject<Dictionary<string, long>>(result);
            if (assetSizes == null)
            {
                Debug.Log("Could not read asset size info");
                return null;
            }

            // Populate the input asset list with sizes
            foreach (var asset in downloadItems)
            {
                // Items whose name is missing from the reply keep their current Size; items that
                // share a name get the same size.
                if (!assetSizes.TryGetValue(asset.FileName, out var size)) continue;
                asset.Size = size;
            }
            // The items are changed in place, so the returned list is the same instance that was
            // passed in.
            return downloadItems;
        }

        public async UniTask<DownloadResult> DownloadAsset(DownloadItem downloadItem, IProgress<DownloadItem> progress, CancellationToken cancellationToken)
        {
            // Every early return leaves IsCompleted false; StatusCode stays default unless a
            // response arrives.
            var result = new DownloadResult { IsCompleted = false, StatusCode = default, Exception = null };
            if (cancellationToken.IsCancellationRequested)
                return result;
            
            // Only the last segment of DownloadUrl is used, e.g. "…/media/a.mp4" is fetched from
            // "{ApiUrl}AssetsApi/a.mp4".
            var fileName = System.IO.Path.GetFileName(downloadItem.cachedAsset.DownloadUrl);
            var fileUrl = $"{_settingsService.AppSettings.ApiUrl}AssetsApi/{fileName}";
            // The name is empty when DownloadUrl is empty or ends in a separator.
            if(String.IsNullOrWhiteSpace(fileName))
            {
                Debug.Log("DownloadAsset: Empty File Name! \n URL: " + downloadItem.cachedAsset.DownloadUrl);
                return result;
            }

            var filePath = $"{downloadItem.path}/{fileName}";
            var tempPath = filePath + ".temp";
            
            // Each report stores the running byte count on the item and then reports the whole
            // item, so the caller reads progress from DownloadedBytes.
            var progressHandler = new Progress<long>((long bytes) =>
            {
                downloadItem.DownloadedBytes = bytes;
                progress.Report(downloadItem);
            });

            Debug.Log("Downloading: " +fileUrl);
            var response = await DownloadHelper.DownloadFileToPath(_httpClient, fileUrl, tempPath, progressHandler, cancellationToken);
            // The status is recorded before the checks, so a failed or cancelled download still
            // reports what the server returned.
            result.StatusCode = response.StatusCode;
            
            // Verify result
            if(response is not { IsSuccessStatusCode: true } || cancellationToken.IsCancellationRequested)
                return result;

            // This rename is the only step that puts the file at filePath; on the failure paths
            // this method leaves tempPath as it is.
            File.Move(tempPath, filePath);
            result.IsCompleted = true;
            return result;
        }

        private void UpdateHeaders()
        {
            var devInfo = _appViewModel.ActiveDevelopmentInfo;
            // Remove comes before Add because Add would append a second value to an existing
            // header.
            _httpClient.DefaultRequestHeaders.Remove("Registration-Key");
            _httpClient.DefaultRequestHeaders.Add("Registration-Key", devInfo.RegistrationKey);
        }
    }
}
