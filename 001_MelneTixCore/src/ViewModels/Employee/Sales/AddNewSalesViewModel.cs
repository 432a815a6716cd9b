/*
 * Drives a form for recording a new sales entry: it loads vehicles and material types for the
 * current organization, collects driver, ticket and weight details plus up to three photos, and
 * submits the entry through the injected sales delegate. Choosing a vehicle fills in the buyer and
 * driver name from that vehicle. Photos come from the camera or the file library, each behind a
 * permission check. Submitting needs an OTP: the code returned when the OTP is sent is kept
 * locally and compared with what the user types. Busy and success states are reported to the rest
 * of the app by publishing BackgroundActivityMessage through the messenger.
 */
namespace MelneTix.Core.ViewModels.Employee.Sales
{
    using Acr.UserDialogs;
    using MvvmCross.Commands;
    using MelneTix.Core.FilePicker;
    using MelneTix.Core.Home.Dto;
    using MelneTix.Core.Messages;
    using MelneTix.Core.Sales.Contract;
    using MelneTix.Core.Sales.Dto;
    using MelneTix.Core.Security.Contract.Dto;
    using MelneTix.Core.ViewModels.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Calnetro.Core.ExceptionHandling;
    using Calnetro.Core.Messages;

    /// <summary>
    /// Bindable view model; each property setter raises change notification so the bound view
    /// refreshes, and each command is created on first access and then reused.
    /// </summary>
    public class AddNewSalesViewModel : BaseViewModel
    {
        /// <summary>
        /// Gateway for all server calls made here: GenerateOtp, UpdateSalesEntry, GetVehicles and
        /// GetMaterials.
        /// </summary>
        public ISalesDelegate SalesDelegate { get; set; }
        /// <summary>
        /// Backing fields for the lazily built commands; the command properties below fill these on
        /// first read, so later reads return the same instance.
        /// </summary>
        private MvxCommand _clickVehiclePhotoCommand;
        private MvxCommand _clickDriverPhotoCommand;
        private MvxCommand _deleteVehiclePhotoCommand;
        private MvxCommand _deleteDriverPhotoCommand;
        private MvxCommand _clickTicketPhotoCommand;
        private MvxCommand _deleteTicketPhotoCommand;
        private MvxCommand _sendOTPCommand;
        private MvxCommand _submitCommand;
        private MvxCommand<bool> _loadCommand;

        /// <summary>
        /// Only stores the delegate and sets the title; the lists stay null until DoLoadCommand
        /// fills them.
        /// </summary>
        public AddNewSalesViewModel(ISalesDelegate salesDelegate)
        {
            this.SalesDelegate = salesDelegate;
            this.Title = "Add new sales";
        }

        private List<VehicleDto> _vehicles;

        /// <summary>
        /// Filled by DoLoadCommand; it becomes an empty list, not null, when the server returns
        /// nothing, and it keeps its old value when the server call is invalid.
        /// </summary>
        public List<VehicleDto> Vehicles
        {
            get
            {
                return _vehicles;
            }
            set
            {
                _vehicles = value;
                RaisePropertyChanged(() => Vehicles);
            }
        }

        private List<MaterialTypeDto> _materials;

        public List<MaterialTypeDto> Materials
        {
            get
            {
                return _materials;
            }
            set
            {
                _materials = value;
                RaisePropertyChanged(() => Materials);
            }
        }

        private List<BuyerDto> _buyers;

        public List<BuyerDto> Buyers
        {
            get
            {
                return _buyers;
            }
            set
            {
                _buyers = value;
                RaisePropertyChanged(() => Buyers);
            }
        }

        private VehicleDto _selectedVehicle;

