/*
 * Lets the app get one image, video, audio, PDF or other file from the device and returns it as a
 * FileDto holding bytes, extension, path and name. Every method runs the picker or camera call on
 * the main thread through MvvmCross, hands the chosen file back through a TaskCompletionSource,
 * then copies its content into memory. The three file-picker methods check storage permission
 * first; the four media methods build a timestamp file name. Errors go to
 * ExceptionHandler.HandleException instead of propagating, so callers get null both when nothing
 * was chosen and when something failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MvvmCross;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using MvvmCross.Base;
using MelneTix.Core.ViewModels.Common;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Calnetro.Core.Core;
using Calnetro.Core.CommonBusiness;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.FilePicker
{
    /// <summary>
    /// Result shape for every picker method; Bytes holds the whole file in memory, and FileName
    /// stays null from PickAudio, which never sets it.
    /// </summary>
    public class FileDto
    {
        public byte[] Bytes { get; set; }
        public string Extension { get; set; }

        public string FilePath { get; set; }

        public string FileName { get; set; }
    }
    /// <summary>
    /// The methods share no state: each call resolves its own dispatcher and creates its own
    /// completion source, so calls do not affect each other.
    /// </summary>
    public class FilePickerService : IFilePickerService
    {
        /// <summary>
        /// Pick Image using Default(camera/photos) service
        /// </summary>
        /// <returns>List of Bytes</returns>
        public async Task<FileDto> PickImage()
        {
            try
            {
                FileDto fileDto = new FileDto();
                #region Camera

                MediaFile imageFile = null;

                // The picker is awaited inside the UI-thread callback, so its result is passed
                // back to this method through this completion source.
                var myTaskCompletionSource = new TaskCompletionSource<MediaFile>();
                IMvxMainThreadAsyncDispatcher mainThreadAsyncDispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>();
                // The media plugin shows platform UI, so the call is marshalled to the main thread
                // through the dispatcher resolved from the MvvmCross container.
                await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () =>
                {
                    //Action that needs to happen on the UI thread
                    var result = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                    {
                        CompressionQuality = 75,
                        MaxWidthHeight = 1920,
                        PhotoSize = PhotoSize.MaxWidthHeight
                    });
                    myTaskCompletionSource.SetResult(result);
                });
                // Reads the value set inside the callback; it is null when the picker gives back
                // no photo, which skips the block below.
                imageFile = myTaskCompletionSource.Task.Result;


                if (imageFile != null)
                {
                    // The stream is disposed at the end of this block, after its content has been
                    // copied; ToArray returns an array sized to exactly the bytes read.
                    using var imageStream = imageFile.GetStream();
                    MemoryStream ms = new MemoryStream();
                    imageStream.CopyTo(ms);
                    byte[] bytes = ms.ToArray();
                    fileDto.Bytes = bytes;
                    // The extension comes from the picked file's path, and the path itself is kept
                    // alongside the bytes.
                    fileDto.Extension = MelneTixHelper.GetExtension(imageFile.Path);
                    fileDto.FilePath = imageFile.Path;
                    // The name is local time to the second plus the extension, that is fourteen
                    // digits followed by something like ".jpg", so two files picked in the same
                    // second get the same name and the original name is dropped.
                    fileDto.FileName = DateTime.Now.ToString("yyyyMMddHHmmss") + fileDto.Extension;
                    return fileDto;
                }

                #endregion
            }
            catch (Exception exception)
            {
                // Errors are reported through the shared handler instead of being thrown, and
                // execution falls through to the null return.
                ExceptionHandler.HandleException(exception);
            }

            // Null here means either that the picker returned no file or that an exception was
            // handled above.
            return null;
        }

        /// <summary>
        /// Take image using Camera
        /// </summary>
        /// <param name="isFrontCam"></param>
        /// <param name="maxWidhtHeight"></param>
        /// <returns></returns>
        public async Task<FileDto> TakeImage(bool isFrontCam = false, int maxWidhtHeight = 1920)
        {
            try
            {
                FileDto fileDto = new FileDto();
                #region Camera

                MediaFile imageFile = null;

                var myTaskCompletionSource = new TaskCompletionSource<MediaFile>();
                IMvxMainThreadAsyncDispatcher mainThreadAsyncDispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>();
                await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () =>
                {
                    // Quality 75 and the size cap shrink the photo before it is read; the cap
                    // comes from maxWidhtHeight, 1920 unless the caller passes another value, and
                    // photo metadata is not saved.
                    var options = new StoreCameraMediaOptions()
                    {
                        CompressionQuality = 75,
                        MaxWidthHeight = maxWidhtHeight,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        SaveMetaData = false,
                    };

                    // Without the flag, DefaultCamera is left at the plugin's default.
                    if (isFrontCam)
                    {
                        options.DefaultCamera = CameraDevice.Front;
                    }
                    //Action that needs to happen on the UI thread
                    var result = await CrossMedia.Current.TakePhotoAsync(options);
                    
                    // Completing the source only after the camera returns is what lets the outer
                    // method read the photo afterwards.
                    myTaskCompletionSource.SetResult(result);
                });
                // Null when no photo came back, in which case the method ends with null.
                imageFile = myTaskCompletionSource.Task.Result;

                if (imageFile != null)
                {
                    using var imageStream = imageFile.GetStream();
                    MemoryStream ms = new MemoryStream();
                    imageStream.CopyTo(ms);
                    byte[] bytes = ms.ToArray();
                    fileDto.Bytes = bytes;
                    fileDto.Extension = MelneTixHelper.GetExtension(imageFile.Path);
                    fileDto.FilePath = imageFile.Path;
                    fileDto.FileName = DateTime.Now.ToString("yyyyMMddHHmmss") + fileDto.Extension;
                    return fileDto;
                }

                #endregion
            }
            catch (Exception exception)
            {
                // As with the other pickers, the failure is passed to the shared handler and the
                // method returns null.
                ExceptionHandler.HandleException(exception);
            }

            return null;
        }

        /// <summary>
        /// Pick video from Gallery
        /// </summary>
        /// <returns></returns>
        public async Task<FileDto> PickVideo()
        {
            try
            {
                FileDto fileDto = new FileDto();

                #region Camera

                MediaFile videoFile = null;

                var myTaskCompletionSource = new TaskCompletionSource<MediaFile>();
                IMvxMainThreadAsyncDispatcher mainThreadAsyncDispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>();
                await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () =>
                {
                    //Action that needs to happen on the UI thread
                    var result = await CrossMedia.Current.PickVideoAsync();
                    myTaskCompletionSource.SetResult(result);
                });
                videoFile = myTaskCompletionSource.Task.Result;


                if (videoFile != null)
                {

                    // The whole video is copied into memory, so large clips produce equally large
                    // byte arrays.
                    using var videoStream = videoFile.GetStream();
                    MemoryStream ms = new MemoryStream();
                    videoStream.CopyTo(ms);
                    byte[] bytes = ms.ToArray();
                    fileDto.Bytes = bytes;
                    fileDto.Extension = MelneTixHelper.GetExtension(videoFile.Path);
                    fileDto.FilePath = videoFile.Path;
                    fileDto.FileName = DateTime.Now.ToString("yyyyMMddHHmmss") + fileDto.Extension;
                    return fileDto;
                }

                #endregion
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }

            return null;
        }

        /// <summary>
        /// Record video using Camera
        /// </summary>
        /// <param name="isFrontCam"></param>
        /// <returns></returns>
        public async Task<FileDto> TakeVideo(bool isFrontCam = false, int seconds = 0)
        {
            try
            {
                FileDto fileDto = new FileDto();

                #region Camera

                MediaFile videoFile = null;

                var myTaskCompletionSource = new TaskCompletionSource<MediaFile>();
                IMvxMainThreadAsyncDispatcher mainThreadAsyncDispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>();
                await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () =>
                {
                    // The recorded video is also saved to the device album.
                    var options = new StoreVideoOptions() { };
                    options.SaveToAlbum = true;
                    // Zero or negative seconds leaves DesiredLength unset; for example, seconds =
                    // 30 asks for a 30-second clip.
                    if (seconds > 0)
                    {
                        options.DesiredLength = TimeSpan.FromSeconds(seconds);
                    }
                    // Without the flag, the plugin's default camera is used.
                    if (isFrontCam)
                    {
                        options.DefaultCamera = CameraDevice.Front;
                    }
                    //Action that needs to happen on the UI thread
                    var result = await CrossMedia.Current.TakeVideoAsync(options);
                    myTaskCompletionSource.SetResult(result);
                });
                // Null when nothing was recorded, which skips the copy and returns null.
                videoFile = myTaskCompletionSource.Task.Result;

                if (videoFile != null)
                {
                    using var videoStream = videoFile.GetStream();
                    MemoryStream ms = new MemoryStream();
                    videoStream.CopyTo(ms);
                    byte[] bytes = ms.ToArray();
                    fileDto.Bytes = bytes;
                    fileDto.Extension = MelneTixHelper.GetExtension(videoFile.Path);
                    fileDto.FilePath = videoFile.Path;
                    fileDto.FileName = DateTime.Now.ToString("yyyyMMddHHmmss") + fileDto.Extension;
                    return fileDto;
                }

                #endregion
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }

            return null;
        }

        /// <summary>
        /// Pick audio file using the file picker
        /// </summary>
        /// <returns></returns>
        public async Task<FileDto> PickAudio()
        {
            try
            {
                FileDto fileDto = new FileDto();

                // Storage permission is checked on the calling thread before the picker opens.
                await PermissionHelper.CheckStoragePermissionAsync();
                var filePicker = CrossFilePicker.Current;
                FileData result = null;
                var myTaskCompletionSource = new TaskCompletionSource<FileData>();
                IMvxMainThreadAsyncDispatcher mainThreadAsyncDispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>();
                await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () =>
                {
                    //Action that needs to happen on the UI thread
                    var pickedFile = await filePicker.PickFile();
                    myTaskCompletionSource.SetResult(pickedFile);
                });
                result = myTaskCompletionSource.Task.Result;

                if (result != null)
                {
                    // Here the extension comes from FilePath, while PickPdf and PickFile take it
                    // from FileName; FileName itself is never set.
                    var extension = MelneTixHelper.GetExtension(result.FilePath);
                    // DataArray already holds the picked content, so no stream copy is needed.
                    var bytes = result.DataArray;
                    fileDto.Bytes = bytes;
                    fileDto.Extension = extension;
                    fileDto.FilePath = result.FilePath;
                    return fileDto;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }

            return null;
        }

        /// <summary>
        /// Pick pdf file from existing content
        /// </summary>
        /// <returns></returns>
        public async Task<FileDto> PickPdf()
        {
            try
            {
                FileDto fileDto = new FileDto();

                await PermissionHelper.CheckStoragePermissionAsync();
                var filePicker = CrossFilePicker.Current;
                FileData result = null;
                var myTaskCompletionSource = new TaskCompletionSource<FileData>();
                IMvxMainThreadAsyncDispatcher mainThreadAsyncDispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>();
                await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () =>
                {
                    //Action that needs to happen on the UI thread
                    var pickedFile = await filePicker.PickFile(new string[] { "com.adobe.pdf", "application/pdf" });
                    myTaskCompletionSource.SetResult(pickedFile);
                });
                result = myTaskCompletionSource.Task.Result;

                if (result != null)
                {
                    var extension = MelneTixHelper.GetExtension(result.FileName);
                    // The name is checked anyway; any other extension shows an alert and returns
                    // null, the same result the caller gets for a cancelled pick.
                    if (extension != ".pdf")
                    {
                        var dialogService = Calnetro.Core.Core.Resolver.CurrentResolver.Resolve<ICalnetroPrompt>();
                        await dialogService.AlertAsync("Please select a valid pdf file", "", "OK");
                        return null;
                    }
                    var bytes = result.DataArray;
                    // The picked file's own name is kept, unlike the timestamp names the media
                    // methods build.
                    fileDto.FileName = result.FileName;
                    fileDto.Bytes = bytes;
                    fileDto.Extension = MelneTixHelper.GetExtension(result.FileName);
                    fileDto.FilePath = result.FilePath;
                    return fileDto;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }

            return null;
        }

        /// <summary>
        /// Pick any file from existing content
        /// </summary>
        /// <returns></returns>
        public async Task<FileDto> PickFile()
        {
            try
            {
                FileDto fileDto = new FileDto();

                await PermissionHelper.CheckStoragePermissionAsync();
                var filePicker = CrossFilePicker.Current;
                FileData result = null;
                var myTaskCompletionSource = new TaskCompletionSource<FileData>();
                IMvxMainThreadAsyncDispatcher mainThreadAsyncDispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>();
                await mainThreadAsyncDispatcher.ExecuteOnMainThreadAsync(async () =>
                {
                    //Action that needs to happen on the UI thread
                    var pickedFile = await filePicker.PickFile();
                    myTaskCompletionSource.SetResult(pickedFile);
                });
                result = myTaskCompletionSource.Task.Result;

                if (result != null)
                {
                    var extension = MelneTixHelper.GetExtension(result.FileName);
                    var bytes = result.DataArray;
                    // Name, bytes and path come straight from the picker's FileData, and the
                    // extension is recomputed from the name.
                    fileDto.FileName = result.FileName;
                    fileDto.Bytes = bytes;
                    fileDto.Extension = MelneTixHelper.GetExtension(result.FileName);
                    fileDto.FilePath = result.FilePath;
                    return fileDto;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception);
            }

            return null;
        }
    }
}
