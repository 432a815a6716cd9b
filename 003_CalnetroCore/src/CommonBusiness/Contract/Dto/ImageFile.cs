/*
 * Pairs a file name with the file's raw bytes.
 */
namespace Calnetro.Core.CommonBusiness.Contract.Dto
{
    public class ImageFile
    {
        public string FileName { get; set; }
        public byte[] FileData { get; set; }
    }
}
