/*
 * Raw bytes, an organization id string and the file's extension.
 */
namespace MelneTix.Core.Home.Dto
{
    public class VideoRequestDto
    {
        public byte[] Bytes { get; set; }
        public string OrganizationId { get; set; }
        public string Extension { get; set; }
    }
}
