/*
 * A customer's favourite plot ids together with the customer's name and surname.
 */
using System.Collections.Generic;

namespace BraviLor.Scripts.Models.Customer
{
    public class GetCustomerFavouritesApiResult
    {
        public List<int> Favourites { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
    }
}
