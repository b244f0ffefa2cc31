/*
 * The GDPR warning text and consent text of a development.
 */
namespace BraviLor.Scripts.Models
{
    public class GdprInfo
    {
        public string GdprWarningText { get; set; }
        public string GdprConsentText { get; set; }
    }
}
