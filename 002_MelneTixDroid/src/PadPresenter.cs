/*
 * Routes MvvmCross navigation requests to Android activities. It starts the login and
 * contract-workers-list screens itself and hands every other request to the base presenter. Each
 * branch returns true, so callers always see the request as shown.
 */
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using MelneTix.Core.ViewModels.Contractor;
using MelneTix.Core.ViewModels.Login;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using Android.Content;

namespace MelneTix.Droid
{
    public class PadPresenter : MvxAndroidViewPresenter
    {
        //  PadPresenter Constructor with IEnumerable<Assembly> parameter
        public PadPresenter(IEnumerable<Assembly> androidViewAssemblies)
            : base(androidViewAssemblies)
        {
        }
        public override async Task<bool> Show(MvxViewModelRequest request)
        {
            if (request.ViewModelType == typeof(LoginViewModel))
            {
                var intent = CreateIntentForRequest(request);
                // Except when coming from the splash screen, ClearTask with NewTask empties the
                // task before login starts, so Back cannot reach earlier screens.
                if (CurrentActivity.GetType() != typeof(SplashScreen))
                {
                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
                }
                CurrentActivity.StartActivity(intent);
                return true;
            }
            else if (request.ViewModelType == typeof(ContractWorkersListViewModel))
            {
                var intent = CreateIntentForRequest(request);
                // ClearTop with SingleTop reuses an existing list activity and finishes the
                // activities above it, instead of stacking a copy.
                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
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
