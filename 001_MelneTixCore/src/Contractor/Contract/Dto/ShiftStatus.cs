/*
 * Two-state flag for shifts; Inactive, value 0, is the default.
 */
namespace MelneTix.Core.Contractor.Contract.Dto
{
    public enum ShiftStatus
    {
        Inactive,
        Active
    }
}
