/*
 * Raw bytes plus user and organization ids, both carried as strings.
 */
namespace MelneTix.Core.Home.Dto
{
    public class VerifyUserRequestDto
    {
        public byte[] Bytes { get; set; }
        public string UserId { get; set; }
        public string OrganizationId { get; set; }
    }
}
