/*
 * Daily and monthly caps; Json.NET converts quoted numbers such as "25" to int.
 */
namespace PelsaRix.Data.Entity
{
    public class LimitObject
    {
        public int daily { get; set; }
        public int monthly { get; set; }
    }
}