        /// <summary>
        /// Setting this also overwrites SelectedBuyer and DriverName, so any buyer or driver name
        /// entered earlier is replaced whenever the vehicle changes.
        /// </summary>
        public VehicleDto SelectedVehicle
        {
            get
            {
                return _selectedVehicle;
            }
            set
            {
                _selectedVehicle = value;
                RaisePropertyChanged(() => SelectedVehicle);

                // Clearing the vehicle clears both dependent fields. Example: picking a vehicle
                // whose Buyer is B and whose DriverName is D sets SelectedBuyer to B and
                // DriverName to D; setting it back to null sets both to null.
                if (_selectedVehicle != null)
                {
                    SelectedBuyer = _selectedVehicle.Buyer;
                    DriverName = _selectedVehicle.DriverName;
                }
                else
                {
                    SelectedBuyer = null;
                    DriverName = null;
                }
            }
        }

        private BuyerDto _selectedBuyer;

        public BuyerDto SelectedBuyer
        {
            get
            {
                return _selectedBuyer;
            }
            set
            {
                _selectedBuyer = value;
                RaisePropertyChanged(() => SelectedBuyer);
            }
        }

        private MaterialTypeDto _selectedMaterialType;

        public MaterialTypeDto SelectedMaterialType
        {
            get
            {
                return _selectedMaterialType;
            }
            set
            {
                _selectedMaterialType = value;
                RaisePropertyChanged(() => SelectedMaterialType);
            }
        }

        private string _vehicleNumber;

        public string VehicleNumber
        {
            get
            {
                return _vehicleNumber;
            }
            set
            {
                _vehicleNumber = value;
                RaisePropertyChanged(() => VehicleNumber);
            }
        }

        private string _buyer;

        public string Buyer
        {
            get
            {
                return _buyer;
            }
            set
            {
                _buyer = value;
                RaisePropertyChanged(() => Buyer);
            }
        }

        private string _driverName;

        public string DriverName
        {
            get
            {
                return _driverName;
            }
            set
            {
                _driverName = value;
                RaisePropertyChanged(() => DriverName);
            }
        }

        private string _driverPhoneNo;

        public string DriverPhoneNo
        {
            get
            {
                return _driverPhoneNo;
            }
            set
            {
                _driverPhoneNo = value;
                RaisePropertyChanged(() => DriverPhoneNo);
            }
        }

        private string _receivedOTP;

        public string ReceivedOTP
        {
            get
            {
                return _receivedOTP;
            }
            set
            {
                _receivedOTP = value;
                RaisePropertyChanged(() => ReceivedOTP);
            }
        }

        private string _otp;

        public string OTP
        {
            get
            {
                return _otp;
            }
            set
            {
                _otp = value;
                RaisePropertyChanged(() => OTP);
            }
        }

        private string _ticketNumber;

        public string TicketNumber
        {
            get
            {
                return _ticketNumber;
            }
            set
            {
                _ticketNumber = value;
                RaisePropertyChanged(() => TicketNumber);
            }
        }

        private string _supplier;

        public string Supplier
        {
            get
            {
                return _supplier;
            }
            set
            {
                _supplier = value;
                RaisePropertyChanged(() => Supplier);
            }
        }

        private double _emptyWeight;

        /// <summary>
        /// Empty, loaded and net weights are sent to the server exactly as they hold at submit
        /// time; nothing in this class derives NetWeight from the other two.
        /// </summary>
        public double EmptyWeight
        {
            get
            {
                return _emptyWeight;
            }
            set
            {
                _emptyWeight = value;
                RaisePropertyChanged(() => EmptyWeight);
            }
        }

        private double _loadedWeight;

        public double LoadedWeight
        {
            get
            {
                return _loadedWeight;
            }
            set
            {
                _loadedWeight = value;
                RaisePropertyChanged(() => LoadedWeight);
            }
        }

        private double _netWeight;

        public double NetWeight
        {
            get
            {
                return _netWeight;
            }
            set
            {
                _netWeight = value;
                RaisePropertyChanged(() => NetWeight);
            }
        }

        private ImageDto _image;

        public ImageDto Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        /// <summary>
        /// Resolved from the resolver on every read rather than cached, so each photo action asks
        /// the resolver for the service again.
        /// </summary>
        public IFilePickerService FilePicker
        {
            get
            {
                return Calnetro.Core.Core.Resolver.CurrentResolver.Resolve<IFilePickerService>();
            }
        }

