/*
 * Runs one job named by the first command-line argument. It builds the services around a
 * SettingsService read from appsettings.json beside the executable, awaits the job and writes its
 * result to the console as indented JSON. The other arguments are read by position: customer jobs
 * take the registration key at args[1], and development jobs take the development id there and the
 * key at args[2]. The exit code is 0 after a printed result, and 1 for an unknown command or an
 * HTTP or IO failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Services;
using BraviLor.Scripts.Utilities;
using BraviLor.Scripts.Utilities.Download;
using BraviLor.Scripts.ViewModels;

namespace BraviLor.Scripts.Example
{
    /// <summary>
    /// Does the host's part: creates the app's classes, runs the one job its arguments name and
    /// prints the result.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Turns each DownloadStatus into one console line; the P0 format prints a progress of 0.25
        /// as a whole percentage, 25.
        /// </summary>
        private class ConsoleProgress : IProgress<DownloadStatus>
        {
            public void Report(DownloadStatus status)
            {
                var (message, description, progress, downloadedBytes, totalBytes) = status;
                Console.WriteLine($"{message} {description} {progress:P0} ({downloadedBytes.BytesToString()} of {totalBytes.BytesToString()})");
            }
        }

        public static async Task<int> Main(string[] args)
        {
            // The settings are read before the try block, so a missing or malformed
            // appsettings.json ends Main with an exception instead of exit code 1.
            var settingsService = new SettingsService
            {
                AppSettings = JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")))
            };
            var fileUtility = new FileUtility();
            IFavouritesService favouritesService = new FavouritesService(settingsService);

            try
            {
                // With no arguments FirstOrDefault gives null, which falls to the usage text; each
                // case indexes args directly, so it needs the arguments its usage line lists.
                switch (args.FirstOrDefault())
                {
                    case "customer":
                        ICustomerService customerService = new CustomersService(settingsService);
                        // The usage order is key, email, name, surname, so the key from args[1] is
                        // passed as the last parameter.
                        Print(await customerService.CreateCustomer(args[2], args[3], args[4], args[1]));
                        break;
                    case "favourites":
                        Print(await favouritesService.GetCustomerFavourites(args[2], args[1]));
                        break;
                    case "add-favourites":
                        // Plot ids start at args[3], so add-favourites K E 4 9 sends [4, 9].
                        Print(await favouritesService.AddPlotsToFavourites(args[2], PlotIds(args), args[1]));
                        break;
                    case "remove-favourites":
                        Print(await favouritesService.RemovePlotsFromFavourites(args[2], PlotIds(args), args[1]));
                        break;
                    case "clear-favourites":
                        Print(await favouritesService.ClearFavourites(args[2], args[1]));
                        break;
                    case "settings":
                        IGetDevelopmentSettingsService settings = new GetDevelopmentSettingsService(fileUtility, settingsService);
                        Print(await settings.Get(DevelopmentInfoOf(args)));
                        break;
                    case "galleries":
                        IGetGalleriesService galleries = new GetGalleriesService(fileUtility, settingsService);
                        Print(await galleries.Get(DevelopmentInfoOf(args)));
                        break;
                    case "gdpr":
                        IGdprInfoService gdprInfo = new GetGdprInfoService(fileUtility, settingsService);
                        Print(await gdprInfo.Get(DevelopmentInfoOf(args)));
                        break;
                    case "local-area":
                        IGetLocalAreaService localArea = new GetLocalAreaService(fileUtility, settingsService);
                        Print(await localArea.Get(DevelopmentInfoOf(args)));
                        break;
                    case "download":
                        // The API client gets this view model, whose active development supplies
                        // the registration key it sends.
                        var appViewModel = new ApplicationViewModel { ActiveDevelopmentInfo = DevelopmentInfoOf(args) };
                        IDownloadManager downloadManager = new DownloadManager(new ApiClient(appViewModel, settingsService));
                        // Each argument from args[4] on is a file name fetched from the AssetsApi
                        // route into the folder in args[3]; with ApiUrl X/ and plan.png the URL is
                        // X/AssetsApi/plan.png.
                        var downloadItems = args.Skip(4)
                            .Select(fileName => new DownloadItem(new CachedAsset { DownloadUrl = settingsService.AppSettings.ApiUrl + "AssetsApi/" + fileName }, args[3], 0))
                            .ToList();
                        // One attempt with a one-second interval and no cancellation; the printed
                        // result is the bool TryDownload returns.
                        Print(await downloadManager.TryDownload(downloadItems, new ConsoleProgress(), 1, 1, CancellationToken.None));
                        break;
                    default:
                        Console.WriteLine("usage: customer <key> <email> <name> <surname>");
                        Console.WriteLine("       favourites|clear-favourites <key> <email>");
                        Console.WriteLine("       add-favourites|remove-favourites <key> <email> <plotId>...");
                        Console.WriteLine("       settings|galleries|gdpr|local-area <developmentId> <key> [locked]");
                        Console.WriteLine("       download <developmentId> <key> <folder> <fileName>...");
                        return 1;
                }
            }
            catch (Exception e) when (e is HttpRequestException or IOException)
            {
                // Only HttpRequestException and IOException end here; others, such as a
                // FormatException from int.Parse, leave Main unhandled.
                Console.WriteLine(e.Message);
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// args[1] must parse as an int. LockStatus is true only when a fourth argument equals
        /// locked exactly, so settings 12 abc locked gives Id 12, key abc, locked.
        /// </summary>
        private static DevelopmentInfo DevelopmentInfoOf(string[] args)
        {
            return new DevelopmentInfo
            {
                Id = int.Parse(args[1]),
                RegistrationKey = args[2],
                LockStatus = args.Length > 3 && args[3] == "locked"
            };
        }

        private static List<int> PlotIds(string[] args)
        {
            return args.Skip(3).Select(int.Parse).ToList();
        }

        private static void Print(object result)
        {
            // A bool result prints as true or false, and a null result as null.
            Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
        }
    }
}
