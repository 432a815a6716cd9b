/*
 * Holds four Android-side pieces of the app's view layer. A CoordinatorLayout behavior hides a
 * floating action button as content scrolls down and brings it back as it scrolls up. One activity
 * shows a zoomable picture, either from bytes held by its view model or loaded from a URL. A
 * second activity receives notification taps. It makes sure MvvmCross is set up, reads the action
 * and object id from the intent extras, and forwards them to the screen for that action, or to
 * login when no user is stored, then closes itself. A lookup builder pairs each view type with its
 * view model type by scanning the given assemblies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.FloatingActionButton;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;
using Android.Graphics;
using AndroidX.Core.View;
using MvvmCross.Navigation;
using MelneTix.Core.CommonBusiness;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Environment = System.Environment;
using FFImageLoading;
using MvvmCross;
using MvvmCross.Exceptions;
using FFImageLoading.Work;
using ImageViews.Photo;
using Calnetro.Core.Core;
using Calnetro.Core.Messages;
using MvvmCross.WeakSubscription;
using CircleImageView = Refractored.Controls.CircleImageView;
using MelneTix.Core.Notification.Contract.Dto;
using Android.App;

namespace MelneTix.Droid.Views.Common
{
    /// <summary>
    /// The Register name gives this behavior a fixed Java class name, so a layout can attach it to
    /// a floating action button by that name; the (Context, IAttributeSet) constructor is the one
    /// used when a behavior is created from layout attributes.
    /// </summary>
    [Register("MelneTix.Droid.views.common.FloatingActionButtonBehaviour")]
    public class FloatingActionButtonBehaviour : CoordinatorLayout.Behavior
    {
        public FloatingActionButtonBehaviour(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Returning true is what makes the CoordinatorLayout send the later OnNestedScroll calls
        /// here; only an axes value exactly equal to the vertical flag is accepted, and any other
        /// value is left to the base behavior.
        /// </summary>
        public override bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View directTargetChild, View target, int axes, int type)
        {
            if (axes == ViewCompat.ScrollAxisVertical)
            {
                return true;
            }
            return base.OnStartNestedScroll(coordinatorLayout, child, directTargetChild, target, axes, type);
        }

        public override bool LayoutDependsOn(CoordinatorLayout parent, Java.Lang.Object child, View dependency)
        {
            return base.LayoutDependsOn(parent, child, dependency);
        }

        public override void OnNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View target, int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed, int type)
        {
            base.OnNestedScroll(coordinatorLayout, child, target, dxConsumed, dyConsumed, dxUnconsumed, dyUnconsumed, type);

            // The child is the view this behavior is attached to, and the cast assumes it is a
            // FloatingActionButton.
            var floatingActionButton = child.JavaCast<FloatingActionButton>();

            // dyConsumed is the vertical distance the scrolling view actually moved; a negative
            // value means scrolling back toward the top, so the button is shown and slid back to
            // its resting place. The visibility check keeps repeated scroll events from restarting
            // the animation.
            if (dyConsumed < 0 && floatingActionButton.Visibility != ViewStates.Visible)
            {
                floatingActionButton.Visibility = ViewStates.Visible;
                floatingActionButton.Animate().TranslationY(0).SetInterpolator(new DecelerateInterpolator(2)).Start();
            }
            else if (dyConsumed > 0 && floatingActionButton.Visibility == ViewStates.Visible)
            {
                // A positive dyConsumed means the content moved down; the button is pushed below
                // its spot by its height plus 16 pixels, so a 56-pixel-high button ends up 72
                // pixels lower.
                floatingActionButton.Visibility = ViewStates.Invisible;
                floatingActionButton.Animate().TranslationY(floatingActionButton.Height + 16).SetInterpolator(new AccelerateInterpolator(2)).Start();
            }
        }
    }

    /// <summary>
    /// Full-screen, zoomable view of a single picture supplied by ImageFullScreenViewModel.
    /// </summary>
    [Activity(Label = "")]
    public class ImageFullScreenView : BaseActivity<MelneTix.Core.ViewModels.Common.ImageFullScreenViewModel>
    {
        public PhotoView _photoView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // GetRefs must come after SetContentView, because FindViewById only searches the
            // layout that has already been inflated.
            SetContentView(Resource.Layout.LayoutImageFullScreenView);
            GetRefs();

            // Bytes already held by the view model take priority; the picture is fetched from the
            // URL only when they are null.
            byte[] pictureBytes = ViewModel.PictureBytes;

            if (pictureBytes != null)
            {
                // InSampleSize 2 decodes at half the width and half the height, so a 2000×1500
                // picture becomes 1000×750, a quarter of the pixels in memory.
                BitmapFactory.Options options = new BitmapFactory.Options
                {
                    InSampleSize = 2
                };
                Bitmap bmp = BitmapFactory.DecodeByteArray(pictureBytes, 0, pictureBytes.Length, options);
                _photoView.SetImageBitmap(bmp);
            }
            else
            {
                // FFImageLoading fetches the URL straight into the PhotoView, downsamples it,
                // shows the bundled placeholder while loading and after a failure, and retries up
                // to 3 times, 300 ms apart.
                var task = ImageService.Instance.LoadUrl(ViewModel.PictureUrl).LoadingPlaceholder("ic_placeholder.jpg", FFImageLoading.Work.ImageSource.CompiledResource)
                    .ErrorPlaceholder("ic_placeholder.jpg", FFImageLoading.Work.ImageSource.CompiledResource).DownSample().Retry(3, 300)
                    .Into(_photoView);
            }
        }
        private void GetRefs()
        {
            _photoView = FindViewById<PhotoView>(Resource.Id.photo_view);            
        }
    }

    // Each IntentFilter below registers one action name with the default category, so an intent
    // carrying any of these actions, such as one from a tapped notification, starts this activity.
    [Activity(Label = "", Theme = "@style/Theme.IntentFilterSplashTheme")]
    [IntentFilter(new[] { "CheckInReminder" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "CheckOutReminder" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "RegularizationRequest" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "RegularizationApproved" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "RegularizationRejected" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "LeaveRequest" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "ExpenseRequest" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "LeaveApproved" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "LeaveRejected" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "ExpenseApproved" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "ExpenseRejected" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "ExpenseCancelled" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "RegularizationCancelled" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "LeaveCancelled" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "TaskAssigned" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "TaskCompleted" }, Categories = new[] { "android.intent.category.DEFAULT" })]


    public class IntentFilterActivity : MvvmCross.Platforms.Android.Views.MvxActivity
    {      
        // A static flag that is set to true once any instance has been created; nothing in this
        // class resets it.
        public static bool IsInitialized;
        // These properties resolve their service anew on each access rather than keeping a copy.
        public IKeyDataService KeyDataService { get => Resolver.CurrentResolver.Resolve<IKeyDataService>(); }
        public IMvxNavigationService NavigationService { get => Resolver.CurrentResolver.Resolve<IMvxNavigationService>(); }
        public MvvmCross.Plugin.Messenger.IMvxMessenger Messenger { get => Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>(); }

        // The user is read from the key-data store under "CurrentUser" on every access; null means
        // no user is stored, which sends every notification to the login screen.
        public MelneTix.Core.Security.Contract.Dto.UserDto CurrentUser
        {
            get
            {
                return KeyDataService.Find<MelneTix.Core.Security.Contract.Dto.UserDto>("CurrentUser");
            }
        }
        protected override void OnCreate(Bundle bundle)
        {
            // The notification is handled before base.OnCreate runs, and IsInitialized is set only
            // afterwards; when the intent has no extras, no routing happens.
            GetDataFromBackgroundNotification(Intent);
            IsInitialized = true;

            base.OnCreate(bundle);
            // Records this activity as the current one for the CurrentActivity plugin; OnResume
            // repeats this so the value is correct again after returning from another activity.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = this;
        }

        protected override void OnResume()
        {
            base.OnResume();
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = this;
        }
        private void GetDataFromBackgroundNotification(Intent receivedIntent)
        {   

            if (receivedIntent.Extras != null)
            {
                // MvvmCross may not be set up yet when the app is started from a notification, so
                // setup is forced here before the rest of this method runs.
                var setupSingleton = MvvmCross.Platforms.Android.Core.MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);
                setupSingleton.EnsureInitialized();

                // Both values stay empty strings when their extras are absent, and they are
                // forwarded that way.
                String objectId = "";
                String action = "";
           
                if (receivedIntent.Extras.Get("ObjectId") != null)
                {
                    objectId = receivedIntent.Extras.Get("ObjectId").ToString();
                }
                if (receivedIntent.Extras.Get("click_action") != null)
                {
                    action = receivedIntent.Extras.Get("click_action").ToString();
                }
                                
                // With a stored user, the action is compared against the string form of each
                // NotificationObjectType and the matching screen opens; for example,
                // "LeaveApproved" opens LeavesMainView with the ObjectId forwarded. Requests and
                // cancellations go to the team request screens, while approvals and rejections go
                // to the employee's own screens.
                if (CurrentUser != null)
                {                   
                    if (action == NotificationObjectType.RegularizationRequest.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.TeamRegularizationRequestsView));
                    }
                    else if (action == NotificationObjectType.RegularizationApproved.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.AttendanceMainView));
                    }
                    else if (action == NotificationObjectType.RegularizationRejected.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.AttendanceMainView));
                    }
                    else if (action == NotificationObjectType.RegularizationCancelled.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.TeamRegularizationRequestsView));
                    }
                    else if (action == NotificationObjectType.LeaveRequest.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.TeamLeaveRequestsView));
                    }
                    else if (action == NotificationObjectType.LeaveApproved.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.LeavesMainView));
                    }
                    else if (action == NotificationObjectType.LeaveRejected.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.LeavesMainView));
                    }
                    else if (action == NotificationObjectType.LeaveCancelled.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.TeamLeaveRequestsView));
                    }
                    else if (action == NotificationObjectType.CheckInReminder.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.EmployeeMainView));
                    }
                    else if (action == NotificationObjectType.CheckOutReminder.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.EmployeeMainView));
                    }
                    else if (action == NotificationObjectType.ExpenseRequest.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.TeamExpenseRequestsView));
                    }
                    else if (action == NotificationObjectType.ExpenseCancelled.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.TeamExpenseRequestsView));
                    }
                    else if (action == NotificationObjectType.ExpenseApproved.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.Expense.ExpensesMainView));
                    }
                    else if (action == NotificationObjectType.ExpenseRejected.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.Expense.ExpensesMainView));
                    }
                    else if (action == NotificationObjectType.TaskAssigned.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.DailyTask.TasksView));
                    }
                    else if (action == NotificationObjectType.TaskCompleted.ToString())
                    {
                        CreateNewIntent(action, objectId, typeof(Views.Employee.DailyTask.TaskHistoryView));
                    }
                    else
                    {
                        //Navigate to home dashboard
                        if (MelneTix.Droid.Utilities.Helper.CurrentActivity == null)
                        {
                            // ClearTop brings an existing EmployeeMainView forward instead of
                            // stacking another copy on top.
                            Intent intent = new Intent(this, typeof(Views.Employee.EmployeeMainView));
                            intent.AddFlags(ActivityFlags.ClearTop);
                            StartActivity(intent);
                        }
                        else
                        {
                            // The app is already running, so this empty activity closes onto it.
                            Finish();
                        }
                    }                
                }
                else
                {
                        // Without a stored user, the action and object id are still forwarded, but
                        // to LoginView.
                        CreateNewIntent(action, objectId, typeof(Views.Login.LoginView));                    
                }
            }
        }

        // Shared exit for routed notifications: it starts the target screen and then finishes this
        // activity, so the activity does not stay in the back stack.
        private void CreateNewIntent(String click_action, String objectId, Type type)
        {
            Intent intent = new Intent(this, type);
            // With ClearTop, if the target activity is already running in the task, the activities
            // above it are closed and it receives this intent.
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra("click_action", click_action);
            intent.PutExtra("ObjectId", objectId);
            // Marks the launch as coming from a notification so the target screen can read it.
            intent.PutExtra("FromNotification", true);
            StartActivity(intent);
            Finish();
        }
    }

    /// <summary>
    /// Builds the MvvmCross table from view model type to view type by asking
    /// IMvxViewModelTypeFinder about every type in the given assemblies.
    /// </summary>
    public class AlneliaMvxViewModelViewLookupBuilder : MvvmCross.ViewModels.IMvxTypeToTypeLookupBuilder
    {
        public virtual IDictionary<Type, Type> Build(IEnumerable<System.Reflection.Assembly> sourceAssemblies)
        {
            var associatedTypeFinder = Mvx.IoCProvider.Resolve<MvvmCross.ViewModels.IMvxViewModelTypeFinder>();

            // Types for which the finder returns null are dropped, and each remaining pair is
            // keyed by its view model type; the query is deferred, so it only runs when it is
            // consumed below.
            var types = sourceAssemblies.SelectMany(assembly => assembly.GetTypes(), (assembly, candidateViewType) => new { assembly, candidateViewType })
                .Select(a => new
                {
                    a.candidateViewType,
                    viewModelType = associatedTypeFinder.FindTypeOrNull(a.candidateViewType)
                })
                                    .Where(a => a.viewModelType != null)
                                    .Select(a => new KeyValuePair<Type, Type>(a.viewModelType, a.candidateViewType));


            try
            {
                // ToDictionary throws ArgumentException when two views map to the same view model,
                // and that exception is turned into a more descriptive error.
                return types.ToDictionary(x => x.Key, x => x.Value);
            }
            catch (ArgumentException ex)
            {
                // ReportBuildProblem enumerates the deferred query again, which scans the
                // assemblies a second time to find the duplicates.
                throw ReportBuildProblem(types, ex);
            }
        }

        private static Exception ReportBuildProblem(IEnumerable<KeyValuePair<Type, Type>> views, ArgumentException exception)
        {
            // Groups the pairs by view model and keeps only groups with more than one view,
            // formatted as count*ViewModelName (views); two views for FooViewModel give
            // "2*FooViewModel (FooView,FooView2)", and several groups are joined with semicolons.
            var duplicates = views.GroupBy(x => x.Key)
                                    .Select(x => new { x.Key.Name, Count = x.Count(), ViewNames = x.Select(v => v.Value.Name).ToList() })
                                    .Where(x => x.Count > 1)
                                    .Select(x => string.Format("{0}*{1} ({2})", x.Count, x.Name, string.Join(",", x.ViewNames)));

            var duplicatesArray = duplicates.ToArray();
            // When no duplicate key is found, a generic wrapped message is returned instead of the
            // duplicate list.
            if (duplicatesArray.Length == 0)
            {
                return exception.MvxWrap("Unknown problem in ViewModelViewLookup construction");
            }

            var duplicateStr = string.Join(";", duplicatesArray);

            return exception.MvxWrap("Problem seen creating View-ViewModel lookup table - you have more than one View registered for the ViewModels: {0}", duplicateStr);
        }


        /// <summary>
        /// Runs the same scan as Build but returns a list, so duplicate view model keys are kept as
        /// separate entries instead of raising an error.
        /// </summary>
        public virtual List<KeyValuePair<Type, Type>> BuildList(IEnumerable<System.Reflection.Assembly> sourceAssemblies)
        {
            var associatedTypeFinder = Mvx.IoCProvider.Resolve<MvvmCross.ViewModels.IMvxViewModelTypeFinder>();

            var types = sourceAssemblies.SelectMany(assembly => assembly.GetTypes(), (assembly, candidateViewType) => new { assembly, candidateViewType })
                .Select(a => new
                {
                    a.candidateViewType,
                    viewModelType = associatedTypeFinder.FindTypeOrNull(a.candidateViewType)
                })
                                    .Where(a => a.viewModelType != null)
                                    .Select(a => new KeyValuePair<Type, Type>(a.viewModelType, a.candidateViewType));

            try
            {
                return types.ToList();
            }
            catch (ArgumentException ex)
            {
                throw ReportBuildProblem(types, ex);
            }
        }
    }

}
