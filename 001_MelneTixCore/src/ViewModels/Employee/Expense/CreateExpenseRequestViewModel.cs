/*
 * Builds an employee expense request from bound form fields, checks it, and sends it through the
 * expense delegate. An optional attachment comes from either the camera or a file picker.
 * `_isCameraAttachment` is set in step with `File`, and at submit it decides whether the upload
 * reads the file's path or its bytes. On submit, any attachment is uploaded first under a
 * generated key. The request is then sent with that key. On success, listeners are notified and
 * the screen closes; on failure, an alert is shown and the form stays open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Commands;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using MelneTix.Core.Expense.Contract;
using MelneTix.Core.Expense.Dto;
using MelneTix.Core.FilePicker;
using MelneTix.Core.Messages;
using System.Threading.Tasks;
using MelneTix.Core.Home.Dto;
using MelneTix.Core.ViewModels.Common;

namespace MelneTix.Core.ViewModels.Employee.Expense
{
    public class CreateExpenseRequestViewModel : BaseViewModel
    {
        #region variables
        public IExpenseDelegate ExpenseDelegate { get; set; }

        /// <summary>
        /// Resolved from the current resolver on every read rather than cached in a field.
        /// </summary>
        public IAWSS3Helper AWSS3Helper
        {
            get
            {
                return Calnetro.Core.Core.Resolver.CurrentResolver.Resolve<IAWSS3Helper>();
            }
        }
        /// <summary>
        /// Set to true by TakeImage and to false by ChooseFile just before File is assigned.
        /// DoSubmitCommand reads it only while File is non-null. DoDeleteFileCommand does not reset
        /// it.
        /// </summary>
        private bool _isCameraAttachment;
        DateTime _transactionDate;
        string _notes;
        string _selectedType;
        ExpenseCategory _type;
        string _merchant;
        double _amount;
        ImageDto _image;
        FileDto _file;
        #endregion

        #region constructor
        public CreateExpenseRequestViewModel(IExpenseDelegate expenseDelegate)
        {
            ExpenseDelegate = expenseDelegate;
            Title = "Expense request";
        }
        #endregion

        #region property
        public DateTime TransactionDate
        {
            get => _transactionDate;
            set
            {
                _transactionDate = value;
                RaisePropertyChanged(() => TransactionDate);
            }
        }

        public string Notes
        {
            get => _notes;
            set
            {
                _notes = value;
                RaisePropertyChanged(() => Notes);
            }
        }

        public List<string> Types
        {
            // A new list is built on every read. Each string must match a case in SelectedType's
            // switch exactly, or picking it will not change Type.
            get => new List<string>() { "Food", "Raw Materials", "Office Materials", "Office Supplies", "Daily Wages", "Travel" };
        }

        public string SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                // Maps the display string to an ExpenseCategory. A value with no case, including
                // null, falls to default and leaves Type at its previous value. For example,
                // "Travel" sets Travel, while "Other" keeps whatever was there.
                switch (value)
                {
                    case "Food":
                        Type = ExpenseCategory.Food;
                        break;
                    case "Raw Materials":
                        Type = ExpenseCategory.RawMaterials;
                        break;
                    case "Office Materials":
                        Type = ExpenseCategory.OfficeMaterials;
                        break;
                    case "Office Supplies":
                        Type = ExpenseCategory.OfficeSupplies;
                        break;
                    case "Daily Wages":
                        Type = ExpenseCategory.DailyWages;
                        break;
                    case "Travel":
                        Type = ExpenseCategory.Travel;
                        break;
                    default:
                        break;
                }
                RaisePropertyChanged(() => SelectedType);
            }
        }

        /// <summary>
        /// IsValid does not check this property, so a request sent before any type is picked
        /// carries the enum's default value.
        /// </summary>
        public ExpenseCategory Type
        {
            get => _type;
            set
            {
                _type = value;
                RaisePropertyChanged(() => Type);
            }
        }
        public string Merchant
        {
            get => _merchant;
            set
            {
                _merchant = value;
                RaisePropertyChanged(() => Merchant);
            }
        }
        public double Amount
        {
            get => _amount;
            set
            {
                _amount = value;
                RaisePropertyChanged(() => Amount);
            }
        }
        public ImageDto Image
        {
            get => _image;
            set
            {
                _image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        /// <summary>
        /// Resolved from the current resolver on every read, like AWSS3Helper.
        /// </summary>
        public IFilePickerService FilePicker { get => Calnetro.Core.Core.Resolver.CurrentResolver.Resolve<IFilePickerService>(); }
        public FileDto File
        {
            get => _file;
            set
            {
                _file = value;
                RaisePropertyChanged(() => File);
            }
        }
        #endregion

        #region Take Image

        MvxCommand _pictureCommand;

        public ICommand PictureCommand
        {
            get
            {
                // Created on the first read and reused afterwards, so bindings always get the same
                // command instance.
                _pictureCommand = _pictureCommand ?? new MvxCommand(PictureActionSheetDialog);
                return _pictureCommand;
            }
        }

        private void PictureActionSheetDialog()
        {
            // Shows a sheet with a cancel button and two choices. Each choice starts an async void
            // method inside Task.Run, so the returned task finishes at the method's first await
            // and nothing here waits on it.
            ActionSheetConfig config = new ActionSheetConfig();
            config.SetCancel();
            config.Add("Take image", () => Task.Run(() => TakeImage()));
            config.Add("Choose file from library", () => Task.Run(() => ChooseFile()));
            UserDialogs.Instance.ActionSheet(config);
        }
        public async void ChooseFile()
        {
            // Storage access is required before picking. If it is denied, a localized alert is
            // shown and the method returns with File unchanged.
            var hasPermission = await PermissionHelper.CheckStoragePermissionAsync();
            if (!hasPermission)
            {
                await Prompt.AlertAsync(TextSource.GetText("msgStoragePermissionForPhotoGallery"));
                return;
            }

            var fileDto = await FilePicker.PickFile();
            // A null result is treated as a cancelled pick, and the current File is kept.
            if (fileDto == null)
            {
                // No file was picked
                return;
            }
            // Copies the four fields the submit path uses (bytes, extension, name and path) into a
            // fresh FileDto.
            var file = new FileDto()
            {
                Bytes = fileDto.Bytes,
                Extension = fileDto.Extension,
                FileName = fileDto.FileName,
                FilePath = fileDto.FilePath
            };
            // The flag is set before File so that, when File's change notification fires, the flag
            // already describes the new attachment.
            _isCameraAttachment = false;
            File = file;
        }

        /// <summary>
        /// Take the photo from Camera
        /// </summary>
        public async void TakeImage()
        {
            // Camera permission is checked first, then storage permission. Either denial shows an
            // alert and stops before the camera opens.
            var hasCameraPermission = await PermissionHelper.CheckCameraPermissionAsync();
            if (!hasCameraPermission)
            {
                await Prompt.AlertAsync(TextSource.GetText("msgCameraPermission"));
                return;
            }

            var hasStoragePermission = await PermissionHelper.CheckStoragePermissionAsync();
            if (!hasStoragePermission)
            {
                await Prompt.AlertAsync(TextSource.GetText("msgCameraPermission"));
                return;
            }

            var fileDto = await FilePicker.TakeImage(false, 1920);
            // A null result means no photo was taken, so the existing attachment stays.
            if (fileDto == null)
            {
                // No image was taken
                return;
            }
            var file = new FileDto()
            {
                Bytes = fileDto.Bytes,
                Extension = fileDto.Extension,
                FileName = fileDto.FileName,
                FilePath = fileDto.FilePath
            };
            // Marks the attachment as camera-sourced, so DoSubmitCommand uploads it from FilePath
            // instead of Bytes.
            _isCameraAttachment = true;
            File = file;
        }
        #endregion

        #region deleteFileCommand
        MvxCommand _deleteFileCommand;

        public ICommand DeleteFileCommand
        {
            get
            {
                _deleteFileCommand = _deleteFileCommand ?? new MvxCommand(DoDeleteFileCommand);
                return _deleteFileCommand;
            }
        }

        public void DoDeleteFileCommand()
        {
            // With File null, submit skips the upload and sends an empty attachment key.
            File = null;
        }
        #endregion

        #region SubmitCommand
        MvxCommand _submitCommand;

        public ICommand SubmitCommand
        {
            get
            {
                _submitCommand = _submitCommand ?? new MvxCommand(DoSubmitCommand);
                return _submitCommand;
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and only the first failure is alerted before returning
        /// false. Notes must contain a non-whitespace character, but Merchant only needs to be
        /// non-empty, so "  " passes as a merchant. An Amount of 0 fails, while 0.01 passes.
        /// </summary>
        bool IsValid()
        {
            if (TransactionDate == default(DateTime))
            {
                Prompt.Alert("Please enter transaction date");
                return false;
            }
            if (string.IsNullOrWhiteSpace(Notes))
            {
                Prompt.Alert("Please enter description");
                return false;
            }
            if (string.IsNullOrEmpty(Merchant))
            {
                Prompt.Alert("Please enter merchant name");
                return false;
            }
            if (Amount <= 0)
            {
                Prompt.Alert("Please enter amount greater than 0");
                return false;
            }

            return true;
        }

        private async void DoSubmitCommand()
        {
            // Validation runs before the busy indicator is published, so invalid input never shows
            // it.
            if (!IsValid())
            {
                return;
            }

            // Turned off again after the try/catch, so the indicator is cleared after a success, a
            // rejected result or an exception.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                string filePath = "";
                string attachmentKey = "";
                if (File != null)
                {
                    // The key is "Expense/", then the user id, "_", the UTC time in
                    // ddMMyyyy_HHmmss form, and the extension appended as is. For user 42 this
                    // gives "Expense/42_" followed by the timestamp and extension. Two submits by
                    // one user within the same second produce the same key.
                    attachmentKey = "Expense/" + CurrentUserId.ToString() + "_" + DateTime.UtcNow.ToString("ddMMyyyy_HHmmss") + File.Extension;
                    // A camera image is uploaded from its path on disk, and a picked file from its
                    // in-memory bytes.
                    if (_isCameraAttachment)
                    {
                        filePath = await AWSS3Helper.UploadFileAsync(File.FilePath, attachmentKey, File.Extension);
                    }
                    else
                    {
                        filePath = await AWSS3Helper.UploadFileAsync(File.Bytes, attachmentKey, File.Extension);
                    }
                }
                // Identity fields come from the current user, and the status starts as Pending.
                // AttachmentUrl receives the key, which stays an empty string when there is no
                // file.
                var request = new ExpenseRequestDto()
                {
                    UserId = CurrentUserId,
                    ManagerId = CurrentUser.ManagerId,
                    CycleId = CurrentUser.CurrentCycleId,
                    CreatedDate = DateTime.UtcNow,

                    TransactionDate = TransactionDate,
                    Notes = Notes,
                    Merchant = Merchant,
                    Amount = Amount,
                    Type = Type,
                    Status = ExpenseRequestStatus.Pending,

                    AttachmentUrl = attachmentKey
                };
                
                var saveResult = await ExpenseDelegate.CreateExpenseRequest(request);
                // The saved data is published to listeners before the success notice, and the
                // screen is closed last.
                if (saveResult.IsValid)
                {
                    Messenger.Publish(new ExpenseRequestAddedMessage(this, saveResult.Data));

                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Success, IsActive = true, Message = "Request sent successfully." });
                    await NavigationService.Close(this);
                }
                else
                {
                    // The delegate's error messages are combined into one alert, and the form
                    // stays open with its values so the user can try again.
                    var errorMessage = MelneTixHelper.GetErrorMessage(saveResult.ErrorMessages);
                    Prompt.Alert(errorMessage);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the upload or from the delegate call both end here, with the
                // localized connection-error text.
                ex.HandleException(TextSource.GetText("msgConnectionError"));
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }
        #endregion
    }
}
