/*
 * Captures a face photo or short video, sends it to the security service to register it for a
 * user, and moves on to the next screen when it is accepted. PrepareImpl reads the optional FromHR
 * and NewUser parameters, which decide whose Id is sent and where navigation goes afterwards.
 * CaptureFaceCommand chooses image capture when the organization permissions enable UseImageForFR
 * and video otherwise. Both capture paths check camera permission, put the captured file in File
 * and then call SaveFace. SaveFace builds the request and reads the nested result; on acceptance
 * it fills CurrentPreviewImage, which the Proceed and full-screen commands both require.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Commands;
using Calnetro.Core.CommonBusiness;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.FilePicker;
using MelneTix.Core.Home.Dto;
using MelneTix.Core.Messages;
using MelneTix.Core.Organization;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Contractor;
using MelneTix.Core.ViewModels.Employee;

namespace MelneTix.Core.ViewModels.Login
{
    public class AddUserFaceViewModel : BaseViewModel<Dictionary<string, object>, object>
    {
        public AddUserFaceViewModel() 
        {
            Title = TextSource.GetText("msgAddFace");
        }

        /// <summary>
        /// Both parameters are optional, so a null dictionary or a missing key leaves the property
        /// unchanged. The keys are the property names "FromHR" and "NewUser" through nameof, and
        /// the casts throw InvalidCastException if a key holds another type, for example a string
        /// under "FromHR".
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                if (parameters.TryGetValue(nameof(FromHR), out object fromHR))
                {
                    FromHR = (bool)fromHR;
                }
                if (parameters.TryGetValue(nameof(NewUser), out object newUser))
                {
                    NewUser = (UserDto)newUser;
                }
            }
        }

        /// <summary>
        /// Resolved from the global resolver on every read instead of being kept in a field.
        /// </summary>
        public IVideoHelper VideoHelper => Calnetro.Core.Core.Resolver.CurrentResolver.Resolve<IVideoHelper>();

        /// <summary>
        /// When true, SaveFace sends NewUser's Id instead of CurrentUserId, publishes
        /// ContractWorkerAddedMessage and opens the contract worker review; Back also asks for
        /// confirmation.
        /// </summary>
        public bool FromHR { get; set; }

        public UserDto NewUser { get; set; }

        /// <summary>
        /// SaveFace sets these to true after the service accepts a video or an image respectively.
        /// </summary>
        public bool IsVideoAdded { get; set; }
        public bool IsImageAdded { get; set; }

        private List<ImageDto> _images = new List<ImageDto>();
        public List<ImageDto> Images
        {
            get => _images;
            set
            {
                _images = value;
                RaisePropertyChanged(() => Images);
            }
        }

        /// <summary>
        /// Holds the accepted face as a preview. Proceed and full screen both need its Bytes to be
        /// non-null, so on this screen it works as the "face added" state.
        /// </summary>
        private ImageDto _currentPreviewImage;
        public ImageDto CurrentPreviewImage
        {
            get => _currentPreviewImage;
            set
            {
                _currentPreviewImage = value;
                RaisePropertyChanged(() => CurrentPreviewImage);
            }
        }

        /// <summary>
        /// The captured file waiting for upload, compressed first for video. SaveFace reads its
        /// bytes, name and extension, and sets it back to null once the service has answered.
        /// </summary>
        private FileDto _file;

        public FileDto File
        {
            get => _file;
            set
            {
                _file = value;
                RaisePropertyChanged(() => File);
            }
        }

        private MvxCommand<ImageDto> _previewImageCommand;

        public ICommand PreviewImageCommand
        {
            get
            {
                // Created on first read and reused afterwards, so bindings always receive the same
                // command instance.
                _previewImageCommand = _previewImageCommand ?? new MvxCommand<ImageDto>(DoPreviewImageCommand);
                return _previewImageCommand;
            }
        }

        private void DoPreviewImageCommand(ImageDto image)
        {
            CurrentPreviewImage = image;
        }

        private MvxCommand _captureFaceCommand;
        public ICommand CaptureFaceCommand
        {
            get
            {
                _captureFaceCommand = _captureFaceCommand ?? new MvxCommand(DoCaptureFaceCommand);
                return _captureFaceCommand;
            }
        }

        /// <summary>
        /// Image capture wins whenever UseImageForFR is set. Null permissions or a false flag fall
        /// through to video, whatever the video permission says.
        /// </summary>
        private void DoCaptureFaceCommand()
        {
            var permissions = CurrentOrganization.Permissions;
            if (permissions != null && permissions.UseImageForFR)
            {
                ClickImage();
                return;
            }

            RecordVideo();
        }

        private MvxCommand _takeVideoCommand;
        public ICommand TakeVideoCommand
        {
            get
            {
                _takeVideoCommand = _takeVideoCommand ?? new MvxCommand(RecordVideo);
                return _takeVideoCommand;
            }
        }

        /// <summary>
        /// Camera permission is checked before the camera opens; a denied permission shows an alert
        /// and captures nothing.
        /// </summary>
        public async void RecordVideo()
        {
            bool hasPermission = await PermissionHelper.CheckCameraPermissionAsync();
            if (!hasPermission)
            {
                await Prompt.AlertAsync(TextSource.GetText("msgCameraPermission"), "", "OK");
                return;
            }

            // A null result ends the method without compressing or uploading anything.
            var fileDto = await FilePicker.TakeVideo(true, 3);
            if (fileDto != null)
            {
                // The busy indicator covers only compression. SaveFace raises its own indicator;
                // a compression error clears this one, is reported and sends nothing.
                Messenger.Publish(new BackgroundActivityMessage(this)
                { IsActive = true });
                try
                {
                    File = await VideoHelper.CompressVideo(fileDto);
                }
                catch (Exception ex)
                {
                    Messenger.Publish(new BackgroundActivityMessage(this)
                    { IsActive = false });
                    ExceptionHandler.HandleException(ex, TextSource.GetText("msgUnableAddVideo"));
                    return;
                }
                Messenger.Publish(new BackgroundActivityMessage(this)
                { IsActive = false });
                // Passing true marks the upload as video. This sets the request's IsVideo flag,
                // selects the video error messages and makes the preview come from the server
                // thumbnail.
                SaveFace(true);
            }
        }


        private MvxCommand _takeImageCommand;
        public ICommand TakeImageCommand
        {
            get
            {
                _takeImageCommand = _takeImageCommand ?? new MvxCommand(ClickImage);
                return _takeImageCommand;
            }
        }

        public async void ClickImage()
        {
            bool hasPermission = await PermissionHelper.CheckCameraPermissionAsync();
            if (!hasPermission)
            {
                await Prompt.AlertAsync(TextSource.GetText("msgCameraPermission"), "", "OK");
                return;
            }

            // File is assigned directly, so a null return also clears any earlier file. SaveFace
            // runs only when a file was captured, with IsVideo false.
            File = await FilePicker.TakeImage(true, 1280);
            if (File != null)
            {
                SaveFace();
            }
        }

        /// <summary>
        /// The busy indicator raised here is cleared on every path: explicitly before each early
        /// return, and at the end after success or after a caught exception.
        /// </summary>
        private async void SaveFace(bool isVideo = false)
        {
            Messenger.Publish(new BackgroundActivityMessage(this)
            { IsActive = true });
            try
            {
                string fileName = $"{DateTime.Now.ToString("yyyyMMddHHmmss")}{File.Extension}";
                Guid userId = Guid.Empty;
                // In the FromHR case without a NewUser, the Id falls back to Guid.Empty.
                if (FromHR)
                {
                    userId = NewUser != null ? NewUser.Id : Guid.Empty;
                }
                else
                {
                    userId = CurrentUserId;
                }
                AddUserRequestDto userRequest = new AddUserRequestDto
                {
                    Bytes = File.Bytes,
                    UserId = userId.ToString(),
                    OrganizationId = CurrentOrganizationId.ToString(),
                    Extension = File.Extension,
                    FileName = File.FileName,
                    IsVideo = isVideo
                };
                // Validity is checked at two levels. result.IsValid means the call itself
                // succeeded, and Data.IsValid means the service accepted the media as a face.
                ActionResultDto<AddUserResultDto> result = await SecurityDelegate.AddUserFace(userRequest);
                if (result.IsValid)
                {
                    AddUserResultDto faceResult = result.Data;
                    // Rejected media: the alert is shown first, then the indicator, File and the
                    // preview are cleared, so the user has to capture again.
                    if (!faceResult.IsValid)
                    {
                        string message = isVideo ? TextSource.GetText("msgInvalidVideo") : TextSource.GetText("msgInvalidImage");
                        await Prompt.AlertAsync(message, "", "OK");
                        Messenger.Publish(new BackgroundActivityMessage(this)
                        { IsActive = false });
                        File = null;
                        CurrentPreviewImage = null;
                        return;
                    }

                    // A face already registered is reported with the service's Reason appended
                    // after " - ".
                    if (faceResult.IsAlreadyPresent)
                    {
                        string message = TextSource.GetText("msgUserAlreadyRegistered") + " - " + faceResult.Reason;

                        await Prompt.AlertAsync(message, "", "OK");
                        Messenger.Publish(new BackgroundActivityMessage(this)
                        { IsActive = false });
                        File = null;
                        CurrentPreviewImage = null;
                        return;
                    }

                    // For video the preview uses the base64 thumbnail returned by the service.
                    // Without one, bytes stays null and the preview's Bytes is null, so Proceed
                    // and full screen treat it as no face. Malformed base64 throws FormatException
                    // and reaches the outer catch.
                    byte[] bytes = null;
                    if (isVideo && !string.IsNullOrEmpty(faceResult.Thumbnail))
                    {
                        bytes = Convert.FromBase64String(faceResult.Thumbnail);
                    }

                    // The extension is always ".jpg", whatever format was captured.
                    CurrentPreviewImage = new ImageDto
                    {
                        Bytes = isVideo ? bytes : File.Bytes,
                        FileName = File.FileName,
                        Extension = ".jpg"
                    };
                    // File is cleared only after its bytes and name have been copied into the
                    // preview.
                    File = null;

                    if (isVideo)
                    {
                        IsVideoAdded = true;
                    }
                    else
                    {
                        IsImageAdded = true;
                    }

                    // NewUser is replaced by the user the service returns, and that record is both
                    // published and passed to the review screen in view-only mode.
                    if (FromHR)
                    {
                        NewUser = result.Data.User;
                        Messenger.Publish(new ContractWorkerAddedMessage(this, NewUser));

                        var param = new Dictionary<string, object>
                        {
                            { "contractWorker", NewUser },
                            { "isViewOnly", true }
                        };
                        await NavigationService.Navigate<ReviewContractWorkerViewModel, Dictionary<string, object>, object>(param);
                    }
                    else
                    {
                        // CurrentUser is replaced with the returned record before the employee
                        // main screen opens.
                        CurrentUser = result.Data.User;
                        await NavigationService.Navigate<EmployeeMainViewModel>();
                    }
                }
                else
                {
                    // The call-level failure uses separate messages for video and image and resets
                    // the capture state in the same way as a rejected face.
                    await Prompt.AlertAsync(isVideo ? TextSource.GetText("msgUnableAddVideo") : TextSource.GetText("msgUnableAddImage"), "", "OK");
                    Messenger.Publish(new BackgroundActivityMessage(this)
                    { IsActive = false });
                    File = null;
                    CurrentPreviewImage = null;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Errors from building the request, the service call, base64 decoding or
                // navigation all end here. File and the preview keep whatever values they had.
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
            Messenger.Publish(new BackgroundActivityMessage(this)
            { IsActive = false });
        }

        private MvxCommand _imageFullScreenCommand;
        public ICommand ImageFullScreenCommand
        {
            get
            {
                _imageFullScreenCommand = _imageFullScreenCommand ?? new MvxCommand(DoImageFullScreenCommand);
                return _imageFullScreenCommand;
            }
        }

        /// <summary>
        /// Does nothing without preview bytes; otherwise it passes the raw bytes under the key
        /// "bytes".
        /// </summary>
        private async void DoImageFullScreenCommand()
        {
            if (CurrentPreviewImage == null || CurrentPreviewImage.Bytes == null)
            {
                return;
            }

            byte[] bytes = CurrentPreviewImage.Bytes;
            var param = new Dictionary<string, object> { { "bytes", bytes } };
            await NavigationService.Navigate<ImageFullScreenViewModel, Dictionary<string, object>>(param);
        }

        private MvxCommand _proceedCommand;
        public ICommand ProceedCommand
        {
            get
            {
                _proceedCommand = _proceedCommand ?? new MvxCommand(DoProceedCommand);
                return _proceedCommand;
            }
        }

        /// <summary>
        /// Needs preview bytes, so a video accepted without a thumbnail cannot proceed from here.
        /// </summary>
        private async void DoProceedCommand()
        {
            if (CurrentPreviewImage == null || CurrentPreviewImage.Bytes == null)
            {
                await Prompt.AlertAsync(TextSource.GetText("msgVerifyFacetoProceed"), "", "OK");
                return;
            }
            await NavigationService.Navigate<EmployeeMainViewModel>();
        }

        private MvxCommand _backCommand;
        public override ICommand BackCommand
        {
            get
            {
                _backCommand = _backCommand ?? new MvxCommand(DoBackCommand);
                return _backCommand;
            }
        }

        /// <summary>
        /// Without FromHR, Back goes to login with no prompt. With FromHR it asks the user to
        /// confirm leaving without a face, and "No" stays on this screen.
        /// </summary>
        private async void DoBackCommand()
        {
            if (!FromHR)
            {
                await NavigationService.Navigate<LoginViewModel>();
            }
            else
            {
                bool result = await Calnetro.Core.Core.Resolver.CurrentResolver.Resolve<ICalnetroPrompt>().ConfirmAsync(TextSource.GetText("msgContinueWihtoutAddingFace"), TextSource.GetText("msgConfirm"), TextSource.GetText("msgYes"), TextSource.GetText("msgNo"));
                if (result)
                {
                    await NavigationService.Navigate<ContractWorkersListViewModel>();
                }
            }
        }

        public override void DisposeImpl()
        {
            base.DisposeImpl();
        }
    }
}
