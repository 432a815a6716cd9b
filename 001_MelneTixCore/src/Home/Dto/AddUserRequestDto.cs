namespace MelneTix.Core.Home.Dto
{
    /// <summary>
    /// Face enrolment request. The ids travel as strings.
    /// </summary>
    public class AddUserRequestDto
    {
        public byte[] Bytes { get; set; }
        public string UserId { get; set; }
        public string OrganizationId { get; set; }
        public string Extension { get; set; }
        public string FileName { get; set; }
        public bool IsVideo { get; set; }
    }
}
