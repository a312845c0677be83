/*
 * Plain record of string id, text, date, email and description, all settable and without logic.
 */
namespace JalneTix.Models
{
   public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Date { get; set; }
        public string Email { get; set; }
        public string Description { get; set; }
    }
}
