/*
 * Backs a form for adding a new buyer or editing an existing one. PrepareImpl reads the navigation
 * dictionary and copies an incoming BuyerDto's fields into bindable properties, each of which
 * raises a change notification when set. SubmitCommand checks the required fields, writes the
 * property values into a BuyerDto and sends it through SalesDelegate.UpdateBuyer for both adding
 * and editing. On success it publishes messages and closes the view. IsEditBuyer, which is set
 * only in PrepareImpl, decides whether the existing Buyer is updated in place or replaced by a new
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using MelneTix.Core.Messages;
using MelneTix.Core.Sales.Contract;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Calnetro.Core;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.Sales
{

    public class AddNewBuyerViewModel : BaseViewModel<Dictionary<string, object>>
    {

        #region Services

        public ISalesDelegate SalesDelegate { get; set; }

        #endregion

        #region Constructor

        public AddNewBuyerViewModel(ISalesDelegate salesDelegate)
        {
            SalesDelegate = salesDelegate;
            // IsEditBuyer is still false here, so the title always starts as "Add new buyer" and
            // is changed only when PrepareImpl receives an "EditBuyer" entry.
            Title = IsEditBuyer ? "Update buyer" : "Add new buyer";
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Both keys are optional, and a null dictionary leaves everything at its defaults. The
        /// form fields are filled only when "Buyer" holds a BuyerDto; any other value leaves Buyer
        /// null and the fields empty.
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                object value;
                if (parameters.TryGetValue("Buyer", out value))
                {
                    Buyer = value as BuyerDto;
                    if (Buyer != null)
                    {
                        Name = Buyer.Name;
                        ContactPerson = Buyer.ContactPerson;
                        Designation = Buyer.Designation;
                        MobileNumber = Buyer.PhoneNumber;
                        Email = Buyer.Email;
                        Address = Buyer.Address;
                        GSTNumber = Buyer.GSTNo;
                        DepositDetails = Buyer.DepositDetails;
                        CreditLimit = Buyer.CreditLimit;
                        Note = Buyer.Note;
                    }
                }

                object editValue;
                if (parameters.TryGetValue("EditBuyer", out editValue))
                {
                    // This is an unboxing cast, so the value must be a boxed bool or the cast
                    // throws.
                    IsEditBuyer = (bool)editValue;
                    Title = IsEditBuyer ? "Update buyer" : "Add new buyer";
                }
            }
        }

        public bool IsEditBuyer { get; set; }

        private BuyerDto _buyer;
        public BuyerDto Buyer
        {
            get { return _buyer; }
            set { _buyer = value; RaisePropertyChanged(() => Buyer); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged(() => Name); }
        }

        private string _contactPerson;
        public string ContactPerson
        {
            get { return _contactPerson; }
            set { _contactPerson = value; RaisePropertyChanged(() => ContactPerson); }
        }

        private string _designation;
        public string Designation
        {
            get { return _designation; }
            set { _designation = value; RaisePropertyChanged(() => Designation); }
        }

        private string _mobileNumber;
        public string MobileNumber
        {
            get { return _mobileNumber; }
            set { _mobileNumber = value; RaisePropertyChanged(() => MobileNumber); }
        }

        private string _note;
        public string Note
        {
            get { return _note; }
            set { _note = value; RaisePropertyChanged(() => Note); }
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set { _email = value; RaisePropertyChanged(() => Email); }
        }

        private string _address;
        public string Address
        {
            get { return _address; }
            set { _address = value; RaisePropertyChanged(() => Address); }
        }

        private string _gstNumber;
        public string GSTNumber
        {
            get { return _gstNumber; }
            set { _gstNumber = value; RaisePropertyChanged(() => GSTNumber); }
        }

        private string _depositDetails;
        public string DepositDetails
        {
            get { return _depositDetails; }
            set { _depositDetails = value; RaisePropertyChanged(() => DepositDetails); }
        }

        private double _creditLimit;
        public double CreditLimit
        {
            get { return _creditLimit; }
            set { _creditLimit = value; RaisePropertyChanged(() => CreditLimit); }
        }

        #endregion

        #region Validations

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure, showing a single alert
        /// for it. Mobile number, designation, address, deposit details and note are never checked.
        /// The alerts are started without being awaited, so the method returns right away.
        /// </summary>
        private bool IsValid()
        {
            if (string.IsNullOrEmpty(Name))
            {
                Prompt.AlertAsync("Please enter name", "", "OK");
                return false;
            }

            if (string.IsNullOrEmpty(ContactPerson))
            {
                Prompt.AlertAsync("Please enter contact person", "", "OK");
                return false;
            }

            if (string.IsNullOrEmpty(Email))
            {
                Prompt.AlertAsync("Please enter email address", "", "OK");
                return false;
            }

            if (!MelneTixHelper.IsValidEmail(Email))
            {
                Prompt.AlertAsync("Please enter a valid email address", "", "OK");
                return false;
            }

            if (string.IsNullOrEmpty(GSTNumber))
            {
                Prompt.AlertAsync("Please enter GST number", "", "OK");
                return false;
            }

            // Only an exact zero is rejected. For example, 0 fails, while 500 or -1 pass.
            if (CreditLimit == 0)
            {
                Prompt.AlertAsync("Please enter credit limit", "", "OK");
                return false;
            }

            return true;
        }

        #endregion

        #region Commands

        private MvxCommand _submitCommand;
        public ICommand SubmitCommand
        {
            get
            {
                // The command is created on first access and the same instance is reused after
                // that.
                _submitCommand = _submitCommand ?? new MvxCommand(DoSubmitCommand);
                return _submitCommand;
            }
        }

        private async void DoSubmitCommand()
        {
            // A failed validation returns before the busy indicator is turned on, so no hide
            // message is needed.
            if (!IsValid())
                return;

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                // In edit mode the Buyer received in PrepareImpl is changed in place. If no
                // "Buyer" entry was passed, Buyer is null, and the assignments below throw into
                // the catch block. CreatedBy and OrganizationId are set from the current session
                // even when editing.
                if (!IsEditBuyer)
                    Buyer = new BuyerDto();

                Buyer.CreatedBy = CurrentUser.Id;
                Buyer.OrganizationId = CurrentOrganizationId;
                Buyer.Name = Name;
                Buyer.ContactPerson = ContactPerson;
                Buyer.PhoneNumber = MobileNumber;
                Buyer.Designation = Designation;
                Buyer.PhoneNumber = MobileNumber;
                Buyer.Email = Email;
                Buyer.Address = Address;
                Buyer.GSTNo = GSTNumber;
                Buyer.DepositDetails = DepositDetails;
                Buyer.CreditLimit = CreditLimit;
                Buyer.Note = Note;

                // Both adding and editing go through this one call. The form's values have already
                // been copied into Buyer above.
                var result = await SalesDelegate.UpdateBuyer(Buyer);

                if (result.IsValid)
                {
                    string msg = IsEditBuyer ? "Buyer updated successfully" : "Buyer added successfully";
                    // Other view models receive the saved buyer from result.Data, not the local
                    // Buyer object.
                    Messenger.Publish(new BuyerUpdatedMessage(this, result.Data));
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Info, IsActive = true, Message = msg });
                    await NavigationService.Close(this);
                }
                else
                {
                    string errorMessage = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    // On a rejected save the view stays open with the user's input kept, so they
                    // can correct it and submit again.
                    Prompt.Alert(errorMessage, null, "", "OK");
                }

            }
            catch (Exception Ex)
            {
                // Any exception, including one raised during the field copy, is reported with a
                // connection-error text, and the indicator is still hidden afterwards.
                ExceptionHandler.HandleException(Ex, TextSource.GetText("msgConnectionError"));
            }

            // This line runs after success, after a rejected save and after a caught exception, so
            // the busy indicator shown earlier is always turned off. On success it comes after the
            // Close call has been awaited.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        private MvxCommand<bool> _loadCommand;
        public ICommand LoadCommand
        {
            get
            {
                // The command's bool parameter is passed straight through as showProgress.
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }

        public async void DoLoadCommand(bool showProgress = true)
        {
            if(showProgress)
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });



            if (showProgress)
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        #endregion

    }       

}
