/*
 * Defines a user notification, its seen state and the kind of object it refers to.
 */
namespace MelneTix.Core.Notification.Contract.Dto
{
    public enum NotificationStatus
    {
        /// <summary>
        /// UnSeen starts at 1, so Seen is 2 and a NotificationStatus left at its default of 0
        /// matches neither member.
        /// </summary>
        UnSeen = 1,
        Seen
    }
    /// <summary>
    /// The members take the values 0 to 15 in order. Inserting a member anywhere but the end shifts
    /// the numbers of the members after it, which matters wherever these values are stored or sent
    /// as numbers.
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

    /// <summary>
    /// One notification of a user. ObjectType and ObjectId name the request or task it is about.
    /// </summary>
    public class NotificationDto
    {
        public System.Guid Id { get; set; }
        public System.Guid UserId { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public NotificationObjectType ObjectType { get; set; }
        public System.Guid ObjectId { get; set; }
        public NotificationStatus Status { get; set; }
        public System.DateTime CreatedDate { get; set; }
    }
}
