/*
 * Tells plans from layers; Plan is 0 and Layer is 1.
 */
namespace ZENVERO.Models.Models
{
    public enum PlanType
    {
        Plan,
        Layer
    }
}
