/*
 * A plain data row for one call that also carries Common's record-keeping fields. Dates, times,
 * coordinates and distance are all kept as strings in the form the server sends them.
 */
namespace JalneTix.Models
{
    /// <summary>
    /// One recorded visit or call. TourPlanId is 0 for a call made without a plan.
    /// </summary>
    public class CallDetail : Common
    {
        public int Id { get; set; }
        public int TourPlanId { get; set; }
        public int UserId { get; set; }
        public int ClientId { get; set; }
        public int JointUserId { get; set; }
        public int OrganisationId { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string Description { get; set; }
        public string Outcome { get; set; }
        public string CustomerSign { get; set; }
        public string TypeCall { get; set; }
        public string Event { get; set; }
        public string LocationName { get; set; }
        public string DistanceTravelled { get; set; }
        public string NextCall { get; set; }
        public string Lat { get; set; }
        /// <summary>
        /// Json.NET writes this property as "lng". On reading it matches names case-insensitively
        /// by default, so "Lng" also fills it.
        /// </summary>
        public string lng { get; set; }
        public string ClientName { get; set; }
        public bool IsVisibleLocation { get; set; }
    }
}
