/*
 * Holds the Url, Image and Color fields of an API reply, plus the inherited message.
 */
namespace PelsaRix.Data.Entity
{
    public class ExceedEntity : ApiEntity
    {
        //msg":"200","Url":"20200819-06-06-09\/ExceedPluginUpdate.zip","col":"f77777"}
        public string Url { get; set; }
        public string Image { get; set; }
        public string Color { get; set; }
    }
}
