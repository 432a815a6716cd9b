/*
 * Loads a sales report for the current user over a date range chosen with two date fields. Both
 * dates start at today. Setting either date runs validation and, if it passes, requests the report
 * from ISalesDelegate and stores the result in Report. An invalid range only raises an alert and
 * leaves the previous report in place.
 */
using MelneTix.Core.Sales.Contract;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.ViewModels.Common;
using MvvmCross.Commands;
using System;
using System.Windows.Input;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.Sales
{
    public class SalesReportViewModel : BaseViewModel
    {
        public ISalesDelegate SalesDelegate { get; set; }

        public SalesReportViewModel(ISalesDelegate salesDelegate)
        {
            Title = "Report";
            SalesDelegate = salesDelegate;
        }

        #region CreateMilk

        private DateTime _fromDate = DateTime.Today;

        public DateTime FromDate {
            get { return _fromDate; }
            set {
                _fromDate = value;
                RaisePropertyChanged(() => FromDate);

                // Every change reloads at once; there is no separate apply step.
                DoLoadCommand();
            }
        }

        private DateTime _toDate = DateTime.Today;

        public DateTime ToDate {
            get { return _toDate; }
            set {
                _toDate = value;
                RaisePropertyChanged(() => ToDate);

                DoLoadCommand();
            }
        }
        #endregion CreateMilk

        private SalesReportDto _report;

        public SalesReportDto Report {
            get { return _report; }
            set
            {
                _report = value;
                RaisePropertyChanged(() => Report);
            }
        }

        /// <summary>
        /// The default(DateTime) checks can fail only if a binding writes an unset date, since both
        /// fields start at today. The range check compares full DateTime values, so equal dates
        /// pass. With both dates at today, the report covers that single day. Moving FromDate to
        /// tomorrow first raises the alert, because ToDate is still today.
        /// </summary>
        private bool IsValid()
        {
            if (FromDate == default(DateTime))
            {
                Prompt.Alert("Please enter from date", null, "", "OK");
                return false;
            }
            if (ToDate == default(DateTime))
            {
                Prompt.Alert("Please enter to date", null, "", "OK");
                return false;
            }

            if(ToDate < FromDate)
            {
                Prompt.Alert("To date cannot be lesser than from date.", null, "", "OK");
                return false;
            }
            return true;
        }

        #region Load 
        private MvxCommand _loadCommand;
        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand(DoLoadCommand);
                return _loadCommand;
            }
        }
        private async void DoLoadCommand()
        {
            if (!IsValid())
                return;

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                // Only the user id and the two dates are sent; unlike the list screens, no
                // organization id is included.
                var search = new SalesReportSearchDto() { UserId = CurrentUser.Id, StartDate = FromDate, EndDate = ToDate };
                var result = await SalesDelegate.GetSalesReportData(search);
                if (result.IsValid)
                {
                    Report = result.Data;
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

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }
        #endregion
    }
}