        private FileDto _vehiclePhoto;

        public FileDto VehiclePhoto
        {
            get
            {
                return _vehiclePhoto;
            }
            set
            {
                _vehiclePhoto = value;
                RaisePropertyChanged(() => VehiclePhoto);
            }
        }

        private FileDto _driverPhoto;

        public FileDto DriverPhoto
        {
            get
            {
                return _driverPhoto;
            }
            set
            {
                _driverPhoto = value;
                RaisePropertyChanged(() => DriverPhoto);
            }
        }

        private FileDto _ticketPhoto;

        public FileDto TicketPhoto
        {
            get
            {
                return _ticketPhoto;
            }
            set
            {
                _ticketPhoto = value;
                RaisePropertyChanged(() => TicketPhoto);
            }
        }

        public System.Windows.Input.ICommand ClickVehiclePhotoCommand
        {
            get
            {
                _clickVehiclePhotoCommand = _clickVehiclePhotoCommand ?? new MvxCommand(DoClickVehiclePhotoCommand);
                return _clickVehiclePhotoCommand;
            }
        }

        /// <summary>
        /// Shows a cancellable action sheet with two choices; each choice starts its photo method
        /// on a background task, so the sheet closes without waiting for the camera or picker.
        /// </summary>
        private void DoClickVehiclePhotoCommand()
        {
            ActionSheetConfig config = new ActionSheetConfig();

            config.SetCancel();

            config.Add("Take image", () => { Task.Run(() => { TakeVehiclePhoto(); }); });

            config.Add("Choose file from library", () => { Task.Run(() => { ChooseVehiclePhoto(); }); });

            Acr.UserDialogs.UserDialogs.Instance.ActionSheet(config);
        }

        public System.Windows.Input.ICommand ClickDriverPhotoCommand
        {
            get
            {
                _clickDriverPhotoCommand = _clickDriverPhotoCommand ?? new MvxCommand(DoClickDriverPhotoCommand);
                return _clickDriverPhotoCommand;
            }
        }

        /// <summary>
        /// Same two-choice action sheet as the vehicle photo, but the result lands in DriverPhoto.
        /// </summary>
        private void DoClickDriverPhotoCommand()
        {
            ActionSheetConfig config = new ActionSheetConfig();

            config.SetCancel();

            config.Add("Take image", () => { Task.Run(() => { TakeDriverPhoto(); }); });

            config.Add("Choose file from library", () => { Task.Run(() => { ChooseDriverPhoto(); }); });

            Acr.UserDialogs.UserDialogs.Instance.ActionSheet(config);
        }

        /// <summary>
        /// Stops without changing DriverPhoto when permission is refused or the camera returns no
        /// file, so an earlier photo stays in place.
        /// </summary>
        private async void TakeDriverPhoto()
        {
            bool permissionAvailable = await CheckCameraPermission();

            if (!permissionAvailable)
            {
                return;
            }

            FileDto file = await this.FilePicker.TakeImage(false, 1920);

            if (file == null)
            {
                return;
            }

            // A new FileDto holding the four copied fields is assigned, so the property gets a new
            // reference and its setter raises change notification.
            var image = new FileDto();
            image.Bytes = file.Bytes;
            image.Extension = file.Extension;
            image.FileName = file.FileName;
            image.FilePath = file.FilePath;

            this.DriverPhoto = image;
        }

        /// <summary>
        /// Library path for the driver photo; it needs only storage permission, unlike the camera
        /// path, which also needs camera permission.
        /// </summary>
        private async void ChooseDriverPhoto()
        {
            bool permissionAvailable = await CheckStoragePermission();

            if (!permissionAvailable)
            {
                return;
            }

            FileDto file = await this.FilePicker.PickFile();

            if (file == null)
            {
                return;
            }

            var image = new FileDto();
            image.Bytes = file.Bytes;
            image.Extension = file.Extension;
            image.FileName = file.FileName;
            image.FilePath = file.FilePath;

            this.DriverPhoto = image;
        }

