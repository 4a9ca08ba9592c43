/*
 * Wraps an array of PluginEntity items in Data, along with the inherited message.
 */
namespace PelsaRix.Data.Entity
{
    public class PluginEntityRoot : ApiEntity
    {
        //msg":"200",
        //"Url":"20200819-06-06-09\/ExceedPluginUpdate.zip",
        //"col":"f77777"
        public PluginEntity[] Data { get; set; }
    }
}
