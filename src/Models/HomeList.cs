/*
 * Pairs an integer id with a display name, with no other behaviour.
 */
namespace JalneTix.Models
{
    public class HomeList
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
