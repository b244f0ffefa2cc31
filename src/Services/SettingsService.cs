namespace BraviLor.Scripts.Services
{
    public class AppSettings
    {
        /// <summary>
        /// The web API's base address, ending in a slash; routes are appended to it.
        /// </summary>
        public string ApiUrl { get; set; }
        public bool IsLoadingFromCache { get; set; }
        public bool IgnoreLockState { get; set; }
    }

    public class SettingsService
    {
        public AppSettings AppSettings { get; set; }
    }
}
