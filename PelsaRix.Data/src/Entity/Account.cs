namespace PelsaRix.Data.Entity
{
    /// <summary>
    /// Login reply of the account service, after AccountController has rewritten "subscriptions".
    /// A non-null msg marks an error reply.
    /// </summary>
    public class Account
    {
        public string msg { get; set; }
        public Subscriptions subscriptions { get; set; }
        public string login { get; set; }
        public string name { get; set; }
        public string name_f { get; set; }
        public string name_l { get; set; }
        public string email { get; set; }
        public int user_id { get; set; }
    }
}
