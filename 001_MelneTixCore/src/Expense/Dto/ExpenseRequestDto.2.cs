namespace MelneTix.Core.Expense.Dto
{
    /// <summary>
    /// Numeric values are serialized, so keep the member order.
    /// </summary>
    public enum ExpenseRequestStatus
    {
        Pending,
        Approved,
        Rejected,
        Cancelled
    }
    public enum ExpenseCategory
    {
        Food,
        RawMaterials,
        OfficeMaterials,
        OfficeSupplies,
        DailyWages,
        Travel
    }
}
