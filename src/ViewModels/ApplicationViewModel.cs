using BraviLor.Scripts.Models;

namespace BraviLor.Scripts.ViewModels
{
    public class ApplicationViewModel
    {
        /// <summary>
        /// The development whose registration key the API client sends.
        /// </summary>
        public DevelopmentInfo ActiveDevelopmentInfo { get; set; }
    }
}
