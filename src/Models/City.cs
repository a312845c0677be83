using Realms;

namespace JalneTix.Models
{
    /// <summary>
    /// A city of the organisation. The server answers Id 0 with a Message when it refuses one.
    /// </summary>
    public class City : RealmObject
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string PinCode { get; set; }
        public int OrganisationId { get; set; }
        public string Message { get; set; }
        public bool IsVerified { get; set; }
        public string IsApproved { get; set; }
        public string IsVisible { get; set; }
        public string CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedOn { get; set; }
        public string ModifiedBy { get; set; }
    }
}
