/*
 * Records one location entry of a travel allowance claim, linked to its parent through
 * TravelAllowanceId and to a call through CallDetailId.
 */
namespace JalneTix.Models
{
    public class TravelAllowanceChild : Common
    {
        public int Id { get; set; }
        public int CallDetailId { get; set; }
        public int TravelAllowanceId { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        /// <summary>
        /// Coordinates and distance are strings; no parsing happens here.
        /// </summary>
        public string Lat { get; set; }
        public string Lng { get; set; }
        public string Description { get; set; }
        public string LocationName { get; set; }
        public string DistanceTravelled { get; set; }
        public int ClientId { get; set; }
        public string ClientName { get; set; }
    }
}
