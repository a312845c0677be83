/*
 * Holds one leave request with from and to dates, reasons, type, audit and approval fields, and
 * derives its display state from the approval text.
 */
namespace JalneTix.Models
{
    public class Leave
    {
        public int Id { get; set; }

        public int OrganisationId { get; set; }

        public int UserId { get; set; }
               public string DOF { get; set; }
          public string DOT { get; set; }
               public string Reasons { get; set; }

        public string Description { get; set; }

        public string TypeOfLeave { get; set; }
        public string CombineDate => DOF + " - " + DOT;

        public string CreatedOn { get; set; }
        public string CreatedBy { get; set; }

        public string ModifiedOn { get; set; }
        public string ModifiedBy { get; set; }
       
        public bool IsVerified { get; set; } = false;

        public string IsApproved { get; set; }

         public string ApprovedBy { get; set; }

        public string ApprovedOn { get; set; }

        public string IsVisible { get; set; }
        /// <summary>
        /// Normalises IsApproved by exact, case-sensitive match: only "Approved" and "Rejected"
        /// pass through, and anything else, including null, empty or "approved", reads as
        /// "Pending".
        /// </summary>
        public string IsAppRovedText
        {
            get
            {

                if (IsApproved == "Approved")
                    return "Approved";
                else if (IsApproved == "Rejected")
                {
                    return "Rejected";
                }
                else
                    return "Pending";
            }
        }


        /// <summary>
        /// False only in the "Pending" state, so the approval text shows once a request is decided.
        /// </summary>
        public bool IsApproveTextVisible
        {
            get {
                if (IsAppRovedText == "Pending")
                    return false;
                else
                    return true;
            }
        }


        /// <summary>
        /// Maps the normalised state to a colour name: Approved gives Green, Pending gives Orange,
        /// and the only remaining case, Rejected, gives Red.
        /// </summary>
        public string IsApprovedColor
        {
            get
            {

                if (IsAppRovedText == "Approved")
                    return "Green";
                else if (IsAppRovedText == "Pending")
                    return "Orange";
                else
                    return "Red";
            }
        }


        /// <summary>
        /// The inverse of IsApproveTextVisible: buttons show only while the request is pending, for
        /// example when IsApproved is null.
        /// </summary>
        public bool IsButtonsVisible
        {
            get
            {
                if (IsApproveTextVisible == false)
                    return true;
                else
                    return false;
            }

        }

    }
}
