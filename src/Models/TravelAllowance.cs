/*
 * Holds one travel allowance claim and derives display state from the IsApproved string inherited
 * from its base. The status word from IsAppRovedText drives the colour and both visibility flags.
 */
namespace JalneTix.Models
{
    public class TravelAllowance : Common
    {
        public int Id { get; set; }
        public int OrganisationId { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        public string Status { get; set; }
        public string TotalDistance { get; set; }
        public int TotalAllowance { get; set; }
        public int ApprovedAllowance { get; set; }
        public string ApprovedIP { get; set; }
        /// <summary>
        /// Null parts concatenate as empty, so a DateFrom of "A" with a null DateTo yields "A - ".
        /// </summary>
        public string AllDate { get { return DateFrom + " - " + DateTo; } }
        /// <summary>
        /// Comparison is exact and case-sensitive: "yes" gives Approved, "no" gives Rejected, and
        /// "Yes", empty or null all fall to Pending.
        /// </summary>
        public string IsAppRovedText
        {
            get
            {
                if (IsApproved == "yes")
                {
                    return "Approved";
                }
                else if(IsApproved == "no")
                {
                    return "Rejected";
                }
                else
                {
                    return "Pending";
                }
            }
        }
        public bool IsApproveTextVisible
        {
            get
            {
                // True once a decision exists, that is for Approved or Rejected.
                if (IsAppRovedText != "Pending") return true;
                else return false;
            }
        }

        public string IsApprovedColor
        {
            get
            {
                if (IsAppRovedText == "Approved")
                {
                    return "Green";
                }
                else if (IsAppRovedText == "Pending")
                {
                    return "Orange";
                }
                else
                {
                    return "Red";
                }
            }
        }

        /// <summary>
        /// Inverse of IsApproveTextVisible: with IsApproved null the status is Pending, so the text
        /// is hidden and the buttons are shown.
        /// </summary>
        public bool IsButtonsVisible
        {
            get
            {
                if (IsApproveTextVisible == true) return false;
                else return true;
            }
        }
    }
}
