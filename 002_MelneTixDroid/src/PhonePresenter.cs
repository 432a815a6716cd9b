/*
 * Routes MvvmCross navigation requests to Android activities, choosing intent flags by view-model
 * type and passing unmatched requests to the base presenter. Login, update-app, sales,
 * contract-workers-list and employee-main screens are started directly from the current activity.
 * Each branch returns true.
 */
using Android.Content;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters;
using MelneTix.Core.ViewModels.Contractor;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Core.ViewModels.Employee.Sales;
using MelneTix.Core.ViewModels.Login;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace MelneTix.Droid
{
    public class PhonePresenter : MvxAndroidViewPresenter
    {
        //  PhonePresenter Constructor with IEnumerable<Assembly> parameter
        public PhonePresenter(IEnumerable<Assembly> androidViewAssemblies)
            : base(androidViewAssemblies)
        {
        }
        public override async Task<bool> Show(MvvmCross.ViewModels.MvxViewModelRequest request)
        {
            if (request.ViewModelType == typeof(LoginViewModel))
            {
                var intent = CreateIntentForRequest(request);
                if (CurrentActivity.GetType() != typeof(SplashScreen))
                {
                    // Leaving any non-splash screen for login clears the whole task, so Back
                    // cannot return to earlier screens.
                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                }
                CurrentActivity.StartActivity(intent);
                return true;
            }
            else if (request.ViewModelType == typeof(ContractWorkersListViewModel) || request.ViewModelType == typeof(EmployeeMainViewModel))
            {
                var intent = CreateIntentForRequest(request);
                // ClearTop with SingleTop brings an existing instance of either screen to the
                // front and finishes the activities above it, rather than stacking a duplicate.
                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                CurrentActivity.StartActivity(intent);
                return true;
            }
            else if (request.ViewModelType == typeof(UpdateAppViewModel))
            {
                var intent = CreateIntentForRequest(request);
                // The stack is cleared only when the presentation values hold clearStack equal to
                // the exact string "true". A null dictionary, a missing key or any other value,
                // such as "True", starts the activity normally.
                if (request.PresentationValues != null && request.PresentationValues.TryGetValue("clearStack", out string clearStack) && clearStack.Equals("true"))
                {
                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                }
                CurrentActivity.StartActivity(intent);
                return true;
            }
            else if (request.ViewModelType == typeof(SalesViewModel))
            {
                var intent = CreateIntentForRequest(request);
                // An existing sales activity is reused only when navigating from the invoice
                // details view; from any other screen a new one is stacked.
                if (CurrentActivity.GetType() == typeof(Views.Sales.SalesInvoiceDetailsView))
                {
                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                }
                CurrentActivity.StartActivity(intent);
                return true;
            }
            else
            {
                await base.Show(request);
                return true;
            }
        }
    }
}
