using Realms;

namespace JalneTix.Models
{
    /// <summary>
    /// One punch-in record of a day, with its punch-out once made. DateTime holds the day as dd/MM/yyyy.
    /// </summary>
    public class Attendance : RealmObject
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int OrganisationId { get; set; }
        public string DateTime { get; set; }
        public string SignIn { get; set; }
        public string SignOut { get; set; }
        public bool IsSignIn { get; set; }
        public bool IsSignOut { get; set; }
        public string SignInLat { get; set; }
        public string SignInLng { get; set; }
        public string SignOutLat { get; set; }
        public string SignOutLng { get; set; }
    }
}
