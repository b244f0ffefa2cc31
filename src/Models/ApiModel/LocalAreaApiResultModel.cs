namespace BraviLor.Scripts.Models.ApiModel
{
    /// <summary>
    /// The local area as the web API sends it.
    /// </summary>
    public class LocalAreaApiResultModel
    {
        public string Name { get; set; }

        public LocalArea.LocalArea FromApi()
        {
            return new LocalArea.LocalArea { Name = Name };
        }
    }
}
