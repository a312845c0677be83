/*
 * Records one navigation entry as an integer id and a modal name.
 */
namespace JalneTix.Models
{
   public class NavigationStack
    {
        public int Id { get; set; }

        public string ModalName { get; set; }
    }
}
