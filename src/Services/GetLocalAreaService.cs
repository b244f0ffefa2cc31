/*
 * Loads the local-area data of a development and caches the result per development id. The data
 * comes from a cache text file when AppSettings.IsLoadingFromCache is set, and from the web API
 * otherwise. For unlocked developments the raw JSON response is written to that cache file, so
 * both paths feed the same text to Parse. Parse deserializes it into the API model and converts it
 * with FromApi.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Models.LocalArea;
using UnityEngine;

namespace BraviLor.Scripts.Services
{
    public class GetLocalAreaService : IGetLocalAreaService, IService<LocalArea>
    {
        public GetLocalAreaService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        /// <summary>
        /// One load per id, unless a concurrent call for the same id loads it again.
        /// </summary>
        public async Task<LocalArea> Get(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            if (_localAreas.ContainsKey(developmentId))
            {
                // A stored entry is returned without checking the cache setting, so changing
                // IsLoadingFromCache later does not reload ids already loaded.
                return _localAreas[developmentId];
            }

            LocalArea localArea;
            if (_settingsService.AppSettings.IsLoadingFromCache)
            {
                localArea = await GetFromLocal(developmentId);
            }
            else
            {
                localArea = await GetFromWebApi(developmentInfo);
            }

            _localAreas[developmentId] = localArea;
            return localArea;
        }

        private async Task<LocalArea> GetFromLocal(int developmentId)
        {
            // Reads "{id}/ServiceCache/localArea.txt", the file that GetFromWebApi writes.
            var data = await _fileUtility.LoadTextFromFile(developmentId + $"/{FileName}");
            return Parse(data);
        }

        private async Task<LocalArea> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // The IgnoreLockState value forms the final path segment, for example
            // "api/v1/GetLocalArea/3/False".
            var url = $"{_settingsService.AppSettings.ApiUrl}api/v1/GetLocalArea/{developmentId}" +
                      $"/{_settingsService.AppSettings.IgnoreLockState}";

            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            
            try
            {
                var data = await httpClient.GetStringAsync(url);

                // Parsing comes first, so a response that fails to deserialize throws before
                // anything is saved.
                var localArea = Parse(data);

                // Only unlocked developments have their response written to the local cache.
                if (!developmentInfo.LockStatus)
                {
                    await _fileUtility.SaveTextToLocalFile(data,developmentId + $"/{FileName}");
                }
            
                return localArea;
            }
            catch (Exception)
            {
                // Rethrows without logging, so the exception goes to the caller of Get and nothing
                // is stored for the id.
                throw;
            }
        }

        private LocalArea Parse(string data)
        {
            return JsonConvert.DeserializeObject<LocalAreaApiResultModel>(data).FromApi();
        }
        
        private const string FileName = "ServiceCache/localArea.txt";
        /// <summary>
        /// Loaded local areas keyed by development id, filled only after a successful load.
        /// </summary>
        private readonly Dictionary<int, LocalArea> _localAreas = new Dictionary<int, LocalArea>();
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;
    }
}
