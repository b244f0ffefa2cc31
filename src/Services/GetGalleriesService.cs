/*
 * Loads the photo galleries of a development and caches the list per development id in memory.
 * When AppSettings.IsLoadingFromCache is set, it reads a text file under the development's folder.
 * Otherwise it calls the web API and, for unlocked developments, saves the raw JSON to that file.
 * Both paths share Parse, which turns a JSON array of API gallery models into Gallery objects.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Models.ApiModel;
using BraviLor.Scripts.Models.Property;
using UnityEngine;

namespace BraviLor.Scripts.Services
{
    public class GetGalleriesService : IGetGalleriesService, IService<List<Gallery>>
    {
        public GetGalleriesService(IFileUtility fileUtility,SettingsService settingsService)
        {
            _fileUtility = fileUtility;
            _settingsService = settingsService;
        }

        public async Task<List<Gallery>> Get(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // A stored list is returned as the same instance each time, so changes a caller makes
            // to it are seen by later callers.
            if (_galleries.ContainsKey(developmentId))
            {
                return _galleries[developmentId];
            }

            List<Gallery> galleries;
            if (_settingsService.AppSettings.IsLoadingFromCache)
            {
                galleries = await GetFromLocal(developmentId);
            }
            else
            {
                galleries = await GetFromWebApi(developmentInfo);
            }
            
            _galleries[developmentId] = galleries;
            return galleries;
        }

        private async Task<List<Gallery>> GetFromWebApi(DevelopmentInfo developmentInfo)
        {
            var developmentId = developmentInfo.Id;
            // For id 5 with IgnoreLockState true the path ends "api/v1/GetGalleries/5/True".
            var url = $"{_settingsService.AppSettings.ApiUrl}api/v1/GetGalleries/{developmentId}" +
                      $"/{_settingsService.AppSettings.IgnoreLockState}";

            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Registration-Key", developmentInfo.RegistrationKey);
            
            try
            {
                var data = await httpClient.GetStringAsync(url);
                // Parsing comes before saving, so unparseable text is not cached.
                var galleries = Parse(data);

                // Locked developments are not written to the local cache.
                if (!developmentInfo.LockStatus)
                {
                    await _fileUtility.SaveTextToLocalFile(data,developmentId + $"/{FileName}");
                }

                return galleries;
            }
            catch (Exception e)
            {
                // Logged then rethrown, so nothing is stored in _galleries and the next Get
                // retries.
                Debug.Log(e.Message);
                throw;
            }
        }

        private async Task<List<Gallery>> GetFromLocal(int developmentId)
        {
            // Reads the file that GetFromWebApi writes, "{id}/ServiceCache/galleries.txt".
            var data = await _fileUtility.LoadTextFromFile(developmentId + $"/{FileName}");
            return Parse(data);
        }

        private List<Gallery> Parse(string source)
        {
            var galleries = new List<Gallery>();
            var galleryResults = JsonConvert.DeserializeObject<List<GalleryApiResultModel>>(source);
            // A body of the JSON literal null deserializes to null, and this returns an empty list
            // rather than null.
            if (galleryResults == null) return galleries;
            
            // Each item is converted with FromApi, and the galleries keep the order of the
            // response array.
            foreach (var galleryResult in galleryResults)
            {
                galleries.Add(galleryResult.FromApi());
            }

            return galleries;
        }
        
        private const string FileName = "ServiceCache/galleries.txt";
        /// <summary>
        /// One gallery list per development id, filled only by Get.
        /// </summary>
        private readonly Dictionary<int,List<Gallery>> _galleries = new Dictionary<int, List<Gallery>>();
        private readonly IFileUtility _fileUtility;
        private readonly SettingsService _settingsService;
    }
}
