/*
 * Holds a named holiday span; CombineDate and CombineDay join the from and to values with " - ",
 * so DateFrom X and DateTo Y read "X - Y".
 */
namespace JalneTix.Models
{
    public class Holidays
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string DateFrom { get; set; }

        public string DateTo { get; set; }

        public string CombineDate => DateFrom + " - " + DateTo;


        public string WeekDayFrom { get; set; }

        public string WeekDayTo { get; set; }

        public string CombineDay => WeekDayFrom + " - " + WeekDayTo;

        public int OrganisationId { get; set; }
    }
}
