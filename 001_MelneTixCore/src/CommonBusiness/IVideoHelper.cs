using MelneTix.Core.FilePicker;
using System.Threading.Tasks;

namespace MelneTix.Core.CommonBusiness
{
    /// <summary>
    /// Compresses a video FileDto, with an option to delete the old file.
    /// </summary>
    public interface IVideoHelper
    {
        Task<FileDto> CompressVideo(FileDto file, bool deleteOldFile = false);
    }
}