        /// <summary>
        /// Checks camera permission first and storage permission second; it stops at the first
        /// refusal, shows an alert, and returns false, so the storage check runs only once the
        /// camera is allowed.
        /// </summary>
        public async Task<bool> CheckCameraPermission()
        {
            bool permissionAvailable = await PermissionHelper.CheckCameraPermissionAsync();

            if (!permissionAvailable)
            {
                await Prompt.AlertAsync(TextSource.GetText("msgCameraPermission"));

                return false;
            }

            permissionAvailable = await PermissionHelper.CheckStoragePermissionAsync();

            if (!permissionAvailable)
            {
                await Prompt.AlertAsync(TextSource.GetText("msgCameraPermission"));

                return false;
            }

            return true;
        }

        public async void ChooseVehiclePhoto()
        {
            bool permissionAvailable = await CheckStoragePermission();

            if (!permissionAvailable)
            {
                return;
            }

            FileDto file = await this.FilePicker.PickFile();

            if (file == null)
            {
                return;
            }

            var image = new FileDto();
            image.Bytes = file.Bytes;
            image.Extension = file.Extension;
            image.FileName = file.FileName;
            image.FilePath = file.FilePath;

            this.VehiclePhoto = image;
        }

        /// <summary>
        /// Used by every library-picking method; when storage access is refused it shows the
        /// gallery permission text and returns false.
        /// </summary>
        public async Task<bool> CheckStoragePermission()
        {
            bool permissionAvailable = await PermissionHelper.CheckStoragePermissionAsync();
            if (!permissionAvailable)
            {
                await Prompt.AlertAsync(TextSource.GetText("msgStoragePermissionForPhotoGallery"));

                return false;
            }
            return true;
        }

        /// <summary>
        /// Camera path for the vehicle photo; it follows the same steps as TakeDriverPhoto but
        /// assigns VehiclePhoto.
        /// </summary>
        public async void TakeVehiclePhoto()
        {
            bool permissionAvailable = await CheckCameraPermission();
            if (!permissionAvailable)
            {
                return;
            }
            FileDto file = await this.FilePicker.TakeImage(false, 1920);
            if (file == null)
            {
                return;
            }

            var image = new FileDto();
            image.Bytes = file.Bytes;
            image.Extension = file.Extension;
            image.FileName = file.FileName;
            image.FilePath = file.FilePath;

            this.VehiclePhoto = image;
        }

        public System.Windows.Input.ICommand DeleteVehiclePhotoCommand
        {
            get
            {
                _deleteVehiclePhotoCommand = _deleteVehiclePhotoCommand ?? new MvxCommand(DoDeleteVehiclePhotoCommand);
                return _deleteVehiclePhotoCommand;
            }
        }

        /// <summary>
        /// Setting the photo to null makes submit send null vehicle picture bytes through the
        /// null-conditional access.
        /// </summary>
        public void DoDeleteVehiclePhotoCommand()
        {
            VehiclePhoto = null;
        }

        public System.Windows.Input.ICommand DeleteDriverPhotoCommand
        {
            get
            {
                _deleteDriverPhotoCommand = _deleteDriverPhotoCommand ?? new MvxCommand(DoDeleteDriverPhotoCommand);
                return _deleteDriverPhotoCommand;
            }
        }

        public void DoDeleteDriverPhotoCommand()
        {
            DriverPhoto = null;
        }

        public System.Windows.Input.ICommand ClickTicketPhotoCommand
        {
            get
            {
                _clickTicketPhotoCommand = _clickTicketPhotoCommand ?? new MvxCommand(DoClickTicketPhotoCommand);
                return _clickTicketPhotoCommand;
            }
        }

        private void DoClickTicketPhotoCommand()
        {
            ActionSheetConfig config = new ActionSheetConfig();

            config.SetCancel();

            config.Add("Take image", () => { Task.Run(() => { TakeTicketPhoto(); }); });

            config.Add("Choose file from library", () => { Task.Run(() => { ChooseTicketPhoto(); }); });

            Acr.UserDialogs.UserDialogs.Instance.ActionSheet(config);
        }

