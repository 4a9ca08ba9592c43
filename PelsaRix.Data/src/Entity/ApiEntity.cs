/*
 * Base class for API replies; CategoryController.Get treats a non-null message as the error text.
 */
namespace PelsaRix.Data.Entity
{
    public class ApiEntity
    {
        public string message { get; set; }
    }
}
