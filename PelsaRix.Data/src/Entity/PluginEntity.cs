namespace PelsaRix.Data.Entity
{
    /// <summary>
    /// One library item (template, icon, vector or theme). ImageUrl is the thumbnail's file name,
    /// FileName the content file's base name, CategoryId a comma list such as "2,5".
    /// </summary>
    public class PluginEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public string FileName { get; set; }
        public string CategoryId { get; set; }
    }
}
