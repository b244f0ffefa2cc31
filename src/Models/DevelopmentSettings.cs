/*
 * A development's settings, holding only its name here.
 */
namespace BraviLor.Scripts.Models
{
    public class DevelopmentSettings
    {
        public string Name { get; set; }
    }
}
