namespace PelsaRix.Data.Entity
{
    /// <summary>
    /// Categories reply; Data is only read when message is null.
    /// </summary>
    public class CategoryEntityRoot : ApiEntity
    {
        //   "id": "31",
        //            "name": "Abstract Backgrounds",
        //            "parent_id": "0",
        //            "post_count": "650"
        public CategoryEntity[] Data { get; set; }
    }
}
