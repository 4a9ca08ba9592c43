using System;

namespace PelsaRix.Data.Entity
{
    /// <summary>
    /// The signed-in user as kept in tblConfigs, one key per property.
    /// </summary>
    public class TblUser
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public int SubscriptionId { get; set; }
        public DateTime SubscriptionDate { get; set; }
        public DateTime LastUpdateDate { get; set; }
    }
}