        /// <summary>
        /// Library path for the ticket photo; it stops when storage permission is refused or no
        /// file is picked.
        /// </summary>
        private async void ChooseTicketPhoto()
        {
            bool permissionAvailable = await CheckStoragePermission();

            if (!permissionAvailable)
            {
                return;
            }

            FileDto file = await this.FilePicker.PickFile();

            if (file == null)
            {
                return;
            }

            var image = new FileDto();
            image.Bytes = file.Bytes;
            image.Extension = file.Extension;
            image.FileName = file.FileName;
            image.FilePath = file.FilePath;

            this.TicketPhoto = image;
        }

        /// <summary>
        /// Camera path for the ticket photo; both camera and storage permission must be granted
        /// first.
        /// </summary>
        private async void TakeTicketPhoto()
        {
            bool permissionAvailable = await CheckCameraPermission();

            if (!permissionAvailable)
            {
                return;
            }

            FileDto file = await this.FilePicker.TakeImage(false, 1920);

            if (file == null)
            {
                return;
            }

            var image = new FileDto();
            image.Bytes = file.Bytes;
            image.Extension = file.Extension;
            image.FileName = file.FileName;
            image.FilePath = file.FilePath;

            this.TicketPhoto = image;
        }

        public System.Windows.Input.ICommand DeleteTicketPhotoCommand
        {
            get
            {
                _deleteTicketPhotoCommand = _deleteTicketPhotoCommand ?? new MvxCommand(DoDeleteTicketPhotoCommand);
                return _deleteTicketPhotoCommand;
            }
        }

        private void DoDeleteTicketPhotoCommand()
        {
            TicketPhoto = null;
        }

        public System.Windows.Input.ICommand SendOTPCommand
        {
            get
            {
                _sendOTPCommand = _sendOTPCommand ?? new MvxCommand(DoSendOTPCommand);
                return _sendOTPCommand;
            }
        }

