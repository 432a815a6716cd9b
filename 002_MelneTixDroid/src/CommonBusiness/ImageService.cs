/*
 * Android implementations of two core interfaces: one takes a full-screen frame from a video and
 * returns it as JPEG bytes; the other re-encodes a video to 720p MP4 beside the original and wraps
 * the result in a FileDto. Neither reports failure by throwing: the thumbnail path yields null,
 * and compression hands back the input object.
 */
using System;
using System.IO;
using Android.Graphics;
using Android.Media;
using Android.Provider;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.FilePicker;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.MP4Transcoder;

namespace MelneTix.Droid.CommonBusiness
{
    public class ImageService : IImageService
    {
        public byte[] GenerateThumbnailImage(string url, long usecond = 500)
        {
            // Null when no frame could be decoded; that case returns null below.
            Bitmap bmp = ThumbnailUtils.CreateVideoThumbnail(url, ThumbnailKind.FullScreenKind);
            if (bmp != null)
            {
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                // Quality 0 is the low end of the 0–100 JPEG scale, which favours small output.
                bmp.Compress(Bitmap.CompressFormat.Jpeg, 0, stream);
                return stream.ToArray();
            }
            return null;
        }
    }
    public class VideoHelper : IVideoHelper
    {
        public async Task<FileDto> CompressVideo(FileDto file, bool deleteOldFile = false)
        {
            // Older devices skip transcoding and get the input back unchanged.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat)
            {
                try
                {
                    var oldFileJ = new Java.IO.File(file.FilePath);
                    // The output sits beside the input, with "_720p.mp4" in place of its extension.
                    var newFilePath = System.IO.Path.ChangeExtension(oldFileJ.CanonicalPath, null) + "_720p.mp4";
                    var newVideo = new Java.IO.File(newFilePath);
                    await Xamarin.MP4Transcoder.Transcoder.For720pFormat().ConvertAsync(oldFileJ, newVideo);

                    var bytes = File.ReadAllBytes(newVideo.Path);
                    // An empty output file counts as a failed transcode, so the caller keeps the
                    // original.
                    if (bytes == null || bytes.Length == 0)
                    {
                        return file;
                    }

                    // Deletion happens only after the new bytes are read, so a failed transcode
                    // leaves the source in place.
                    if (deleteOldFile)
                    {
                        File.Delete(file.FilePath);
                    }

                    return new FileDto
                    {
                        Bytes = bytes,
                        Extension = file.Extension,
                        FilePath = newFilePath,
                        FileName = DateTime.Now.ToString("yyyyMMddHHmmss") + file.Extension
                    };
                }
                catch (Exception)
                {
                   return file;
                }
            }

            return  file;
        }
    }
}
