namespace BraviLor.Scripts.Models
{
    public class DevelopmentInfo
    {
        public int Id { get; set; }
        public string RegistrationKey { get; set; }
        /// <summary>
        /// A locked development's data is never cached to disk.
        /// </summary>
        public bool LockStatus { get; set; }
    }
}
