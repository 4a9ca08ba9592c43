/*
 * Shapes a limits reply. LimitEntityRoot wraps an array of LimitEntity, and each LimitEntity holds
 * a name plus a daily and monthly LimitObject for each content type.
 */
namespace PelsaRix.Data.Entity
{
    public class LimitEntityRoot : ApiEntity
    {
        public LimitEntity[] Data { get; set; }
    }

    public class LimitEntity
    {

        //        {
        //    "name": "Template",
        //    "Template" : { 
        //        "daily": "25", 
        //        "monthly": "2500"
        //    },
        //    "Themes" : { 
        //        "daily": "10", 
        //        "monthly": "2500"
        //    },
        //    "Icons" : {
        //        "daily": "50",
        //        "monthly": "1"
        //    },
        //    "SmartDiagram" : { 
        //        "daily": "10", 
        //        "monthly": "2500"
        //    },
        //    "Vector" : {
        //        "daily": "50",
        //        "monthly": "2500"
        //    }
        //}
        public string Name { get; set; }
        /// <summary>
        /// Not present in the sample reply, so it stays 0 unless the server sends it.
        /// </summary>
        public int SubscriptionId { get; set; }
        /// <summary>
        /// Property names match the reply's keys Template, Themes, Icons, SmartDiagram and Vector;
        /// a missing key leaves its property null.
        /// </summary>
        public LimitObject Template { get; set; }
        public LimitObject Themes { get; set; }
        public LimitObject Icons { get; set; }
        public LimitObject SmartDiagram { get; set; }
        public LimitObject Vector { get; set; }
    }
}
