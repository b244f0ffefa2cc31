/*
 * A development's local area, carrying only its name.
 */
namespace BraviLor.Scripts.Models.LocalArea
{
    public class LocalArea
    {
        public string Name { get; set; }
    }
}
