/*
 * Carries the same client identity, contact and city fields as Clients, but as a plain object
 * derived from Common rather than a Realm object, and without the audit and approval fields.
 */
using System;

namespace JalneTix.Models
{
    public class EmployeeClients : Common
    {
          public int Id { get; set; }

            public int OrganisationId { get; set; }

            public string Prefix { get; set; }
            public string FName { get; set; }
            public string LName { get; set; }
            /// <summary>
            /// Built the same way as Clients.Name, so missing parts leave extra spaces rather than
            /// failing.
            /// </summary>
            public String Name => Prefix + " " + FName + " " + LName;


            public long Mobile { get; set; }


            public string Email { get; set; }

            public int CityId { get; set; }


            public string DOB { get; set; } 

            public string Speciality { get; set; }

            public string Qualification { get; set; }

            public string LandNumber { get; set; }

            public string Type { get; set; }

            public string UserId { get; set; }

            public string Address { get; set; }

        public bool CheckedIsVisible { get; set; }

        public string CityName { get; set; }

        public string Message { get; set; }


    }
}
