// Stand-in for the app's web API, which can't be had here: an ASP.NET Core minimal API with the
// routes the project's scripts call. The developments (id, registration key and their data) come
// from a JSON data file (setting DataFile), the asset files from a folder (setting AssetsFolder);
// customers and their favourites are kept in memory per development.
using System.Text.Json.Nodes;
using BraviLor.Scripts.ApiServer;
using Microsoft.AspNetCore.Mvc;

ApiServerApp.Create(args).Run();

namespace BraviLor.Scripts.ApiServer
{
    public static class ApiServerApp
    {
        private class Development
        {
            public int Id;
            public string RegistrationKey;
            public JsonNode Data;
            public readonly Dictionary<string, Customer> Customers = new Dictionary<string, Customer>(StringComparer.OrdinalIgnoreCase);
        }

        private class Customer
        {
            public string Name;
            public string Surname;
            public readonly SortedSet<int> FavouritePlotIds = new SortedSet<int>();
        }

        private record CustomerRequest(string Name, string Surname, string Email);
        private record FavouritesRequest(string CustomerEMail, int[] PlotIds);
        private record AuthenticateRequest(int CertificationUniqueName, string RegistrationKey);

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var dataFile = builder.Configuration["DataFile"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            var assetsFolder = Path.GetFullPath(builder.Configuration["AssetsFolder"] ?? Path.Combine(AppContext.BaseDirectory, "assets"));
            var developments = JsonNode.Parse(File.ReadAllText(dataFile))["developments"].AsArray()
                .Select(node => new Development
                {
                    Id = node["id"].GetValue<int>(),
                    RegistrationKey = node["registrationKey"].GetValue<string>(),
                    Data = node
                })
                .ToList();

            var app = builder.Build();

            // The Registration-Key header names the development every route works on.
            app.Use(async (context, next) =>
            {
                var key = context.Request.Headers["Registration-Key"].ToString();
                var development = developments.FirstOrDefault(d => d.RegistrationKey == key);
                if (development == null)
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }

                context.Items[nameof(Development)] = development;
                await next(context);
            });

            app.MapPost("v2/CreateCustomer", (HttpContext context, CustomerRequest body) =>
            {
                if (string.IsNullOrWhiteSpace(body.Email))
                {
                    return Results.Text("An email address is required.", statusCode: StatusCodes.Status400BadRequest);
                }

                var customers = DevelopmentOf(context).Customers;
                lock (customers)
                {
                    if (!customers.TryAdd(body.Email, new Customer { Name = body.Name, Surname = body.Surname }))
                    {
                        return Results.Text($"A customer with the email {body.Email} is already registered.", statusCode: StatusCodes.Status400BadRequest);
                    }
                }

                return Results.Ok();
            });

            app.MapGet("v2/GetCustomerFavourites/{email}", (HttpContext context, string email) =>
            {
                var customers = DevelopmentOf(context).Customers;
                lock (customers)
                {
                    if (!customers.TryGetValue(email, out var customer))
                    {
                        return Results.NotFound();
                    }

                    return Results.Json(new
                    {
                        name = customer.Name,
                        surname = customer.Surname,
                        customerFavoritePlotIds = customer.FavouritePlotIds.ToList()
                    });
                }
            });

            app.MapPost("v2/AddPlotsCustomerFavourites", (HttpContext context, FavouritesRequest body) =>
                EditFavourites(context, body.CustomerEMail, favourites => favourites.UnionWith(body.PlotIds ?? [])));

            // Without plotIds every favourite goes.
            app.MapDelete("v2/ClearPlotsFromCustomerFavourites", (HttpContext context, [FromBody] FavouritesRequest body) =>
                EditFavourites(context, body.CustomerEMail, favourites =>
                {
                    if (body.PlotIds == null)
                    {
                        favourites.Clear();
                    }
                    else
                    {
                        favourites.ExceptWith(body.PlotIds);
                    }
                }));

            app.MapGet("api/v1/GetDevelopmentSettings/{id:int}/{ignoreLockState:bool}", (HttpContext context, int id) => DevelopmentData(context, id, "settings"));
            app.MapGet("api/v1/GetGalleries/{id:int}/{ignoreLockState:bool}", (HttpContext context, int id) => DevelopmentData(context, id, "galleries"));
            app.MapGet("api/v1/GetGdprInformation/{id:int}", (HttpContext context, int id) => DevelopmentData(context, id, "gdpr"));
            app.MapGet("api/v1/GetLocalArea/{id:int}/{ignoreLockState:bool}", (HttpContext context, int id) => DevelopmentData(context, id, "localArea"));

            app.MapPost("AssetsApi/authenticate", (AuthenticateRequest body) =>
                developments.Any(d => d.Id == body.CertificationUniqueName && d.RegistrationKey == body.RegistrationKey)
                    ? Results.Ok()
                    : Results.Unauthorized());

            app.MapPost("AssetsApi/get-sizes/{id:int}", (HttpContext context, int id, [FromBody] string[] fileNames) =>
            {
                if (DevelopmentOf(context).Id != id)
                {
                    return Results.NotFound();
                }

                var sizes = new Dictionary<string, long>();
                foreach (var fileName in fileNames)
                {
                    var file = new FileInfo(Path.Combine(assetsFolder, Path.GetFileName(fileName)));
                    if (file.Exists)
                    {
                        sizes[fileName] = file.Length;
                    }
                }

                return Results.Json(sizes);
            });

            app.MapGet("AssetsApi/{fileName}", (string fileName) =>
            {
                var path = Path.Combine(assetsFolder, Path.GetFileName(fileName));
                return File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
            });

            return app;
        }

        private static Development DevelopmentOf(HttpContext context)
        {
            return (Development)context.Items[nameof(Development)];
        }

        private static IResult DevelopmentData(HttpContext context, int id, string part)
        {
            var development = DevelopmentOf(context);
            return development.Id == id
                ? Results.Content(development.Data[part].ToJsonString(), "application/json")
                : Results.NotFound();
        }

        private static IResult EditFavourites(HttpContext context, string email, Action<SortedSet<int>> edit)
        {
            var customers = DevelopmentOf(context).Customers;
            lock (customers)
            {
                if (email == null || !customers.TryGetValue(email, out var customer))
                {
                    return Results.NotFound();
                }

                edit(customer.FavouritePlotIds);
                return Results.Ok();
            }
        }
    }
}
