/*
 * Carries one expense claim between the app and the expense service: who raised it, their manager,
 * the optional cycle, when and where the money was spent, the amount, an attachment URL, the
 * category and the review status. Ids travel beside the matching user and cycle objects, and
 * TypeValue turns the category into display text.
 */
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.Security.Contract.Dto;
using System;

namespace MelneTix.Core.Expense.Dto
{
    public class ExpenseRequestDto
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public UserDto User { get; set; }
        public Guid ManagerId { get; set; }
        public UserDto Manager { get; set; }
        public Guid? CycleId { get; set; }
        public CycleDto Cycle { get; set; }
        public DateTime CreatedDate { get; set; }

        public DateTime TransactionDate { get; set; }

        public string Notes { get; set; }

        public string Merchant { get; set; }
        public double Amount { get; set; }

        public string AttachmentUrl { get; set; }

        /// <summary>
        /// Both are nullable, unlike the creation and transaction dates, so a request can exist
        /// without them.
        /// </summary>
        public DateTime? ActionDate { get; set; }
        public Guid? ActionBy { get; set; }

        /// <summary>
        /// Computed from Type on every get and never stored. Travel and any value outside the
        /// defined members both fall to the last branch, so (ExpenseCategory)9 also shows as
        /// "Travel".
        /// </summary>
        public string TypeValue
        {
            get
            {
                if (Type == ExpenseCategory.DailyWages)
                {
                    return "Daily wages";

                }
                else if (Type == ExpenseCategory.Food)
                {
                    return "Food";

                }
                else if (Type == ExpenseCategory.OfficeMaterials)
                {
                    return "Office materials";
                }
                else if (Type == ExpenseCategory.OfficeSupplies)
                {
                    return "Office supplies";
                }
                else if (Type == ExpenseCategory.RawMaterials)
                {
                    return "Raw materials";
                }
                else
                {
                    return "Travel";
                }
            }
        }

        public ExpenseCategory Type { get; set; }

        public ExpenseRequestStatus Status { get; set; }

    }

    public enum ExpenseRequestStatus
    {
        Pending,
        Approved,
        Rejected,
        Cancelled
    }
    /// <summary>
    /// With no explicit values, the members number from zero in listed order (Food = 0 up to Travel
    /// = 5), so reordering them changes what any stored numeric value maps to.
    /// </summary>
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
