/*
 * Pairs a string id with a salutation text, with no behaviour.
 */
namespace JalneTix.Models
{
  public class NameSalutation
    {
        public string Id { get; set; }

        public string Salutation { get; set; }
    }
}
