using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.Home.Dto
{
    /// <summary>
    /// Enrolment result. Thumbnail is a base64 JPEG (for a video); User is the updated user.
    /// </summary>
    public class AddUserResultDto
    {
        public bool IsValid { get; set; }
        public bool IsAlreadyPresent { get; set; }
        public string Reason { get; set; }
        public string Thumbnail { get; set; }
        public UserDto User { get; set; }
    }
}
