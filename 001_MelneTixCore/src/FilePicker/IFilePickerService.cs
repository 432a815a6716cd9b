/*
 * Lets the app pick or capture images, video, audio, PDFs and other files, each returned as a
 * FileDto. Capture defaults are 1920 for image size and 0 seconds for video.
 */
using System.Threading.Tasks;

namespace MelneTix.Core.FilePicker
{
    public interface IFilePickerService
    {
         Task<FileDto> PickImage();

         Task<FileDto> TakeImage(bool isFrontCam = false, int maxWidhtHeight = 1920);

         Task<FileDto> PickVideo();

         Task<FileDto> TakeVideo(bool isFrontCam = false, int seconds = 0);

         Task<FileDto> PickAudio();

         Task<FileDto> PickPdf();

         Task<FileDto> PickFile();
    }
}
