using Realms;

namespace JalneTix.Models
{
    /// <summary>
    /// A stored notification; Type names the page that home opens for it.
    /// </summary>
    public class Notifications : RealmObject
    {
        public string Type { get; set; }
    }
}
