namespace BraviLor.Scripts.Models.ApiModel
{
    /// <summary>
    /// The development settings as the web API sends them.
    /// </summary>
    public class DevelopmentSettingsResultModel
    {
        public string Name { get; set; }

        public DevelopmentSettings FromAPI()
        {
            return new DevelopmentSettings { Name = Name };
        }
    }
}
