using BraviLor.Scripts.Models.Property;

namespace BraviLor.Scripts.Models.ApiModel
{
    /// <summary>
    /// One gallery as the web API sends it.
    /// </summary>
    public class GalleryApiResultModel
    {
        public string Name { get; set; }

        public Gallery FromApi()
        {
            return new Gallery { Name = Name };
        }
    }
}
