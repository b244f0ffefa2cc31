/*
 * Tests customer registration and favourites through CustomersService and FavouritesService
 * against the shared server. The server keeps customers across tests, so each test registers its
 * own email to avoid colliding with the others. Keys decide which development a call belongs to.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BraviLor.Scripts.Services;
using Xunit;
using static BraviLor.Scripts.Tests.ApiServerFixture;

namespace BraviLor.Scripts.Tests
{
    [Collection(ApiCollection.Name)]
    public class CustomerTests
    {
        private readonly ApiServerFixture _fixture;

        public CustomerTests(ApiServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task CreateCustomer_CreatesThenAnswersTheServersMessageForTheSameEmail()
        {
            var customers = new CustomersService(_fixture.Settings());

            // The first registration succeeds; the second with the same email is refused, and a
            // key the server does not know is refused too.
            var created = await customers.CreateCustomer("ann@example.com", "Ann", "Lee", KeyOne);
            var repeated = await customers.CreateCustomer("ann@example.com", "Ann", "Lee", KeyOne);
            var unauthorised = await customers.CreateCustomer("al@example.com", "Al", "Day", "unknown-key");

            Assert.True(created.IsSuccessful);
            Assert.False(repeated.IsSuccessful);
            Assert.False(unauthorised.IsSuccessful);
            // ErrorMessage carries the server's own text word for word.
            Assert.Equal("A customer with the email ann@example.com is already registered.", repeated.ErrorMessage);
        }

        [Fact]
        public async Task Favourites_AreAddedRemovedAndClearedAsReadBack()
        {
            var settings = _fixture.Settings();
            await new CustomersService(settings).CreateCustomer("bo@example.com", "Bo", "Ray", KeyOne);
            var favourites = new FavouritesService(settings);

            // Order is kept: 3, 7, 12 come back as added, and removing 7 leaves 3 and 12.
            Assert.True(await favourites.AddPlotsToFavourites("bo@example.com", new List<int> { 3, 7, 12 }, KeyOne));
            var added = await favourites.GetCustomerFavourites("bo@example.com", KeyOne);
            Assert.Equal(new[] { 3, 7, 12 }, added.Favourites);
            // The read-back also returns the name and surname given at registration.
            Assert.Equal(("Bo", "Ray"), (added.Name, added.Surname));

            Assert.True(await favourites.RemovePlotsFromFavourites("bo@example.com", new List<int> { 7 }, KeyOne));
            Assert.Equal(new[] { 3, 12 }, (await favourites.GetCustomerFavourites("bo@example.com", KeyOne)).Favourites);

            Assert.True(await favourites.ClearFavourites("bo@example.com", KeyOne));
            Assert.Empty((await favourites.GetCustomerFavourites("bo@example.com", KeyOne)).Favourites);
        }

        [Fact]
        public async Task Favourites_BelongToTheDevelopmentOfTheKey()
        {
            var settings = _fixture.Settings();
            await new CustomersService(settings).CreateCustomer("cy@example.com", "Cy", "Fox", KeyOne);
            var favourites = new FavouritesService(settings);

            // Reading favourites under another development's key throws HttpRequestException,
            // while adding and clearing report false instead.
            await Assert.ThrowsAsync<HttpRequestException>(() => favourites.GetCustomerFavourites("cy@example.com", KeyTwo));
            Assert.False(await favourites.AddPlotsToFavourites("cy@example.com", new List<int> { 1 }, KeyTwo));
            Assert.False(await favourites.ClearFavourites("cy@example.com", "unknown-key"));
        }
    }
}
