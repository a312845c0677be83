/*
 * An organisation row stored in Realm, holding its id, name and image.
 */
using Realms;

namespace JalneTix.Models
{
    public class Organisation : RealmObject
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
    }
}
