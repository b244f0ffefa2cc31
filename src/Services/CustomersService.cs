/*
 * Creates a customer record through the web API's v2 CreateCustomer endpoint. The constructor
 * stores the settings service, and CreateCustomer reads the base URL from it on each call. Each
 * call sends the name, surname and email as a JSON POST with the development's key in a
 * Registration-Key header. It turns the HTTP status into a CreateCustomerApiResult.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using BraviLor.Scripts.Models.Customer;
using UnityEngine;
using JsonConvert = Newtonsoft.Json.JsonConvert;

namespace BraviLor.Scripts.Services
{
    public class CustomersService : ICustomerService
    {
        /// <summary>
        /// Newtonsoft.Json honours DataContract, so only the DataMember fields are serialized,
        /// under the names given in their attributes.
        /// </summary>
        [DataContract]
        private class CustomerServicePayload
        {
            [DataMember(Name = "name")]
            public string name;
 
            [DataMember(Name = "surname")]
            public string surname;

            /// <summary>
            /// The field is named eMail but goes out as the JSON key "email".
            /// </summary>
            [DataMember(Name = "email")]
            public string eMail;
        }

        private readonly SettingsService _settingsService;

        public CustomersService(SettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        /// <summary>
        /// Any status that is not a success counts as failure and returns its body as the error.
        /// Network exceptions propagate to the caller.
        /// </summary>
        public async Task<CreateCustomerApiResult> CreateCustomer(string email, string name, string surname, string developmentRegistrationKey)
        {
            // The path is appended directly to ApiUrl, so ApiUrl must end with a slash.
            var url = _settingsService.AppSettings.ApiUrl + "v2/CreateCustomer";
            // A new client is built on every call, so the header added below applies only to this
            // request.
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Registration-Key", developmentRegistrationKey);
    
            try
            {
                var customer = new CustomerServicePayload
                {
                    name = name,
                    surname = surname,
                    eMail = email
                };
                
                var json = JsonConvert.SerializeObject(customer);
                var response = await httpClient.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
                // IsSuccessStatusCode is true only for 200 to 299, so a 400 or a 500 takes this
                // branch.
                if (!response.IsSuccessStatusCode)
                {
                    // Message stays empty and the response body becomes ErrorMessage, so callers
                    // should read ErrorMessage when IsSuccessful is false.
                    return new CreateCustomerApiResult
                    {
                        IsSuccessful = false,
                        Message = "",
                        ErrorMessage = await response.Content.ReadAsStringAsync()
                    };
                }
                return new CreateCustomerApiResult
                {
                    IsSuccessful = true,
                    Message = "Customer created",
                    ErrorMessage = ""
                };
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
