/*
 * Shows a single vehicle received as a navigation parameter, with a "-" placeholder for a missing
 * phone number or note. A messenger subscription swaps in the updated vehicle when an edit is
 * saved. The edit command reopens the vehicle in the add/edit screen.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MelneTix.Core.Messages;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.ViewModels.Common;

namespace MelneTix.Core.ViewModels.Employee.Sales
{
    public class VehicleDetailsViewModel : BaseViewModel<Dictionary<string, object>>
    {
        #region Variable

        private MvxSubscriptionToken _reloadRequests;
        VehicleDto _vehicle;
        #endregion

        #region Constructors
        public VehicleDetailsViewModel()
        {
            Title = "Vehicle details";
            // The vehicle is replaced only when both the message's vehicle and the current one are
            // non-null. DriverPhoneNo and Note are raised by hand because they are computed from
            // Vehicle, and its setter raises only Vehicle.
            _reloadRequests = Messenger.Subscribe<VehicleUpdatedMessage>((message) =>
            {
                if (message.NewVehicle != null && Vehicle != null)
                {
                    // Update the data when the vehicle is updated
                    Vehicle = message.NewVehicle;
                    RaisePropertyChanged(() => DriverPhoneNo);
                    RaisePropertyChanged(() => Note);
                }
            });
        }

        protected override void PrepareImpl(Dictionary<string, object> paramerter)
        {
            // Reads the "vehicle" key that VehiclesViewModel sends. If the key is missing or the
            // value is not a VehicleDto, the `as` cast leaves Vehicle null.
            if (paramerter != null && paramerter.TryGetValue("vehicle", out var value))
            {
                Vehicle = value as VehicleDto;
            }
        }
        #endregion

        #region properties
        public VehicleDto Vehicle
        {
            get => _vehicle;
            set
            {
                _vehicle = value;
                RaisePropertyChanged(() => Vehicle);
            }
        }

        public string DriverPhoneNo
        {
            // A null or empty number is displayed as "-".
            get => string.IsNullOrEmpty(Vehicle.DriverPhoneNo) ? "-" : Vehicle.DriverPhoneNo;
        }

        public string Note
        {
            get => string.IsNullOrEmpty(Vehicle.Note) ? "-" : Vehicle.Note;
        }
        #endregion

        #region command

        MvxCommand _editVehicleCommand;

        public ICommand EditVehicleCommand
        {
            get
            {
                _editVehicleCommand = _editVehicleCommand ?? new MvxCommand(DoEditVehicleCommand);
                return _editVehicleCommand;
            }
        }

        private async void DoEditVehicleCommand()
        {
            var parameters = new Dictionary<string, object>();
            // The "EditVehicle" flag is set to true and passed alongside the vehicle.
            parameters.Add("Vehicle", Vehicle);
            parameters.Add("EditVehicle", true);
            await this.NavigationService.Navigate<AddNewVehicleViewModel, Dictionary<string, object>>(parameters);
        }

        #endregion

        #region override methods

        public override void DisposeImpl()
        {
            // Ends the messenger subscription along with the view model.
            _reloadRequests.Dispose();
            base.DisposeImpl();
        }

        #endregion

    }
}
