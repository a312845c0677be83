/*
 * One call outcome, holding only its name.
 */
namespace JalneTix.Models
{
    public class callOutcomes
    {
        public string OutcomeName { get; set; }
    }
}
