/*
 * Outcome of creating a customer: a success flag with its messages.
 */
namespace BraviLor.Scripts.Models.Customer
{
    public class CreateCustomerApiResult
    {
        public bool IsSuccessful { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
    }
}
