/*
 * Base fields that server models such as CallDetail inherit. The approval and visibility flags are
 * strings, while IsVerified is a bool that starts as false.
 */
namespace JalneTix.Models
{
    /// <summary>
    /// Record-keeping fields shared by the server's rows.
    /// </summary>
    public class Common
    {
        public bool IsVerified { get; set; } = false;

        public string IsApproved { get; set; }

        public string ApprovedBy { get; set; }

        public string ApprovedOn { get; set; }

        public string IsVisible { get; set; }

        public string CreatedOn { get; set; }
        public string CreatedBy { get; set; }

        public string ModifiedOn { get; set; }
        public string ModifiedBy { get; set; }
    }
}
