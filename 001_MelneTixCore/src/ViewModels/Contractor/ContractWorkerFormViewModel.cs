/*
 * Drives a form that registers a contract worker. The load command fetches shifts and puts a
 * placeholder shift first, and the gender and shift commands record the user's picks. The proceed
 * command checks the name and email, fills NewUser with parent, organization, status, shift and
 * gender, and sends it to the server to be created. On success, the returned user replaces
 * NewUser, a ContractWorkerAddedMessage tells the list screen, and navigation moves to
 * AddUserFaceViewModel. IsUserCreated then makes any later proceed skip creation and only navigate
 * again, and busy-indicator messages bracket each server call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MelneTix.Core.Contractor.Contract;
using MelneTix.Core.Contractor.Contract.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Login;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Contractor
{
    public class ContractWorkerFormViewModel : BaseViewModel<Dictionary<string, object>, object>
    {
        #region Fields

        private List<ShiftDto> _shifts = new List<ShiftDto>();
        /// <summary>
        /// Index 0 holds the placeholder prompt, 1 the male text and 2 the female text;
        /// DoGenderSelectedCommand depends on exactly this order.
        /// </summary>
        public List<String> _genders = new List<String>();
        private UserGender? _selectedGender;
        private MvxCommand<String> _genderSelectedCommand;
        private ShiftDto _selectedShift;
        private UserDto _newUser = new UserDto();
        private MvxCommand<ShiftDto> _shiftSelectedCommand;

        #endregion

        #region Constructors

        public ContractWorkerFormViewModel()
        {
            // Keep this order: a pick matching entry 1 maps to Male, a pick matching entry 2 maps
            // to Female, and the prompt at entry 0 leaves SelectedGender unchanged.
            this._genders.Add(TextSource.GetText("msgSelectGender"));
            this._genders.Add(TextSource.GetText("msgMale"));
            this._genders.Add(TextSource.GetText("msgFemale"));
        }

        #endregion

        #region Overrides

        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Becomes true only after the server accepts the new worker; from then on DoProceedCommand
        /// navigates without creating a second record.
        /// </summary>
        public bool IsUserCreated { get; set; }
        
        public List<ShiftDto> Shifts
        {
            get
            {
                return _shifts;
            }
            set
            {
                _shifts = value;
                RaisePropertyChanged(() => Shifts);
            }
        }

        public List<String> Genders
        {
            get
            {
                return _genders;
            }
            set
            {
                _genders = value;
                RaisePropertyChanged(() => Genders);
            }
        }

        public UserGender? SelectedGender
        {
            get
            {
                return _selectedGender;
            }
            set
            {
                _selectedGender = value;
                RaisePropertyChanged(() => SelectedGender);
            }
        }

        public MvxCommand<String> GenderSelectedCommand =>
            _genderSelectedCommand ?? (_genderSelectedCommand = new MvxCommand<String>(DoGenderSelectedCommand));

        /// <summary>
        /// Matches the picked string against the localized texts at positions 1 and 2; any other
        /// string, including the placeholder, keeps the previous SelectedGender.
        /// </summary>
        private void DoGenderSelectedCommand(String gender)
        {
            if (gender == Genders[1])
            {
                SelectedGender = UserGender.Male;
            }
            else if (gender == Genders[2])
            {
                SelectedGender = UserGender.Female;
            }
        }

        public ShiftDto SelectedShift
        {
            get
            {
                return _selectedShift;
            }
            set
            {
                _selectedShift = value;
                RaisePropertyChanged(() => SelectedShift);
            }
        }

        public UserDto NewUser
        {
            get
            {
                return _newUser;
            }
            set
            {
                _newUser = value;
                RaisePropertyChanged(() => NewUser);
            }
        }

        public MvxCommand<ShiftDto> ShiftSelectedCommand =>
            _shiftSelectedCommand ?? (_shiftSelectedCommand = new MvxCommand<ShiftDto>(DoShiftSelectedCommand));

        private void DoShiftSelectedCommand(ShiftDto shift)
        {
            SelectedShift = shift;
        }

        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand(DoLoadCommand);
                return _loadCommand;
            }
        }

        MvxCommand _loadCommand;

        /// <summary>
        /// Loaded.
        /// </summary>
        public async void DoLoadCommand()
        {
            // The matching IsActive = false message is published after the try block, so the
            // indicator clears whether the call succeeds, returns invalid, or throws.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                var response = await SecurityDelegate.GetShifts();
                if (response.IsValid && response.Data != null)
                {
                    var shifts = response.Data;
                    // The placeholder shift sets only StartTime, with a localized prompt as its
                    // text, so it is shown as the first choice; DoProceedCommand does not assign a
                    // selected shift whose Id equals Guid.Empty.
                    shifts.Insert(0, new ShiftDto { StartTime = TextSource.GetText("msgSelectShift") });
                    Shifts = shifts;

                    // Selects the placeholder, so the picker opens on the prompt rather than on a
                    // real shift.
                    SelectedShift = Shifts.First();
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"), false);
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        public ICommand ProceedCommand
        {
            get
            {
                _proceedCommand = _proceedCommand ?? new MvxCommand(DoProceedCommand);
                return _proceedCommand;
            }
        }

        MvxCommand _proceedCommand;

        public async void DoProceedCommand()
        {
            // Covers a second press after a successful create: it reuses the NewUser returned by
            // the server and only repeats the navigation.
            if(IsUserCreated)
            {
                var navParams = new Dictionary<string, object>();
                navParams.Add("NewUser", NewUser);
                navParams.Add("FromHR", true);
                await NavigationService.Navigate<AddUserFaceViewModel, Dictionary<string, object>, object>(navParams);
                return;
            }

            if (!IsValid())
                return;

            // Links the new worker to the signed-in user; ContractWorkersListViewModel later
            // searches by this ParentId.
            NewUser.ParentId = CurrentUser.Id;
            NewUser.Status = UserStatus.Pending;
            NewUser.OrganizationId = CurrentOrganizationId;
            // A real shift is assigned only when one is selected and its Id is not Guid.Empty;
            // otherwise NewUser.Shift is left as it was.
            if (SelectedShift != null && SelectedShift?.Id != Guid.Empty)
            {
                NewUser.Shift = SelectedShift;
            }

            // Copied even when null, which means no gender was picked.
            NewUser.Gender = SelectedGender;

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                var response = await SecurityDelegate.CreateNewContractWorker(NewUser);
                if (response.IsValid)
                {
                    // Set before navigating, so coming back and pressing proceed again goes
                    // straight to the face step.
                    IsUserCreated = true;
                    NewUser = response.Data;
                    // ContractWorkersListViewModel subscribes to this message and merges the user
                    // into its list by Id.
                    Messenger.Publish(new MelneTix.Core.Messages.ContractWorkerAddedMessage(this, NewUser));

                    var navParams = new Dictionary<string, object>();
                    navParams.Add("NewUser", NewUser);
                    navParams.Add("FromHR", true);
                    await NavigationService.Navigate<AddUserFaceViewModel, Dictionary<string, object>>(navParams);
                }
                else
                {
                    await Prompt.AlertAsync(TextSource.GetText("msgProfileUnsuccessful"), "", "OK");
                }
            }
            catch(Exception e)
            {
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"), false);
            }
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }


        /// <summary>
        /// Stops at the first empty field, shows a single alert for it and returns false; only
        /// emptiness is checked, not the email format.
        /// </summary>
        public bool IsValid()
        {
            if (string.IsNullOrEmpty(NewUser.Name))
            {
                Prompt.Alert(TextSource.GetText("msgEnterName"), null, "", "OK");
                return false;
            }

            if (string.IsNullOrEmpty(NewUser.Email))
            {
                Prompt.Alert(TextSource.GetText("msgEnterEmail"), null, "", "OK");
                return false;
            }

            return true;
        }
        
        public override void DisposeImpl()
        {
            base.DisposeImpl();
        }

        #endregion
    }
}
