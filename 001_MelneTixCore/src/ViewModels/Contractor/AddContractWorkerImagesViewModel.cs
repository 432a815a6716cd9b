/*
 * Lets a user attach one video for a contract worker and then continue to the worker form. The
 * video command opens an action sheet to record or pick a video; either path checks camera
 * permission, stores the result in File and hands it to SaveVideo. SaveVideo sends the bytes to
 * SecurityDelegate.ValidateProfile and, if the call succeeds, the video is accepted and no
 * duplicate is reported, builds Video and a thumbnail preview from the response, then clears File.
 * Every rejection resets File, Video and the preview to null. DoProceedCommand requires Video with
 * bytes, strips the bytes and passes the thumbnail and video to ContractWorkerFormViewModel.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Commands;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.FilePicker;
using MelneTix.Core.Home.Dto;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.Core;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Contractor
{
    public class AddContractWorkerImagesViewModel : BaseViewModel<Dictionary<string, object>>
    {

        #region details
        /// <summary>
        /// Both services are resolved from the container on every access rather than being held in
        /// a field.
        /// </summary>
        public IFilePickerService FilePicker => Resolver.CurrentResolver.Resolve<IFilePickerService>();
        public IImageService ImageService => Resolver.CurrentResolver.Resolve<IImageService>();
        List<ImageDto> _images = new List<ImageDto>();
        public List<ImageDto> Images
        {
            get
            {
                return _images;
            }
            set
            {
                this._images = value;
                this.RaisePropertyChanged(() => this.Images);
            }
        }

        /// <summary>
        /// Starts as an empty ImageDto, not null; SaveVideo sets it to null on each rejection path
        /// and to the server thumbnail on success.
        /// </summary>
        ImageDto _currentPreviewImage = new ImageDto();
        public ImageDto CurrentPreviewImage
        {
            get
            {
                return this._currentPreviewImage;
            }
            set
            {
                this._currentPreviewImage = value;
                this.RaisePropertyChanged(() => this.CurrentPreviewImage);
            }
        }

        /// <summary>
        /// Holds the accepted video; DoProceedCommand treats a null Video or null Bytes as no video
        /// chosen.
        /// </summary>
        VideoDto _video = new VideoDto();
        public VideoDto Video
        {
            get
            {
                return this._video;
            }
            set
            {
                this._video = value;
                this.RaisePropertyChanged(() => this.Video);
            }
        }

        /// <summary>
        /// Working slot for the file just picked or recorded; SaveVideo reads from it and sets it
        /// back to null on every outcome except an exception.
        /// </summary>
        FileDto _file = new FileDto();
        public FileDto File
        {
            get
            {
                return this._file;
            }
            set
            {
                this._file = value;
                this.RaisePropertyChanged(() => this.File);
            }
        }

        #endregion

        #region Constructor

        public AddContractWorkerImagesViewModel()
        {

        }

        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
        }

        #endregion

        #region Commands

        private MvxCommand<ImageDto> _previewImageCommand;
        public System.Windows.Input.ICommand PreviewImageCommand
        {
            get
            {
                // Created on first access and reused afterwards, so every binding gets the same
                // command instance; the other cached commands below follow the same pattern.
                _previewImageCommand = _previewImageCommand ?? new MvxCommand<ImageDto>(DoPreviewImageCommand);
                return _previewImageCommand;
            }
        }
        private void DoPreviewImageCommand(ImageDto image)
        {
            // The tapped image becomes the preview that ImageFullScreenCommand opens.
            CurrentPreviewImage = image;
        }

        private MvxCommand _takeVideoCommand;
        public System.Windows.Input.ICommand TakeVideoCommand
        {
            get
            {
                _takeVideoCommand = _takeVideoCommand ?? new MvxCommand(VideoActionSheetDialog);
                return _takeVideoCommand;
            }
        }
        private void VideoActionSheetDialog()
        {
            // The sheet offers Cancel plus two options, and each option starts an async void
            // method and returns at once.
            var actionSheetConfig = new Acr.UserDialogs.ActionSheetConfig();
            actionSheetConfig.SetCancel(TextSource.GetText("msgCancel"));

            actionSheetConfig.Add(TextSource.GetText("msgRecordVideo"), () => {
                RecordVideo();
            });
            actionSheetConfig.Add(TextSource.GetText("msgChooseVideo"), () => {
                ChooseVideo();
            });

            Acr.UserDialogs.UserDialogs.Instance.ActionSheet(actionSheetConfig);
        }

        public async void ChooseVideo()
        {
            // Without camera permission the user is alerted and no picker opens.
            var perm = await PermissionHelper.CheckCameraPermissionAsync();
            if (!perm)
            {
                await Prompt.AlertAsync("Please grant camera permission from privacy settings to take pictures for Contract Worker.", "", "OK");
                return;
            }

            // A null result leaves File null and skips SaveVideo.
            this.File = await this.FilePicker.PickVideo();
            if (this.File != null)
                SaveVideo();
        }

        public async void RecordVideo()
        {
            var perm = await PermissionHelper.CheckCameraPermissionAsync();
            if (!perm)
            {
                await Prompt.AlertAsync("Please grant camera permission from privacy settings to take pictures for Contract Worker.", "", "OK");
                return;
            }

            // Same flow as ChooseVideo, but File receives a recorded video instead of a picked
            // one.
            this.File = await this.FilePicker.TakeVideo(true, 3);
            if (this.File != null)
                SaveVideo();
        }

        private async void SaveVideo()
        {
            // Turns the busy indicator on; each branch that returns early turns it off itself,
            // because a return skips the publish at the end of the method.
            Messenger.Publish(
               new Calnetro.Core.Messages.BackgroundActivityMessage(this)
               { IsActive = true });

            try
            {
                var fileName = DateTime.Now.ToString("yyyyMMddHHmmss") + this.File.Extension;

                // Only the raw bytes, organization id and extension are sent for validation.
                var validRequest = new VideoRequestDto()
                {
                    Bytes = File.Bytes,
                    OrganizationId = this.CurrentOrganizationId.ToString(),
                    Extension = this.File.Extension,
                };

                // Two levels of validity: validResult.IsValid covers the call itself and leads to
                // msgUnableAddVideo when false, while videoResult.IsValid covers the video and
                // leads to msgInvalidVideo.
                var validResult = await this.SecurityDelegate.ValidateProfile(validRequest);

                if (validResult.IsValid)
                {
                    var videoResult = validResult.Data;
                    if (!videoResult.IsValid)
                    {
                        await Prompt.AlertAsync(TextSource.GetText("msgInvalidVideo"), "", "OK");
                        Messenger.Publish(
                        new Calnetro.Core.Messages.BackgroundActivityMessage(this)
                        { IsActive = false });
                        // The reset clears File, Video and the preview, so Proceed will ask for a
                        // new video.
                        this.File = null;
                        Video = null;
                        CurrentPreviewImage = null;
                        return;
                    }

                    if (videoResult.IsAlreadyPresent)
                    {
                        // For a duplicate, the server's Reason is appended to the message, and the
                        // same reset follows.
                        var alreadyPresentMessage = TextSource.GetText("msgUserAlreadyRegistered") + " - " + videoResult.Reason;
                        await Prompt.AlertAsync(alreadyPresentMessage, "", "OK");
                        Messenger.Publish(
                        new Calnetro.Core.Messages.BackgroundActivityMessage(this)
                        { IsActive = false });
                        this.File = null;
                        Video = null;
                        CurrentPreviewImage = null;
                        return;
                    }

                    byte[] thumbnail = null;

                    // An empty or missing thumbnail leaves the preview with null Bytes, which
                    // makes ImageFullScreenCommand do nothing.
                    if (!string.IsNullOrEmpty(videoResult.Thumbnail))
                    {
                        thumbnail = Convert.FromBase64String(videoResult.Thumbnail);
                    }
                    
                    // File names are a 14-digit local timestamp, from year down to second, plus
                    // the extension; the preview is always named and typed as .jpg.
                    CurrentPreviewImage = new ImageDto()
                    {
                        Bytes = thumbnail,
                        FileName = (DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg"),
                        Extension = ".jpg",
                    };
                    
                    // LocalFilePath, FrameNumbers and TempId, taken from the server's VideoId,
                    // travel with the video; they are what remains once Proceed clears Bytes.
                    Video = new VideoDto()
                    {
                        Bytes = File.Bytes,
                        FileName = (DateTime.Now.ToString("yyyyMMddHHmmss") + File.Extension),
                        Extension = File.Extension,
                        LocalFilePath = File.FilePath,
                        FrameNumbers = videoResult.FrameNumbers,
                        TempId = videoResult.VideoId,
                    };
                    // File is cleared only after its bytes, extension and path have been copied
                    // into Video.
                    File = null;
                }
                else
                {
                    await Prompt.AlertAsync(TextSource.GetText("msgUnableAddVideo"), "", "OK");
                    Messenger.Publish(
                    new Calnetro.Core.Messages.BackgroundActivityMessage(this)
                    { IsActive = false });
                    this.File = null;
                    CurrentPreviewImage = null;
                    Video = null;
                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception is reported as a connection error; File, Video and the preview keep
                // their values, and control falls through to hide the busy indicator.
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            Messenger.Publish(
             new Calnetro.Core.Messages.BackgroundActivityMessage(this)
             { IsActive = false });
        }

        private MvxCommand _addImageCommand;
        public System.Windows.Input.ICommand AddImageCommand
        {
            get
            {
                _addImageCommand = _addImageCommand ?? new MvxCommand(PictureActionSheetDialog);
                return _addImageCommand;
            }
        }
        private void PictureActionSheetDialog()
        {
        }

        private MvxCommand _proceedCommand;
        public System.Windows.Input.ICommand ProceedCommand
        {
            get
            {
                _proceedCommand = _proceedCommand ?? new MvxCommand(DoProceedCommand);
                return _proceedCommand;
            }
        }
        public async void DoProceedCommand()
        {
            // Bytes is the marker of an accepted video; it is null after a rejection and after an
            // earlier Proceed.
            if (Video == null || Video.Bytes == null)
            {

                await Prompt.AlertAsync(TextSource.GetText("msgAddVideo"), "", "OK");
                return;
            }

            // Bytes are dropped before navigation, so the form gets the path, frame numbers and
            // temp id only; a second Proceed without a new video therefore hits the alert above.
            Video.Bytes = null;

            var parameters = new Dictionary<string, object>();
            // The form view model receives the preview under thumbnailImage and the video under
            // userVideo.
            parameters.Add("thumbnailImage", CurrentPreviewImage);
            parameters.Add("userVideo", Video);

            await NavigationService.Navigate<ContractWorkerFormViewModel, Dictionary<string, object>, object>(parameters);
        }

        private MvxCommand _imageFullScreenCommand;
        public System.Windows.Input.ICommand ImageFullScreenCommand
        {
            get
            {
                _imageFullScreenCommand = _imageFullScreenCommand ?? new MvxCommand(DoImageFullScreenCommand);
                return _imageFullScreenCommand;
            }
        }
        private async void DoImageFullScreenCommand()
        {
            // There is nothing to show when no preview exists or the thumbnail came back empty.
            if (CurrentPreviewImage == null || CurrentPreviewImage.Bytes == null)
                return;

            var bytes = CurrentPreviewImage.Bytes;
            var parameters = new Dictionary<string, object>();
            // Only the raw bytes are passed, under the key bytes.
            parameters.Add("bytes", bytes);
            await NavigationService.Navigate<ImageFullScreenViewModel, Dictionary<string, object>>(parameters);
        }
        #endregion

        public override void DisposeImpl()
        {
            base.DisposeImpl();
        }
    }
}
