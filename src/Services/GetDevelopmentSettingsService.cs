/*
 * Loads a development's settings and keeps one copy per development id in a dictionary for the
 * life of the service. AppSettings.IsLoadingFromCache picks the source. Cache mode reads a text
 * file from the development's folder. Otherwise the settings are fetched from the web API, and for
 * unlocked developments the raw response text is written to that same file. The cache reader can
 * then parse the file exactly as it parses a live response. Both paths go through Parse, which
 * deserializes to the API result model and converts it with FromAPI.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;
using UnityEngine;

namespace BraviLor.Scripts.Services
{
    public class GetDevelopmentSettingsService : IGetDevelopmentSettingsService, IService<DevelopmentSettings>
    {
        public GetDevelopmentSettingsService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Each id is loaded at most once, from the local cache or the web API depending on app
        /// settings. A second call for the same id that runs while the first is still awaiting
        /// loads it again and replaces the stored copy.
        /// </summary>
        public async Task<DevelopmentSettings> Get(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            if (_developmentSettings.ContainsKey(developmentId))
            {
                return _developmentSettings[developmentId];
            }

            DevelopmentSettings settings;
            if (_settingsService.AppSettings.IsLoadingFromCache)
            {
                settings = await GetFromLocal(developmentId);
            }
            else
            {
                settings = await GetFromWebApi(developmentInfo);
            }

            _developmentSettings[developmentId] = settings;
            return settings;
        }

        private async Task<DevelopmentSettings> GetFromLocal(int developmentId)
        {
            // For id 12 the path is "12/ServiceCache/developmentSettingsService.txt", the same
            // path that GetFromWebApi writes.
            var data = await _fileUtility.LoadTextFromFile(developmentId + $"/{FileName}");
            return Parse(data);
        }

        private async Task<DevelopmentSettings> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // IgnoreLockState is formatted into the last path segment; for id 12 with the flag
            // false the path ends "api/v1/GetDevelopmentSettings/12/False".
            var url = _settingsService.AppSettings.ApiUrl +
                "api/v1/GetDevelopmentSettings" +
                $"/{developmentId}/{_settingsService.AppSettings.IgnoreLockState}";

            // The using declaration disposes the client when the method returns or throws.
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            
            try
            {
                var data = await httpClient.GetStringAsync(url);

                // The data is parsed before it is saved, so a response that fails to deserialize
                // throws and is never written to the cache file.
                var settings = Parse(data);

                // Locked developments are never written to the local cache; only responses for
                // unlocked developments are stored.
                if (!developmentInfo.LockStatus)
                {
                    await _fileUtility.SaveTextToLocalFile(data, developmentId + $"/{FileName}");
                }

                return settings;
            }
            catch (Exception e)
            {
                // The message is logged and the exception rethrown, so Get stores nothing for this
                // id and a later call tries again.
                Debug.Log(e.Message);
                throw;
            }
        }

        private DevelopmentSettings Parse(string str)
        {
            return JsonConvert.DeserializeObject<DevelopmentSettingsResultModel>(str)
                .FromAPI();
        }

        /// <summary>
        /// Holds loaded settings per development id; entries are never removed, so a stored copy
        /// lasts until the service is discarded.
        /// </summary>
        private readonly Dictionary<int, DevelopmentSettings> _developmentSettings = new Dictionary<int, DevelopmentSettings>();
        private const string FileName = "ServiceCache/developmentSettingsService.txt";
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;
    }
}
