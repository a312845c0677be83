/*
 * Carries one image as raw bytes together with its name and the id and URL of an existing copy.
 */
namespace JalneTix.Models
{
    public class MultipleImages
    {
        public int Id { get; set; }

        public string ImageName { get; set; }

        public string name { get; set; }

        public string exsistingId { get; set; }

        public string exsistingURL { get; set; }

        public byte[] Image { get; set; }
    }
}
