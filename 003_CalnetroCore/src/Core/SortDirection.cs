/*
 * The two orders a sort can take: ascending or descending.
 */
namespace Calnetro.Core.Core
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
