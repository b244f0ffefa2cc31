/*
 * A gallery of a development, known here only by its name.
 */
namespace BraviLor.Scripts.Models.Property
{
    public class Gallery
    {
        public string Name { get; set; }
    }
}
