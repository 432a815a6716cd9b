/*
 * Shows one contract worker passed in by navigation and can submit that worker for creation.
 * PrepareImpl takes the worker from "contractWorker" and the flag from "isViewOnly"; without these
 * entries, ContractWorker stays an empty UserDto and IsViewOnly stays false. The proceed command
 * stamps the current organization on the worker and sends it to the server. On success it
 * publishes a ContractWorkerAddedMessage with no user, which makes the list reload, then navigates
 * to the list. Back also navigates to the list screen.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Commands;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.Messages;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.Messages;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Contractor
{
    public class ReviewContractWorkerViewModel : BaseViewModel<Dictionary<string, object>, object>
    {

        #region Constructors

        public ReviewContractWorkerViewModel()
        {
            this.Title = TextSource.GetText("msgDetails");
        }
        #endregion

        #region Properties
        public bool IsViewOnly { get; set; }

        #endregion

        #region Overrides

        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                if (parameters.TryGetValue("contractWorker", out object cw))
                {
                    // A direct cast: a value of any other type throws InvalidCastException here.
                    this.ContractWorker = (UserDto)cw;
                }

                if (parameters.TryGetValue("isViewOnly", out object viewOnly))
                {
                    // A direct unboxing cast, so the value must be a bool; anything else throws.
                    this.IsViewOnly = (bool)viewOnly;
                }
            }
        }
        #endregion

        #region Fields

        UserDto _contractWorker = new UserDto();

        #endregion

        #region Binding

        public UserDto ContractWorker
        {
            get
            {
                return _contractWorker;
            }
            set
            {
                _contractWorker = value;
                RaisePropertyChanged(() => ContractWorker);
            }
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
        public void DoLoadCommand()
        {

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

        /// <summary>
        /// Procced with creation of contract worker
        /// </summary>
        public async void DoProceedCommand()
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                // Only OrganizationId is set here; the worker is otherwise sent exactly as it was
                // received.
                this.ContractWorker.OrganizationId = CurrentOrganizationId;
                var response = await SecurityDelegate.CreateNewContractWorker(ContractWorker);
                if (response.IsValid)
                {
                    await Prompt.AlertAsync(TextSource.GetText("msgProfileSuccessful"), "", "OK");
                    // Sends a null user so the list reloads from the server instead of merging one
                    // entry.
                    Messenger.Publish(new MelneTix.Core.Messages.ContractWorkerAddedMessage(this, null));
                    await NavigationService.Navigate<ContractWorkersListViewModel>();
                }
                else
                {
                    await Prompt.AlertAsync(TextSource.GetText("msgProfileUnsuccessful"), "", "OK");
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"), false);
            }

            // Runs after every outcome, so the indicator turned on above is always cleared.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        /// <summary>
        /// Overrides the base back behaviour so that back opens ContractWorkersListViewModel
        /// through navigation.
        /// </summary>
        public override ICommand BackCommand
        {
            get
            {
              
                _backCommand = _backCommand ?? new MvxCommand(DoBackCommand);
                return _backCommand;
            }

        }

        MvxCommand _backCommand;

        private async void DoBackCommand()
        {
            await NavigationService.Navigate<ContractWorkersListViewModel>();
        }

        public override void DisposeImpl()
        {
            base.DisposeImpl();
        }
        #endregion
    }
}
