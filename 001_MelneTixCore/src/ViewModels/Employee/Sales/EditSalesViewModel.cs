/*
 * Edits an existing sales entry that arrives under the "sales" navigation key. PrepareImpl copies
 * the entry into bindable properties, LoadCommand fetches the organization's material types, and
 * the photo commands let the user capture or pick a ticket image. Setting either weight recomputes
 * NetWeight. SubmitCommand validates the form, writes the edited values back onto Sales, sends it
 * through ISalesDelegate.UpdateSalesEntry, broadcasts a SalesUpdatedMessage and opens the invoice
 * details page. Each server call is wrapped in BackgroundActivityMessage publications that switch
 * a busy state on and then off.
 */
using Acr.UserDialogs;
using MvvmCross.Commands;
using MelneTix.Core.FilePicker;
using MelneTix.Core.Messages;
using MelneTix.Core.Sales.Contract;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Calnetro.Core.Core;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.Sales
{
    public class EditSalesViewModel : BaseViewModel<Dictionary<string, object>>
    {
        /// <summary>
        /// Entry being edited; IsValid and DoSubmitCommand both read it, so PrepareImpl must have
        /// set it before either runs.
        /// </summary>
        private SalesEntryDto _sales;
        private List<MaterialTypeDto> _materials;
        private List<BuyerDto> _buyers;

        private BuyerDto _selectedBuyer;
        private MaterialTypeDto _selectedMaterialType;

        private string _vehicleNumber;
        private string _buyer;
        private string _driverName;
        private string _driverPhoneNo;
        private string _ticketNumber;
        private string _supplier;

        private double _emptyWeight;
        private double _loadedWeight;
        private double _netWeight;
        private FileDto _ticketPhoto;

        private MvxCommand _clickTicketPhotoCommand;
        private MvxCommand _deleteTicketPhotoCommand;
        private MvxCommand _submitCommand;
        private MvxCommand<bool> _loadCommand;

        public ISalesDelegate SalesDelegate { get; set; }

        public EditSalesViewModel(ISalesDelegate salesDelegate)
        {
            SalesDelegate = salesDelegate;
            Title = "Edit Sales";
        }

        /// <summary>
        /// With null parameters or no "sales" key every property keeps its default; otherwise the
        /// code below dereferences Sales and Sales.Vehicle, so both must be non-null.
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            if (parameters != null && parameters.TryGetValue("sales", out object data))
            {
                Sales = data as SalesEntryDto;

                VehicleNumber = Sales.Vehicle.RegNumber;
                SelectedBuyer = Sales.Buyer;
                SelectedMaterialType = Sales.MaterialType;
                DriverName = Sales.DriverName;
                DriverPhoneNo = Sales.DriverPhoneNo;
                TicketNumber = Sales.TicketNumber;
                // Supplier falls back to the buyer's name when the entry has none, which needs
                // Sales.Buyer to be non-null in that case.
                Supplier = !string.IsNullOrEmpty(Sales.Supplier) ? Sales.Supplier : Sales.Buyer.Name;
                // Order matters: assigning EmptyWeight and then LoadedWeight each triggers
                // CalculateNetWeight, and the stored NetWeight then overwrites that result, so the
                // saved net weight is shown until the user edits a weight.
                EmptyWeight = Sales.EmptyWeight;
                LoadedWeight = Sales.LoadedWeight;
                NetWeight = Sales.NetWeight;
            }
        }

        public SalesEntryDto Sales
        {
            get => _sales;
            set { _sales = value; RaisePropertyChanged(() => Sales); }
        }

        public List<MaterialTypeDto> Materials
        {
            get => _materials;
            set { _materials = value; RaisePropertyChanged(() => Materials); }
        }

        public List<BuyerDto> Buyers
        {
            get => _buyers;
            set { _buyers = value; RaisePropertyChanged(() => Buyers); }
        }

        public BuyerDto SelectedBuyer
        {
            get => _selectedBuyer;
            set { _selectedBuyer = value; RaisePropertyChanged(() => SelectedBuyer); }
        }

        public MaterialTypeDto SelectedMaterialType
        {
            get => _selectedMaterialType;
            set { _selectedMaterialType = value; RaisePropertyChanged(() => SelectedMaterialType); }
        }

        public string VehicleNumber
        {
            get => _vehicleNumber;
            set { _vehicleNumber = value; RaisePropertyChanged(() => VehicleNumber); }
        }

        public string Buyer
        {
            get => _buyer;
            set { _buyer = value; RaisePropertyChanged(() => Buyer); }
        }

        public string DriverName
        {
            get => _driverName;
            set { _driverName = value; RaisePropertyChanged(() => DriverName); }
        }

        public string DriverPhoneNo
        {
            get => _driverPhoneNo;
            set { _driverPhoneNo = value; RaisePropertyChanged(() => DriverPhoneNo); }
        }

        public string TicketNumber
        {
            get => _ticketNumber;
            set { _ticketNumber = value; RaisePropertyChanged(() => TicketNumber); }
        }

        public string Supplier
        {
            get => _supplier;
            set { _supplier = value; RaisePropertyChanged(() => Supplier); }
        }

        /// <summary>
        /// Each weight setter raises its own change and then recomputes NetWeight, keeping the
        /// three values in step as the user types.
        /// </summary>
        public double EmptyWeight
        {
            get => _emptyWeight;
            set
            {
                _emptyWeight = value; RaisePropertyChanged(() => EmptyWeight);
                CalculateNetWeight();
            }
        }

        public double LoadedWeight
        {
            get => _loadedWeight;
            set
            {
                _loadedWeight = value; RaisePropertyChanged(() => LoadedWeight);
                CalculateNetWeight();
            }
        }

        public double NetWeight
        {
            get => _netWeight;
            set { _netWeight = value; RaisePropertyChanged(() => NetWeight); }
        }

        /// <summary>
        /// Net weight is loaded minus empty, clamped at zero: loaded 12000 and empty 4500 give
        /// 7500, while loaded 3000 and empty 4500 give 0 instead of -1500.
        /// </summary>
        public void CalculateNetWeight()
        {
            double val = LoadedWeight - EmptyWeight;
            NetWeight = val > 0 ? val : 0;
        }

        /// <summary>
        /// Resolved from the current resolver on every access rather than taken from the
        /// constructor.
        /// </summary>
        public IFilePickerService FilePicker => Resolver.CurrentResolver.Resolve<IFilePickerService>();
        public FileDto TicketPhoto
        {
            get => _ticketPhoto;
            set { _ticketPhoto = value; RaisePropertyChanged(() => TicketPhoto); }
        }

        /// <summary>
        /// Requires camera permission and then storage permission, returning false at the first one
        /// that is missing; both cases show the same msgCameraPermission alert.
        /// </summary>
        public async Task<bool> CheckCameraPermission()
        {
            bool isHavingPermission = await PermissionHelper.CheckCameraPermissionAsync();
            if (!isHavingPermission) { await Prompt.AlertAsync(TextSource.GetText("msgCameraPermission"), "", "OK"); return false; }
            bool isHavingStoragePermission = await PermissionHelper.CheckStoragePermissionAsync();
            if (!isHavingStoragePermission) { await Prompt.AlertAsync(TextSource.GetText("msgCameraPermission"), "", "OK"); return false; }
            return true;
        }

        /// <summary>
        /// Gates picking from the gallery, where only storage permission is needed.
        /// </summary>
        public async Task<bool> CheckStoragePermission()
        {
            bool isHavingPermission = await PermissionHelper.CheckStoragePermissionAsync();
            if (!isHavingPermission) { await Prompt.AlertAsync(TextSource.GetText("msgStoragePermissionForPhotoGallery"), "", "OK"); return false; }
            return true;
        }

        /// <summary>
        /// Commands are created on first get and cached, so bindings always receive the same
        /// instance.
        /// </summary>
        public ICommand ClickTicketPhotoCommand
        {
            get
            {
                _clickTicketPhotoCommand = _clickTicketPhotoCommand ?? new MvxCommand(DoClickTicketPhotoCommand);
                return _clickTicketPhotoCommand;
            }
        }
        private void DoClickTicketPhotoCommand()
        {
            // Offers a cancel option and two photo sources; each choice starts its handler on a
            // thread-pool task, so the sheet callback returns at once and the handler's awaits
            // finish in the background.
            ActionSheetConfig config = new ActionSheetConfig();
            config.SetCancel();

            config.Add("Take image", () =>
            {
                Task.Run(() =>
                {
                    TakeTicketPhoto();
                });
            });
            config.Add("Choose file from library", () =>
            {
                Task.Run(() =>
                {
                    ChooseTicketPhoto();
                });
            });
            UserDialogs.Instance.ActionSheet(config);
        }

        /// <summary>
        /// Stops without changing anything when permission is refused or the capture returns null;
        /// otherwise stores a new FileDto holding the result's bytes, extension, name and path,
        /// which raises the TicketPhoto change.
        /// </summary>
        private async void TakeTicketPhoto()
        {
            bool isHavingPermission = await CheckCameraPermission();
            if (!isHavingPermission)
            {
                return;
            }

            FileDto photo = await FilePicker.TakeImage();
            if (photo == null)
            {
                return;
            }

            FileDto newPhoto = new FileDto();
            newPhoto.Bytes = photo.Bytes;
            newPhoto.Extension = photo.Extension;
            newPhoto.FileName = photo.FileName;
            newPhoto.FilePath = photo.FilePath;
            TicketPhoto = newPhoto;
            GetTicketNumber();
        }

        /// <summary>
        /// Same flow as TakeTicketPhoto, but gated only on storage permission and fed by the file
        /// picker.
        /// </summary>
        private async void ChooseTicketPhoto()
        {
            bool isHavingPermission = await CheckStoragePermission();
            if (!isHavingPermission)
            {
                return;
            }

            FileDto photo = await FilePicker.PickFile();
            if (photo == null)
            {
                return;
            }

            FileDto newPhoto = new FileDto();
            newPhoto.Bytes = photo.Bytes;
            newPhoto.Extension = photo.Extension;
            newPhoto.FileName = photo.FileName;
            newPhoto.FilePath = photo.FilePath;
            TicketPhoto = newPhoto;
            GetTicketNumber();
        }

        private async void GetTicketNumber()
        {
        }

        public ICommand DeleteTicketPhotoCommand
        {
            get
            {
                _deleteTicketPhotoCommand = _deleteTicketPhotoCommand ?? new MvxCommand(DoDeleteTicketPhotoCommand);
                return _deleteTicketPhotoCommand;
            }
        }
        /// <summary>
        /// Clearing the new photo leaves Sales.TicketPhotoUrl untouched, so an entry that already
        /// has a photo still passes validation.
        /// </summary>
        private void DoDeleteTicketPhotoCommand()
        {
            TicketPhoto = null;
        }

        /// <summary>
        /// Checks the fields in this order and stops at the first failure, showing its alert
        /// without awaiting it. A ticket photo counts when Sales already has a URL or a new photo
        /// is attached. Weights are compared with exactly zero; because NetWeight is clamped, a
        /// loaded weight not above the empty weight fails the net-weight check once it is
        /// recomputed.
        /// </summary>
        private bool IsValid()
        {
            if (string.IsNullOrEmpty(TicketNumber))
            {
                _ = Prompt.AlertAsync("Please enter a ticket number", "", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(Sales.TicketPhotoUrl) && TicketPhoto == null)
            {
                _ = Prompt.AlertAsync("Please add a ticket photo", "", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(Supplier))
            {
                _ = Prompt.AlertAsync("Please enter a supplier", "", "OK");
                return false;
            }
            if (EmptyWeight == 0)
            {
                _ = Prompt.AlertAsync("Please enter a empty weight", "", "OK");
                return false;
            }
            if (LoadedWeight == 0)
            {
                _ = Prompt.AlertAsync("Please enter a loaded weight", "", "OK");
                return false;
            }
            if (NetWeight == 0)
            {
                _ = Prompt.AlertAsync("Please enter a net weight", "", "OK");
                return false;
            }
            return true;
        }

        public ICommand SubmitCommand
        {
            get
            {
                _submitCommand = _submitCommand ?? new MvxCommand(DoSubmitCommand);
                return _submitCommand;
            }
        }

        /// <summary>
        /// Validation runs before the busy state is published, so an invalid form shows only its
        /// alert.
        /// </summary>
        private async void DoSubmitCommand()
        {
            if (IsValid() == false)
            {
                return;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                // Photo bytes are attached only when a new photo was chosen; otherwise
                // TicketPhotoBytes is left as it was.
                if (TicketPhoto != null)
                {
                    Sales.TicketPhotoBytes = TicketPhoto.Bytes;
                }
                // These are the fields this screen writes back onto Sales; the updater carries
                // only the current user's Id.
                Sales.MaterialType = SelectedMaterialType;
                Sales.TicketNumber = TicketNumber;
                Sales.Supplier = Supplier;
                Sales.EmptyWeight = EmptyWeight;
                Sales.LoadedWeight = LoadedWeight;
                Sales.NetWeight = NetWeight;
                Sales.UpdateBy = new UserDto { Id = CurrentUser.Id };

                ActionResultDto<SalesEntryDto> result = await SalesDelegate.UpdateSalesEntry(Sales);
                // On success the SalesUpdatedMessage lets open screens such as
                // SalesDetailsViewModel take the server's result, and that result's invoice is
                // passed on under "salesInvoice" with "FromSales" set.
                if (result.IsValid)
                {
                    Messenger.Publish(new SalesUpdatedMessage(this, result.Data));
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.OK, IsActive = true, Message = "Sales updated successfully." });

                    Dictionary<string, object> navigationData = new Dictionary<string, object>();
                    navigationData.Add("salesInvoice", result.Data.Invoice);
                    navigationData.Add("FromSales", true);
                    await NavigationService.Navigate<SalesInvoiceDetailsViewModel, Dictionary<string, object>>(navigationData);
                }
                else
                {
                    // Server validation errors are joined into one alert, and the busy state is
                    // still cleared below.
                    string errorMessage = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(errorMessage);
                }
            }
            catch (Exception exp)
            {
                // Exceptions are handed to ExceptionHandler with a connection-error text and not
                // rethrown, so execution continues to the closing busy-off message.
                ExceptionHandler.HandleException(exp, TextSource.GetText("msgConnectionError"));
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }

        /// <summary>
        /// Bound as MvxCommand&lt;bool&gt;; passing false lets a caller reload without the busy
        /// indicator.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            }

            try
            {
                // Materials are queried per organization through a UserSearchDto carrying only the
                // current organization id.
                UserSearchDto searchDto = new UserSearchDto();
                searchDto.OrganizationId = CurrentOrganizationId;
                ActionResultDto<List<MaterialTypeDto>> materialsResult = await SalesDelegate.GetMaterials(searchDto);
                if (materialsResult.IsValid)
                {
                    if (materialsResult.Data != null && materialsResult.Data.Count > 0)
                    {
                        Materials = materialsResult.Data;
                        // A material already taken from the entry is kept, and the first one is
                        // chosen only when none is selected. A null or empty result gives an empty
                        // list and leaves the selection as it was.
                        if (SelectedMaterialType == null)
                        {
                            SelectedMaterialType = Materials.First();
                        }
                    }
                    else
                    {
                        Materials = new List<MaterialTypeDto>();
                    }
                }
                else
                {
                    string errorMessage = MelneTixHelper.GetErrorMessage(materialsResult.ErrorMessages);
                    Prompt.Alert(errorMessage);
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(exp, TextSource.GetText("msgConnectionError"));
            }

            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
            }
        }
    }
}
