using Realms;

namespace JalneTix.Models
{
    /// <summary>
    /// Who reports to whom. Cl is the name of the other person: the manager for a representative,
    /// the team member for a manager.
    /// </summary>
    public class UserMapping : RealmObject
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int ReportingTo { get; set; }
        public string Cl { get; set; }
    }
}
