/*
 * Holds one client record as a Realm-persisted object, carrying identity, contact, professional
 * and location details together with audit and approval fields. Dates and approval state are kept
 * as strings while verification is a bool, so callers compare text rather than typed values.
 */
using System;
using Realms;

namespace JalneTix.Models
{
    public class Clients : RealmObject
    {
        public int Id { get; set; }

        public int OrganisationId { get; set; } = 0;

        public string Prefix { get; set; }

        public string FName { get; set; }

        public string LName { get; set; }

        public long Mobile { get; set; } = 0;

        public string Email { get; set; }

        public int CityId { get; set; } = 0;

     
        public string DOB { get; set; }

        public string Speciality { get; set; }

        public string Qualification { get; set; }

        public string LandNumber { get; set; }

        public string Type { get; set; }

        public string UserId { get; set; }

        public string Address { get; set; }

        public bool CheckedIsVisible { get; set; } = false;

        /// <summary>
        /// Computed on each read and has no setter; string concatenation turns a null part into
        /// empty text, so Prefix null, FName "A" and LName "B" yield " A B" with a leading space.
        /// </summary>
        public string Name => Prefix + " " + FName + " " + LName;


        public string CityName { get; set; }

        public string Message { get; set; }

        public string CreatedOn { get; set; }
        public string CreatedBy { get; set; }

        public string ModifiedOn { get; set; }
        public string ModifiedBy { get; set; }

        public bool IsVerified { get; set; } = false;

        public string IsApproved { get; set; }

        public string ApprovedBy { get; set; }

        public string ApprovedOn { get; set; }

        public string IsVisible { get; set; }


    }
}
