/*
 * Drives CreateLeaveRequestViewModel in an app signed in through AppRun, putting a leave summary
 * in the session first and reading the alert each submit raises, to check the balance and date
 * rules before anything is sent.
 */
using System;
using System.Threading.Tasks;
using Calnetro.Core.Session;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.ViewModels.Employee;
using MvvmCross;
using Xunit;

namespace MelneTix.Tests.Core
{
    /// <summary>
    /// Forms that refuse bad input before anything is sent, in an app started with a signed-in
    /// employee.
    /// </summary>
    public class FormValidationTests
    {
        /// <summary>
        /// Returns the running app so each test disposes it with using once its checks are done.
        /// </summary>
        private static async Task<AppRun> SignedIn()
        {
            var app = new AppRun();
            await app.StartSignedIn("admin@melnetix.test");
            return app;
        }

        [Fact]
        public async Task ALeaveRequestIsCheckedAgainstTheRemainingBalanceFirst()
        {
            using (await SignedIn())
            {
                // The summary must be in the session before the view model is constructed; with no
                // PL left, the PL request is refused before any date is set.
                BaseAppSession.Current.Add("LeavesSummary", new LeavesSummaryDto { RemainingPL = 0, RemainingLoP = 2 });
                var request = Mvx.IoCProvider.IoCConstruct<CreateLeaveRequestViewModel>();
                request.SelectedLeaveType = "PL";
                request.SubmitCommand.Execute(null);
                Assert.Equal("You don't have any PL leaves", AppRun.LastAlert());

                // Today to today plus two counts three days, one more than the two LoP left, so
                // the message names 3.
                request.SelectedLeaveType = "LoP";
                request.FromDate = DateTime.Today;
                request.ToDate = DateTime.Today.AddDays(2);
                request.SubmitCommand.Execute(null);
                Assert.Equal("You don't have 3 LoP leaves", AppRun.LastAlert());
            }
        }

        [Fact]
        public async Task ALeaveRequestCannotEndBeforeItStarts()
        {
            using (await SignedIn())
            {
                // Ten PL days are enough, so the only rule left to fail is the date order.
                BaseAppSession.Current.Add("LeavesSummary", new LeavesSummaryDto { RemainingPL = 10 });
                var request = Mvx.IoCProvider.IoCConstruct<CreateLeaveRequestViewModel>();
                request.SelectedLeaveType = "PL";
                request.FromDate = DateTime.Today.AddDays(2);
                request.ToDate = DateTime.Today;
                request.Reason = "Family function";
                request.SubmitCommand.Execute(null);
                Assert.Equal("To date should be greater than from date", AppRun.LastAlert());
            }
        }
    }
}
