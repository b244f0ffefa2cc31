/*
 * An asset known by the address it is downloaded from.
 */
namespace BraviLor.Scripts.Models
{
    public class CachedAsset
    {
        public string DownloadUrl { get; set; }
    }
}
