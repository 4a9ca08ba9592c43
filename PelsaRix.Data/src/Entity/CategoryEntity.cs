namespace PelsaRix.Data.Entity
{
    /// <summary>
    /// One category; ModelType names the library it belongs to: "Template", "Icon", "Vector" or
    /// "Theme".
    /// </summary>
    public class CategoryEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ModelType { get; set; }
    }
}
