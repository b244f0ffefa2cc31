/*
 * Builds one in-process API server for the whole test collection and gives tests a way to reach
 * it. InitializeAsync writes two asset files and a JSON data file with two developments into a
 * fresh temporary folder. It moves Application.persistentDataPath into that folder, then starts
 * ApiServerApp on a port the OS chooses and records the address it bound. Tests get
 * SettingsService objects that point at that address from Settings(). DisposeAsync stops the
 * server and deletes the folder, taking every cache and download file the tests wrote with it.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using BraviLor.Scripts.ApiServer;
using BraviLor.Scripts.Services;
using UnityEngine;
using Xunit;

// The API stand-in, the app's data folder and the engine's static state are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BraviLor.Scripts.Tests
{
    /// <summary>
    /// Starts the API stand-in on a free loopback port with its own data and asset files, and points
    /// the app's data folder at a new temporary folder.
    /// </summary>
    public class ApiServerFixture : IAsyncLifetime
    {
        public const string KeyOne = "key-one";
        public const string KeyTwo = "key-two";

        private WebApplication _server;

        /// <summary>
        /// The folder is created when the fixture is constructed, so every test in the collection
        /// shares this one folder.
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("bravilor-tests-").FullName;
        public string AssetsFolder => Path.Combine(Folder, "assets");
        public string ApiUrl { get; private set; }

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(AssetsFolder);
            File.WriteAllText(Path.Combine(AssetsFolder, "plan.txt"), "The site plan.");
            File.WriteAllText(Path.Combine(AssetsFolder, "prices.txt"), "The price list of every plot.");
            var dataFile = Path.Combine(Folder, "data.json");
            File.WriteAllText(dataFile, JsonConvert.SerializeObject(new
            {
                developments = new[] { Development(1, KeyOne, "Oak"), Development(2, KeyTwo, "Elm") }
            }));
            // Engine state is static, so every service built in any test caches under this folder
            // until the process ends.
            Application.persistentDataPath = Path.Combine(Folder, "persistent");

            // Port 0 lets the OS pick a free port, so the real address is known only after
            // StartAsync.
            _server = ApiServerApp.Create(new[] { "--urls", "http://127.0.0.1:0", "--DataFile", dataFile, "--AssetsFolder", AssetsFolder });
            await _server.StartAsync();
            // Single() expects exactly one bound address; the trailing slash lets tests append
            // relative paths such as "AssetsApi/plan.txt" directly.
            ApiUrl = _server.Urls.Single() + "/";
        }

        /// <summary>
        /// Each call builds a new SettingsService, and DevelopmentDataTests passes true to read
        /// data back from the cache files an earlier load wrote.
        /// </summary>
        public SettingsService Settings(bool isLoadingFromCache = false)
        {
            return new SettingsService { AppSettings = new AppSettings { ApiUrl = ApiUrl, IsLoadingFromCache = isLoadingFromCache } };
        }

        public async Task DisposeAsync()
        {
            await _server.DisposeAsync();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Every served string is derived from the name, so Development(1, KeyOne, "Oak") yields
        /// "Oak Park", "Oak Show Home", "Oak Streets", "Oak Village" and the GDPR texts that
        /// DevelopmentDataTests expects.
        /// </summary>
        private static object Development(int id, string key, string name)
        {
            return new
            {
                id,
                registrationKey = key,
                settings = new { name = name + " Park" },
                galleries = new[] { new { name = name + " Show Home" }, new { name = name + " Streets" } },
                gdpr = new { gdprDescriptionText = name + " keeps your details.", gdprConsentText = "I agree to " + name + "." },
                localArea = new { name = name + " Village" }
            };
        }
    }

    /// <summary>
    /// Test classes marked [Collection(ApiCollection.Name)] receive this same fixture instance
    /// through their constructors.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ApiCollection : ICollectionFixture<ApiServerFixture>
    {
        public const string Name = "API";
    }
}
