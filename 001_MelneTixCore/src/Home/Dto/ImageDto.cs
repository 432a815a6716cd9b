/*
 * Holds a picked image's raw bytes with its file name and extension.
 */
namespace MelneTix.Core.Home.Dto
{
    public class ImageDto
    {
        public byte[] Bytes { get; set; }
        public string FileName { get; set; }
        public string Extension { get; set; }
    }
}