        /// <summary>
        /// Sends an OTP request for DriverPhoneNo and stores the returned code in ReceivedOTP,
        /// which IsValid later compares with the user's input.
        /// </summary>
        private async void DoSendOTPCommand()
        {
            // This check runs before the busy message is published, so an empty number only shows
            // an alert and never starts the busy indicator.
            if (string.IsNullOrEmpty(DriverPhoneNo))
            {
                await Prompt.AlertAsync("Please enter a phone number to continue!");
                return;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                OtpDto otpDto = new OtpDto();
                otpDto.PhoneNumber = this.DriverPhoneNo;
                var result = await SalesDelegate.GenerateOtp(otpDto);

                if (result.IsValid)
                {
                    // The code from the response is kept in memory only; sending again replaces
                    // it, so only the latest code passes validation.
                    ReceivedOTP = result.Data.Otp;
                    await Prompt.AlertAsync("OTP sent successfully!");
                }
                else
                {
                    await Prompt.AlertAsync("Please try again!");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }

            // The catch handles every exception, so this runs after success, after a failed result
            // and after an exception, and the busy indicator is always cleared.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        /// <summary>
        /// Checks run in order and only the first failure is reported: a vehicle with a non-null
        /// RegNumber must be selected, then an OTP must have been received.
        /// </summary>
        private bool IsValid()
        {
            if (SelectedVehicle == null || SelectedVehicle.RegNumber == null)
            {
                Prompt.AlertAsync("Please select a vehicle");
                return false;
            }

            // Exact string match against the last received code. Example: with ReceivedOTP "4821",
            // typing "4821" passes, but "4821 " or a blank entry fails; if no OTP was ever sent,
            // ReceivedOTP is empty and validation fails whatever is typed.
            if (string.IsNullOrEmpty(ReceivedOTP) || OTP != ReceivedOTP)
            {
                Prompt.AlertAsync("Please enter a valid OTP");
                return false;
            }

            return true;
        }

        public System.Windows.Input.ICommand SubmitCommand
        {
            get
            {
                _submitCommand = _submitCommand ?? new MvxCommand(DoSubmitCommand);
                return _submitCommand;
            }
        }

        /// <summary>
        /// Validates first, then builds a SalesEntryDto from the form state and sends it; a valid
        /// result closes this view, and an invalid one alerts with the server's error messages and
        /// keeps the form open.
        /// </summary>
        private async void DoSubmitCommand()
        {
            if (!IsValid())
            {
                return;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                var sales = new SalesEntryDto();
                // CurrentUser and CurrentOrganizationId come from the base view model and tag the
                // entry with the signed-in user and organization.
                sales.CreatedBy = CurrentUser;
                sales.OrganizationId = CurrentOrganizationId;
                sales.Vehicle = SelectedVehicle;
                sales.Buyer = SelectedBuyer;
                sales.MaterialType = SelectedMaterialType;
                sales.DriverName = DriverName;
                sales.TicketNumber = TicketNumber;
                sales.Supplier = Supplier;
                sales.EmptyWeight = EmptyWeight;
                sales.LoadedWeight = LoadedWeight;
                sales.NetWeight = NetWeight;
                // The vehicle and ticket photos are optional; a missing photo sends null bytes
                // rather than stopping the submit.
                sales.VehiclePictureBytes = VehiclePhoto?.Bytes;
                sales.TicketPhotoBytes = TicketPhoto?.Bytes;
                // The driver picture bytes are set only when a driver photo exists, so otherwise
                // the DTO keeps its default for that field.
                if (DriverPhoto != null)
                {
                    sales.DriverPictureBytes = DriverPhoto.Bytes;
                }
                sales.DriverPhoneNo = DriverPhoneNo;

                var result = await SalesDelegate.UpdateSalesEntry(sales);

                if (result.IsValid)
                {
                    // Other view models can react to the new entry through SalesAddedMessage,
                    // which carries the data the server returned; the success activity message is
                    // published before the view closes.
                    Messenger.Publish(new SalesAddedMessage(this, result.Data));
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Success, IsActive = true, Message = "Sales added successfully." });
                    await this.NavigationService.Close(this);
                }
                else
                {
                    string error = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(error);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }

            // Runs after the try/catch whatever the result, including after the view has closed,
            // so the busy state set above is always cleared.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        /// <summary>
        /// The command takes a bool that is passed to DoLoadCommand as showProgress, so the caller
        /// decides whether the busy indicator is shown.
        /// </summary>
        public System.Windows.Input.ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }

        /// <summary>
        /// Loads vehicles and then materials for the current organization, one after the other,
        /// using one search object; a failed vehicle result shows an alert but does not stop the
        /// material load, while an exception skips whatever has not run yet.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            }
            try
            {
                UserSearchDto search = new UserSearchDto();
                search.OrganizationId = this.CurrentOrganizationId;

                var result = await SalesDelegate.GetVehicles(search);

                if (result.IsValid)
                {
                    // An empty or null response becomes an empty list, so bindings always see a
                    // list after a valid result.
                    if (result.Data != null && result.Data.Count > 0)
                    {
                        Vehicles = result.Data;
                    }
                    else
                    {
                        Vehicles = new List<VehicleDto>();
                    }
                }
                else
                {
                    string error = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(error);
                }

                // The same search object, holding only the organization id, is reused for the
                // material request.
                var materials = await SalesDelegate.GetMaterials(search);

                if (materials.IsValid)
                {
                    if (materials.Data != null && materials.Data.Count > 0)
                    {
                        Materials = materials.Data;
                        // Preselects the first material whenever any are returned, so a submit
                        // without touching the picker sends that first material; the notification
                        // is raised by hand because the backing field is set directly.
                        this._selectedMaterialType = Materials.First();
                        RaisePropertyChanged(() => SelectedMaterialType);
                    }
                    else
                    {
                        Materials = new List<MaterialTypeDto>();
                    }
                }
                else
                {
                    string error = MelneTixHelper.GetErrorMessage(materials.ErrorMessages);
                    Prompt.Alert(error);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }

            // Clearing the indicator follows the same showProgress flag as setting it, so a silent
            // load publishes no activity message at either end.
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
            }
        }
    }
}
