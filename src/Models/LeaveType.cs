/*
 * Names one leave type within an organisation, derived from Common.
 */
using System;

namespace JalneTix.Models
{
    public class LeaveType : Common
    {
        public int Id { get; set; }

        public string Type { get; set; }

        public int OrganisationId { get; set; }


    }
}
