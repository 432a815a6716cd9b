/*
 * Runs a form that either creates a vehicle or edits an existing one. Navigation parameters supply
 * the vehicle to edit and the edit flag, and PrepareImpl copies the vehicle's values into separate
 * bindable properties. LoadCommand fills the buyer picker with active buyers only. SubmitCommand
 * validates those properties, writes them back onto a VehicleDto and sends it through
 * SalesDelegate.UpdateVehicle. On success it publishes VehicleUpdatedMessage and closes the
 * screen. The edit flag decides whether submit starts from a fresh DTO, and whether loading buyers
 * preselects the first one.
 */
using MvvmCross.Commands;
using MelneTix.Core.Messages;
using MelneTix.Core.Sales.Contract;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.Sales
{
    public class AddNewVehicleViewModel : BaseViewModel<Dictionary<string, object>>
    {
        /// <summary>
        /// Holds the DTO received for editing. In add mode, submit replaces it with a new instance
        /// before filling it.
        /// </summary>
        VehicleDto _vehicle;
        string _regNumber;
        List<BuyerDto> _buyers;
        BuyerDto _selectedBuyer;
        double _capacity;
        string _driverName;
        string _driverNumber;
        string _note;

        public ISalesDelegate SalesDelegate { get; set; }
        public AddNewVehicleViewModel(ISalesDelegate salesDelegate)
        {
            SalesDelegate = salesDelegate;

            // IsEditVehicle still has its default false here, so this always yields "Add new
            // vehicle". PrepareImpl sets the title again once the flag arrives.
            Title = IsEditVehicle ? "Update vehicle" : "Add new vehicle";
        }

        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                // The value is stored through the Vehicle property setter. A value that is not a
                // VehicleDto leaves Vehicle null and the fields empty.
                if (parameters.TryGetValue("Vehicle", out object vehicle))
                {
                    Vehicle = vehicle as VehicleDto;

                    if (Vehicle != null)
                    {
                        RegNumber = Vehicle.RegNumber;
                        SelectedBuyer = Vehicle.Buyer;
                        Capacity = Vehicle.Capacity;
                        DriverName = Vehicle.DriverName;
                        DriverNumber = Vehicle.DriverPhoneNo;
                        Note = Vehicle.Note;
                    }
                }
                // The value is unboxed straight to bool, so a missing-type or null value makes the
                // cast throw instead of being ignored.
                if(parameters.TryGetValue("EditVehicle", out object editVehicle))
                {
                    IsEditVehicle = (bool)editVehicle;
                    Title = IsEditVehicle ? "Update vehicle" : "Add new vehicle";
                }
            }
        }


        /// <summary>
        /// A plain auto-property with no change notification, so views bound to it are not told
        /// when PrepareImpl sets it.
        /// </summary>
        public bool IsEditVehicle { get; set; }

        public VehicleDto Vehicle
        {
            get
            {
                return _vehicle;
            }
            set
            {
                _vehicle = value;
                RaisePropertyChanged(() => Vehicle);
            }
        }

        public string RegNumber
        {
            get
            {
                return _regNumber;
            }
            set
            {
                _regNumber = value;
                RaisePropertyChanged(() => RegNumber);
            }
        }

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

        public double Capacity
        {
            get
            {
                return _capacity;
            }
            set
            {
                _capacity = value;
                RaisePropertyChanged(() => Capacity);
            }
        }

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

        public string DriverNumber
        {
            get
            {
                return _driverNumber;
            }
            set
            {
                _driverNumber = value;
                RaisePropertyChanged(() => DriverNumber);
            }
        }

        public string Note
        {
            get
            {
                return _note;
            }
            set
            {
                _note = value;
                RaisePropertyChanged(() => Note);
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which shows one alert.
        /// AlertAsync is not awaited, so false is returned while the alert is still open. For
        /// example, "ab12" passes the first check but fails the second, because of the lower-case
        /// letters.
        /// </summary>
        bool IsValid()
        {
            if (string.IsNullOrEmpty(RegNumber))
            {
                Prompt.AlertAsync("Please enter registration number", "", "OK");
                return false;
            }

            // Each character must be a letter or digit and not lower case. "KA01AB" passes, while
            // "KA-01" fails on the hyphen.
            if(RegNumber.Any(x=>!char.IsLetterOrDigit(x) || char.IsLower(x)))
            {
                Prompt.AlertAsync("Please enter valid registration number, it can only contain characters A-Z & 0-9", "", "OK");
                return false;
            }

            // Only an exact zero is rejected, so any other value, including a negative one,
            // passes.
            if(Capacity==0)
            {
                Prompt.AlertAsync("Please enter capacity", "", "OK");
                return false;
            }

            if (string.IsNullOrEmpty(DriverName))
            {
                Prompt.AlertAsync("Please enter driver name", "", "OK");
                return false;
            }
            return true;
        }

        #region Save Command
        /// <summary>
        /// Created on first read and reused afterwards, so bindings always get the same command
        /// instance.
        /// </summary>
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
        /// async void, so callers cannot await it. Exceptions inside the try are routed to
        /// ExceptionHandler instead of escaping. The busy indicator is switched on before the call
        /// and off after the try/catch, on both the success and the error path.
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
                if (!IsEditVehicle)
                {
                    // In add mode, a fresh DTO keeps values from any passed-in vehicle from being
                    // sent. Edit mode reuses the received instance and overwrites its fields.
                    Vehicle = new VehicleDto();
                }

                // CreatedBy and OrganizationId are set on every submit, in edit mode as well as
                // add mode.
                Vehicle.CreatedBy = CurrentUser.Id;
                Vehicle.OrganizationId = CurrentOrganizationId;
                Vehicle.RegNumber = RegNumber;
                Vehicle.Buyer = SelectedBuyer;
                Vehicle.Capacity = Capacity;
                Vehicle.DriverName = DriverName;
                Vehicle.DriverPhoneNo = DriverNumber;
                Vehicle.Note = Note;

                // The same call serves both adding and updating. Only the DTO differs: a fresh one
                // or the received one.
                var res = await SalesDelegate.UpdateVehicle(Vehicle);
                if (res.IsValid)
                {
                    var toastMessage = IsEditVehicle
                        ? "Vehicle updated successfully"
                        : "Vehicle added successfully";
                    // Subscribers receive res.Data, the object returned by the service, not the
                    // local Vehicle.
                    Messenger.Publish(new VehicleUpdatedMessage(this, res.Data));

                    // The success toast travels through the same BackgroundActivityMessage type as
                    // the busy indicator, distinguished by MessageType.Toast.
                    Messenger.Publish(new BackgroundActivityMessage(this)
                    {
                        MessageType = MessageType.Toast,
                        IsActive = true,
                        Message = toastMessage
                    });

                    await NavigationService.Close(this);
                }
                else
                {
                    // On a rejected request the screen stays open with the entered values, so the
                    // user can correct them and submit again.
                    var errorMessage = MelneTixHelper.GetErrorMessage(res.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        #endregion

        #region Load command
        MvxCommand<bool> _loadCommand;
        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }
        /// <summary>
        /// Requests buyers for the current organization and keeps only those with Active status. In
        /// add mode the first active buyer becomes the selection, or null if none is active. In
        /// edit mode the buyer taken from the vehicle is left as it is. An empty or null result
        /// sets an empty list. A failed result leaves Buyers unchanged and shows the error.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            }
            try
            {
                UserSearchDto req = new UserSearchDto()
                {
                    OrganizationId = CurrentOrganizationId
                };

                var result = await SalesDelegate.GetBuyers(req);

                if (result.IsValid)
                {
                    if(result.Data != null && result.Data.Count > 0)
                    {
                        Buyers = result.Data.Where(x => x.Status == BuyerStatus.Active).ToList();
                        
                        if (!IsEditVehicle)
                        {
                            // The backing field is written and the change is raised by hand, which
                            // has the same visible effect as the SelectedBuyer setter.
                            _selectedBuyer = Buyers.FirstOrDefault();
                            await RaisePropertyChanged(() => SelectedBuyer);
                        }
                    }
                    else
                    {
                        Buyers = new List<BuyerDto>();
                    }
                }
                else
                {
                    var errorMessage = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
            }
        }
        #endregion
    }
}
