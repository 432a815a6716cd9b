
/*
 * Vehicle states; Inactive is 0, so unset vehicles read Inactive.
 */
namespace MelneTix.Core.Sales.Dto
{
    public enum VehicleStatus
    {
        Inactive,
        Active
    }
}
