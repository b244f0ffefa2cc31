using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace BraviLor.Scripts.Utilities
{
    public static class StringExtensions
    {
        /// <summary>
        /// Extension matching is case-insensitive; a null or extensionless string returns false.
        /// </summary>
        public static bool IsImage(this string url) 
        {
            return new[]{ ".jpg", ".png", ".jpeg", ".bmp", ".jfif" }.Contains(Path.GetExtension(url)?.ToLower());
        }
        
        public static bool IsMovie(this string url) 
        {
            return new[]{ ".mov", ".avi", ".mp4", ".m4v", ".wmv" }.Contains(Path.GetExtension(url)?.ToLower());
        }

        public static bool IsPdf(this string url)
        {
            return new[] { ".pdf" }.Contains(Path.GetExtension(url)?.ToLower());
        }
        
        /// <summary>
        /// Only absolute http or https URLs count; a URL whose path has no extension, such as a
        /// site's root, is treated as a page, while one with any other extension is rejected.
        /// </summary>
        public static bool IsWebSite(this string url)
        {
            // Valid Extensions
            var extension = Path.GetExtension(url)?.ToLower();
            var validExtensions = new[]{".html", ".htm", ".php", ".aspx", ".asp" };
            
            // URI valid check
            if (Uri.TryCreate(url, UriKind.Absolute, out var uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps))
            {
                // If no extension, or a valid website page extensions
                return !Path.HasExtension(uriResult.AbsolutePath) || validExtensions.Contains(extension);
            }
            
            return false;
        }
        
        /// <summary>
        /// Uses binary units: KB shows no decimals, so 1536 gives "2KB"; 1572864 gives "1.5MB" and
        /// GB shows two decimals.
        /// </summary>
        public static string BytesToString(this long bytes)
        {
            float fBytes = bytes;
            var measurement = "B";
            var decimals = 0;
            
            if (bytes >= 1024 * 1024 * 1024)
            {
                fBytes /= 1024 * 1024 * 1024;
                measurement = "GB";
                decimals = 2;
            }
            else if (bytes >= 1024 * 1024)
            {
                fBytes /= 1024 * 1024;
                decimals = 1;
                measurement = "MB";
            }
            else if (bytes >= 1024)
            {
                fBytes /= 1024;
                measurement = "KB";
            }
            
            return fBytes.ToString($"N{decimals}") + measurement;
        }

        /// <summary>
        /// Wraps each run of digits in a TextMeshPro mspace tag so changing numbers keep a fixed
        /// width; "v12.3" becomes two tagged runs.
        /// </summary>
        public static string MonospaceNumbers(this string str, float monospaceSize)
        {
            var openTag = $"<mspace={monospaceSize}>";
           return new Regex(@"\d+").Replace(str, (Match match) => {
                return openTag + match.Value + "</mspace>";});
        }
    }
}
