namespace PelsaRix.Data.Entity
{
    /// <summary>
    /// One user profile as the account service returns it.
    /// </summary>
    public class ProfileEntity
    {
        public string email { get; set; }
        public string name_f { get; set; }
        public string name_l { get; set; }
        public string login { get; set; }
        public string phone { get; set; }
        public string street { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string zip { get; set; }
    }
}
