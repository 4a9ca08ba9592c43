/*
 * Holds an array of ProfileEntity items with ok and error flags; it declares message itself and
 * does not inherit ApiEntity.
 */
using PelsaRix.Data.Controller;
using Newtonsoft.Json;

namespace PelsaRix.Data.Entity
{
    public class ProfileRootobject
    {
        public ProfileEntity[] ProfileEntities { get; set; }
        public bool ok { get; set; }
        public bool error { get; set; }
        public string message { get; set; }
    }


}
