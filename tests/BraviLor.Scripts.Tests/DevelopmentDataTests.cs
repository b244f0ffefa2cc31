/*
 * Checks the four development data services (settings, galleries, GDPR and local area) through one
 * theory. Service wraps each in the same delegate shape. Each case loads development 1 from the
 * web and expects the same instance on a second call. A new service set to load from cache must
 * then give the same JSON from disk. The locked development 2 is still served but leaves no cache
 * file behind.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Services;
using UnityEngine;
using Xunit;
using static BraviLor.Scripts.Tests.ApiServerFixture;

namespace BraviLor.Scripts.Tests
{
    [Collection(ApiCollection.Name)]
    public class DevelopmentDataTests
    {
        private readonly ApiServerFixture _fixture;

        public DevelopmentDataTests(ApiServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// The expected JSON uses the model's property names, so the server's gdprDescriptionText
        /// arrives as GdprWarningText.
        /// </summary>
        [Theory]
        [InlineData("settings", "developmentSettingsService.txt", "{\"Name\":\"Oak Park\"}")]
        [InlineData("galleries", "galleries.txt", "[{\"Name\":\"Oak Show Home\"},{\"Name\":\"Oak Streets\"}]")]
        [InlineData("gdpr", "gdprInfo.txt", "{\"GdprWarningText\":\"Oak keeps your details.\",\"GdprConsentText\":\"I agree to Oak.\"}")]
        [InlineData("local-area", "localArea.txt", "{\"Name\":\"Oak Village\"}")]
        public async Task Get_LoadsFromTheWebKeepsItInMemoryAndOnDiskWhenUnlocked(string job, string cacheFile, string expected)
        {
            var unlocked = new DevelopmentInfo { Id = 1, RegistrationKey = KeyOne };
            var locked = new DevelopmentInfo { Id = 2, RegistrationKey = KeyTwo, LockStatus = true };
            var fromWeb = Service(job, _fixture.Settings());

            var loaded = await fromWeb(unlocked);
            Assert.Equal(expected, JsonConvert.SerializeObject(loaded));
            // Assert.Same shows the second call is answered from memory rather than by building a
            // new object.
            Assert.Same(loaded, await fromWeb(unlocked));

            // A new service instance has nothing in memory, so this result is expected to come
            // from the file the first load wrote.
            var fromDisk = await Service(job, _fixture.Settings(isLoadingFromCache: true))(unlocked);
            Assert.Equal(expected, JsonConvert.SerializeObject(fromDisk));

            Assert.Contains("Elm", JsonConvert.SerializeObject(await fromWeb(locked)));
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "2", "ServiceCache", cacheFile)));
        }

        /// <summary>
        /// The default branch serves "local-area" and any other job name.
        /// </summary>
        private static Func<DevelopmentInfo, Task<object>> Service(string job, SettingsService settings)
        {
            var fileUtility = new FileUtility();
            switch (job)
            {
                case "settings":
                    var developmentSettings = new GetDevelopmentSettingsService(fileUtility, settings);
                    return async info => await developmentSettings.Get(info);
                case "galleries":
                    var galleries = new GetGalleriesService(fileUtility, settings);
                    return async info => await galleries.Get(info);
                case "gdpr":
                    var gdprInfo = new GetGdprInfoService(fileUtility, settings);
                    return async info => await gdprInfo.Get(info);
                default:
                    var localArea = new GetLocalAreaService(fileUtility, settings);
                    return async info => await localArea.Get(info);
            }
        }
    }
}
