namespace MelneTix.Core.Notification.Contract.Dto
{
    public enum NotificationStatus
    {
        /// <summary>
        /// Numbering starts at 1, so a default 0 matches no member.
        /// </summary>
        UnSeen = 1,
        Seen
    }
    /// <summary>
    /// Values are serialized as numbers, so append new types only at the end.
    /// </summary>
    public enum NotificationObjectType
    {
        RegularizationRequest,
        RegularizationApproved,
        RegularizationRejected,
        LeaveRequest,
        LeaveApproved,
        LeaveRejected,
        RegularizationCancelled,
        LeaveCancelled,
        ExpenseRequest,
        ExpenseApproved,
        ExpenseRejected,
        ExpenseCancelled,
        CheckInReminder,
        CheckOutReminder,
        TaskAssigned,
        TaskCompleted
    }
}
