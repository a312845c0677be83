/*
 * Holds one user's login and profile details as a Realm object. Deriving from RealmObject makes
 * every public auto-property a stored column, and the class has no behaviour of its own.
 */
using Realms;

namespace JalneTix.Models
{
    /// <summary>
    /// No property is marked as a primary key, so Realm does not stop two rows from sharing an
    /// Email or EmployeeId. Adding, removing or retyping a property changes the schema, and an
    /// existing Realm file then needs a schema version change or migration before it can open.
    /// </summary>
    public class UserLogin : RealmObject
    {

        /// <summary>
        /// Preserve keeps the linker from stripping the property, since Realm reaches it at runtime
        /// even if no code calls it directly.
        /// </summary>
        [Realms.Preserve]
        public string Email { get; set; }

        /// <summary>
        /// Password, ConfirmPassword and OTP come with the sign-in reply; Confirm OTP clears them
        /// before the row is stored, so the local Realm file holds none of them.
        /// </summary>
        [Realms.Preserve]
        public string Password { get; set; }

        [Realms.Preserve]
        public string ConfirmPassword { get; set; }

        [Realms.Preserve]
        public string Prefix { get; set; }

        /// <summary>
        /// EmployeeId is an int, so an unset value reads as 0, not null.
        /// </summary>
        [Realms.Preserve]
        public int EmployeeId { get; set; }

        [Realms.Preserve]
        public string Designation { get; set; }

        [Realms.Preserve]
        public string City { get; set; }

        [Realms.Preserve]
        public string Address { get; set; }

        [Realms.Preserve]
        public string Pic { get; set; }

        /// <summary>
        /// Dates are kept as text, so queries and sorting compare them as strings, not by time.
        /// </summary>
        [Realms.Preserve]
        public string DateOfJoining { get; set; }

        [Realms.Preserve]
        public string DateOfLeaving { get; set; }

        /// <summary>
        /// isActive, IsApproved and IsVisible are strings and default to null. IncludeSignIn,
        /// IncludeSignOut and IsVerified are bools and default to false.
        /// </summary>
        [Realms.Preserve]
        public string isActive { get; set; }

        [Realms.Preserve]
        public string OrganisationId { get; set; }

        [Realms.Preserve]
        public string OrganisationName { get; set; }

        [Realms.Preserve]
        public string TA_Role { get; set; }

        [Realms.Preserve]
        public string PhoneNo { get; set; }

        [Realms.Preserve]
        public string UserName { get; set; }

        [Realms.Preserve]
        public string level { get; set; }

        [Realms.Preserve]
        public string OTP { get; set; }

        [Realms.Preserve]
        public bool IncludeSignIn { get; set; }

        [Realms.Preserve]
        public bool IncludeSignOut { get; set; }

        [Realms.Preserve]
        public string Allowance { get; set; }

        [Realms.Preserve]
        public string CreatedOn { get; set; }

        [Realms.Preserve]
        public string CreatedBy { get; set; }

        [Realms.Preserve]
        public string ModifiedOn { get; set; }

        [Realms.Preserve]
        public string ModifiedBy { get; set; }

        [Realms.Preserve]
        public bool IsVerified { get; set; }

        [Realms.Preserve]
        public string IsApproved { get; set; }

        [Realms.Preserve]
        public string ApprovedBy { get; set; }

        [Realms.Preserve]
        public string ApprovedOn { get; set; }

        [Realms.Preserve]
        public string IsVisible { get; set; }


    }
}
