/*
 * Describes one planned client visit for a user on a date, linking user, city, client and an
 * optional joining user by integer ids. Client and city details sit beside the ids as text, and
 * the pending text, colours and delete flag hold display state; times and call counts are strings.
 */
namespace JalneTix.Models
{
    public class EmployeeTourPlan : Common
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public int CityId { get; set; }

        public int ClientId { get; set; }


        public int JoinUserId { get; set; }


        public string Date { get; set; }


        public string NumberOfCalls { get; set; }


        public string TimeTo { get; set; }


        public string TimeFrom { get; set; }


        public string ClientName { get; set; }


        public string ClientEmail { get; set; }

        public string ClientAddress { get; set; }

        public string ClientMobile { get; set; }

        public string CityName { get; set; }

        public int OrganisationId { get; set; }

        public string PendingTextColor { get; set; }

        public string PendingText { get; set; }

        public string PendingBackColor { get; set; }

        public bool IsDeleteVisible { get; set; }


    }
}
