/*
 * Lists five model kinds, Template through Theme, with values 0 to 4.
 */
namespace PelsaRix.Data.Entity
{
    public enum ModelType
    {
        Template,
        Icon,
        Vector,
        Smart,
        Theme
    }
}
