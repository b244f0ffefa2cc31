/*
 * Reads, adds, removes or clears a customer's favourite plot ids, naming the customer by email and
 * the development by registration key; the edits return a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BraviLor.Scripts.Models.Customer;

namespace BraviLor.Scripts.Services
{
    public interface IFavouritesService
    {
        Task<GetCustomerFavouritesApiResult> GetCustomerFavourites(string email, string registrationKey);
        Task<bool> AddPlotsToFavourites(string email, List<int> plotIds, string registrationKey);
        Task<bool> RemovePlotsFromFavourites(string email, List<int> plotIds, string registrationKey);
        Task<bool> ClearFavourites(string email, string registrationKey);
    }
}
