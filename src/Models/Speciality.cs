/*
 * Holds one speciality record persisted by Realm through its RealmObject base; audit and approval
 * fields are plain strings.
 */
using Realms;
namespace JalneTix.Models
{
    public class Speciality : RealmObject
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public int OrganisationId { get; set; }
        public string CreatedOn { get; set; }
        public string CreatedBy { get; set; }

        public string ModifiedOn { get; set; }

        public string ModifiedBy { get; set; }
        /// <summary>
        /// A new instance starts unverified until this flag is set.
        /// </summary>
        public bool IsVerified { get; set; } = false;

        public string IsApproved { get; set; }

        public string ApprovedBy { get; set; }

        public string ApprovedOn { get; set; }
        public string IsVisible { get; set; }
    }
}
