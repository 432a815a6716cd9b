// Stand-in for MvvmCross.Platforms.Android.Presenters (not served here): shows a view model by starting its activity through the activity host, or its fragment in its host activity.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        public const string ViewModelRequestKey = "MvxViewModelRequest";
        static readonly ConcurrentDictionary<string, MvxViewModelRequest> Pending = new ConcurrentDictionary<string, MvxViewModelRequest>();

        // The views are found through the setup's view lookup, so the view assemblies are not kept here.
        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
        }

        public virtual Activity CurrentActivity => ActivityHost.Current;

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = MvxViewLookup.ViewTypeOf(request.ViewModelType);
            if (typeof(MvxFragment).IsAssignableFrom(viewType) && viewType.GetCustomAttribute<MvxFragmentPresentationAttribute>() is { } fragmentPresentation)
            {
                return Task.FromResult(ShowFragment(viewType, fragmentPresentation, request));
            }
            var intent = CreateIntentForRequest(request);
            var activity = CurrentActivity;
            if (activity == null)
            {
                Application.Context.StartActivity(intent.AddFlags(ActivityFlags.NewTask));
            }
            else
            {
                activity.StartActivity(intent);
            }
            return Task.FromResult(true);
        }

        // The started activity takes request.ViewModelInstance as its ViewModel (found again through the intent's extra).
        public virtual Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            var viewType = MvxViewLookup.ViewTypeOf(request.ViewModelType)
                ?? throw new KeyNotFoundException($"No view (activity) is known for view model {request.ViewModelType?.FullName}.");
            var key = Guid.NewGuid().ToString("N");
            // Each request stays in this process-wide map until the started activity takes it back
            // by its key; MvvmCross's presenter instead writes the request into the intent's
            // extras through its request translator.
            Pending[key] = request;
            return new Intent(Application.Context, viewType).PutExtra(ViewModelRequestKey, key);
        }

        // The fragment, given the request's view model, replaces the one in the FragmentContentId view of the newest activity showing a view model of the host type (any, when none is given).
        protected virtual bool ShowFragment(Type fragmentType, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var host = ActivityHost.Stack.LastOrDefault(a => !a.IsFinishing && a is FragmentActivity && a is IMvxAndroidView view
                && (attribute.ActivityHostViewModelType == null || view.ViewModel?.GetType() == attribute.ActivityHostViewModelType)) as FragmentActivity
                ?? throw new InvalidOperationException($"No activity showing {attribute.ActivityHostViewModelType?.Name} is open to host {fragmentType.Name}.");
            var fragment = (MvxFragment)Activator.CreateInstance(fragmentType);
            fragment.ViewModel = request.ViewModelInstance;
            host.SupportFragmentManager.BeginTransaction().Replace(attribute.FragmentContentId, fragment).Commit();
            return true;
        }

        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            var activity = ActivityHost.Stack.LastOrDefault(a => !a.IsFinishing && a is IMvxAndroidView view && ReferenceEquals(view.ViewModel, viewModel));
            activity?.Finish();
            return Task.FromResult(activity != null);
        }

        internal static MvxViewModelRequest TakeRequest(Intent intent) =>
            intent?.GetStringExtra(ViewModelRequestKey) is string key && Pending.TryRemove(key, out var request) ? request : null;

        internal static void ClearPendingRequests() => Pending.Clear();
    }
}

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxActivityPresentationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxFragmentPresentationAttribute(Type activityHostViewModelType = null, int fragmentContentId = 0) : Attribute
    {
        public Type ActivityHostViewModelType { get; set; } = activityHostViewModelType;
        public int FragmentContentId { get; set; } = fragmentContentId;
    }
}
