/*
 * Holds the name list that CategoryController.GetCategoires reads from Categories.json.
 */
namespace PelsaRix.Data.Entity
{
    public class Category
    {
        public string[] Categories { get; set; }
    }
}
