/*
 * Loads a development's GDPR warning and consent texts and caches one GdprInfo per development id.
 * Unlike the text-caching services, it stores the parsed GdprInfo object through
 * SerializeAndSaveToLocalFile, and cache mode reads that object back with LoadObjectFromLocal;
 * Parse is never used on that path. The request URL has no IgnoreLockState segment, so the lock
 * setting affects only whether the result is saved.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BraviLor.Scripts.Models;
using UnityEngine;

namespace BraviLor.Scripts.Services
{
    public class GetGdprInfoService : IGdprInfoService, IService<GdprInfo>
    {
        private const string FileName = "ServiceCache/gdprInfo.txt";
        /// <summary>
        /// Per-id results; an id found here is never fetched or read from disk again.
        /// </summary>
        private readonly Dictionary<int, GdprInfo> _gdprInfos = new Dictionary<int, GdprInfo>();
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;

        public GetGdprInfoService(IFileUtility fileUtility, SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Gets the Gdpr info
        /// </summary>
        public async Task<GdprInfo> Get(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            if (_gdprInfos.ContainsKey(developmentId))
            {
                return _gdprInfos[developmentId];
            }

            GdprInfo gdprInfo;
            if (_settingsService.AppSettings.IsLoadingFromCache)
            {
                // Cache mode reads the object saved by GetFromWebApi, from
                // "{id}/ServiceCache/gdprInfo.txt".
                gdprInfo = await _fileUtility.LoadObjectFromLocal<GdprInfo>(developmentId + $"/{FileName}");
            }
            else
            {
                gdprInfo = await GetFromWebApi(developmentInfo);
            }


            _gdprInfos[developmentId] = gdprInfo;
            return gdprInfo;
        }

        private async Task<GdprInfo> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // For id 7 the path is "api/v1/GetGdprInformation/7", with no lock-state segment.
            var url = $"{_settingsService.AppSettings.ApiUrl}api/v1/GetGdprInformation/{developmentId}";

            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            
            try
            {
                var data = await httpClient.GetStringAsync(url);
                var gdprInfo = Parse(data);

                if (!developmentInfo.LockStatus)
                {
                    // The parsed object is saved rather than the response text, which is why the
                    // cache path loads a GdprInfo directly.
                    await _fileUtility.SerializeAndSaveToLocalFile(gdprInfo, developmentId + $"/{FileName}");
                }

                return gdprInfo;
            }
            catch (Exception e)
            {
                // Logged and rethrown, so the failed id is not stored and can be requested again.
                Debug.Log(e.Message);
                throw;
            }
        }

        private GdprInfo Parse(string data)
        {
            var jObject = JsonConvert.DeserializeObject<JObject>(data);
            // A null JSON body gives a GdprInfo with default field values instead of null.
            if (jObject == null)
            {
                return new GdprInfo();
            }
            // Maps the API keys to the model: gdprDescriptionText becomes GdprWarningText, and
            // gdprConsentText becomes GdprConsentText.
            return new GdprInfo
            {
                GdprWarningText = jObject.Value<string>("gdprDescriptionText"),
                GdprConsentText = jObject.Value<string>("gdprConsentText")
            };
        }
    }
}
