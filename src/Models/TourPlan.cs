/*
 * Carries one planned client visit with its user, city and client identifiers, date and time
 * window, and copies of client contact details; it computes nothing itself.
 */
namespace JalneTix.Models
{
    public class TourPlan : Common
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int CityId { get; set; }
        public int ClientId { get; set; }
        public int JoinUserId { get; set; }
        /// <summary>
        /// Date, times and call count are kept as strings, so no format or range is checked here.
        /// </summary>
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
