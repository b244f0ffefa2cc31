/*
 * Wraps the web API's customer-favourites endpoints: reading a customer's favourite plot ids with
 * their name and surname, adding plots, removing plots and clearing all of them. Every method
 * builds a fresh HttpClient, sends the registration key in a Registration-Key header, and appends
 * its path to ApiUrl from the settings service. The read throws on failure. The three writes
 * return a bool that is true only for status 200, and false for any other status or any exception
 * inside the try. Remove and clear send a DELETE to the same endpoint; only clear omits plotIds
 * from the body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BraviLor.Scripts.Models.Customer;
using UnityEngine;

namespace BraviLor.Scripts.Services
{
    public class FavouritesService : IFavouritesService
    {
        /// <summary>
        /// Serialized as {"customerEMail": ..., "plotIds": [...]} through the DataMember names, for
        /// both adding and removing plots.
        /// </summary>
        [DataContract]
        private class PlotFavouritesPayload
        {
            [DataMember(Name = "customerEMail")]
            public string Email;
            [DataMember(Name = "plotIds")]
            public int[] PlotIds;
        }

        /// <summary>
        /// Has only the email member, so the clear request's body carries no plotIds key at all.
        /// </summary>
        [DataContract]
        private class ClearFavouritesPayload
        {
            [DataMember(Name = "customerEMail")]
            public string Email;
        }

        private readonly SettingsService _settingsService;

        public FavouritesService(SettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public async Task<GetCustomerFavouritesApiResult> GetCustomerFavourites(string email, string registrationKey)
        {
            // The email is escaped as one path segment.
            var url = _settingsService.AppSettings.ApiUrl + "v2/GetCustomerFavourites/" + Uri.EscapeDataString(email);
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Registration-Key", registrationKey);
            // Favourites starts as an empty list, and the ids are appended to it in the order the
            // response lists them.
            var apiResult = new GetCustomerFavouritesApiResult
            {
                Favourites = new List<int>()
            };
            try
            {
                // GetStringAsync throws on a non-success status, so an HTTP error reaches the
                // caller as an exception rather than as an empty result.
                var response = await httpClient.GetStringAsync(url);
                var data = JsonConvert.DeserializeObject<JObject>(response);

                // Each array element is converted with Value<int>; for example,
                // "customerFavoritePlotIds": [3, 7] gives Favourites {3, 7}.
                foreach (var jToken in data.Value<JArray>("customerFavoritePlotIds").Children())
                {
                    apiResult.Favourites.Add(jToken.Value<int>());
                }

                // The name and surname come from the same top-level object as the plot ids.
                apiResult.Name = data.Value<string>("name");
                apiResult.Surname = data.Value<string>("surname");
            }
            catch (Exception)
            {
                throw;
            }
            return apiResult;
        }

        public async Task<bool> AddPlotsToFavourites(string email, List<int> plotIds, string registrationKey)
        {
            var url = _settingsService.AppSettings.ApiUrl + "v2/AddPlotsCustomerFavourites";

            // plotIds.ToArray() runs before the try, so a null list throws to the caller instead
            // of returning false.
            var payload = new PlotFavouritesPayload
            {
                Email = email,
                PlotIds = plotIds.ToArray()
            };

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Registration-Key", registrationKey);
            try
            {
                var json = JsonConvert.SerializeObject(payload);
                var stringContent = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(url, stringContent);

                // Only exactly 200 counts as success; a 201 or a 204 returns false.
                return response.StatusCode == System.Net.HttpStatusCode.OK;
            }
            catch (Exception)
            {
                // Any exception in the request, including a network failure, becomes false, so
                // callers cannot tell a failure from a rejection.
                return false;
            }
        }

        public async Task<bool> RemovePlotsFromFavourites(string email, List<int> plotIds, string registrationKey)
        {
            var url = _settingsService.AppSettings.ApiUrl + "v2/ClearPlotsFromCustomerFavourites";

            var payload = new PlotFavouritesPayload
            {
                Email = email,
                PlotIds = plotIds.ToArray()
            };

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Registration-Key", registrationKey);
            
            try
            {
                var json = JsonConvert.SerializeObject(payload);
                // HttpClient.DeleteAsync takes no body, so a DELETE that carries JSON has to be
                // built as an HttpRequestMessage and sent with SendAsync.
                var request = new HttpRequestMessage
                {
                    Content = new StringContent(json, Encoding.UTF8, "application/json"),
                    Method = HttpMethod.Delete,
                    RequestUri = new Uri(url),
                };
                var response = await httpClient.SendAsync(request); 
                return response.StatusCode == System.Net.HttpStatusCode.OK;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> ClearFavourites(string email, string registrationKey)
        {
            // Uses the same URL and DELETE method as RemovePlotsFromFavourites; the two requests
            // differ only in their body.
            var url = _settingsService.AppSettings.ApiUrl + "v2/ClearPlotsFromCustomerFavourites";

            var payload = new ClearFavouritesPayload
            {
                Email = email
            };

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Registration-Key", registrationKey);
            
            try
            {
                var json = JsonConvert.SerializeObject(payload);
                var request = new HttpRequestMessage
                {
                    Content = new StringContent(json, Encoding.UTF8, "application/json"),
                    Method = HttpMethod.Delete,
                    RequestUri = new Uri(url),
                };
                var response = await httpClient.SendAsync(request); 
                return response.StatusCode == System.Net.HttpStatusCode.OK;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
