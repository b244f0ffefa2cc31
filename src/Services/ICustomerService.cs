/*
 * Registers a customer by email and name under the development with the given registration key.
 */
using System.Threading.Tasks;
using BraviLor.Scripts.Models.Customer;

namespace BraviLor.Scripts.Services
{
    public interface ICustomerService
    {
        Task<CreateCustomerApiResult> CreateCustomer(string email, string name, string surname, string developmentRegistrationKey);
    }
}
