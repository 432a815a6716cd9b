/*
 * Turns incoming Firebase Cloud Messaging traffic into Android status-bar notifications and keeps
 * the device's messaging token. When Firebase issues a token, it is written under the key
 * "FcmToken" both into the current BaseAppSession and through the IoC-resolved IKeyDataService.
 * When a message arrives, SendNotification needs both a notification payload and a data map, and
 * reads ObjectId and the notification's click action. If a "CurrentUser" record exists, it maps
 * the click action to one of sixteen fixed channel, screen and number sets; with no stored user it
 * posts a single sign-in prompt instead. On Android 8.0 and later each branch registers its
 * channel before calling Notify.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using Firebase.Messaging;
using MvvmCross;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.Notification.Contract.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Droid.Views.Employee;
using MelneTix.Droid.Views.Employee.DailyTask;
using MelneTix.Droid.Views.Employee.Expense;
using MelneTix.Droid.Views.Login;
using TasksView = MelneTix.Droid.Views.Employee.DailyTask.TasksView;
using TaskStackBuilder = Android.App.TaskStackBuilder;

namespace MelneTix.Droid
{
    /// <summary>
    /// Registered as an Android service whose intent filter takes the Firebase messaging event
    /// action. This is how a FirebaseMessagingService subclass receives its token and message
    /// callbacks.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        // Log tag for the Log.Debug output of this service; the token refresh is the one place
        // that logs.
        const string TAG = "MyFirebaseMessagingService";

        // Expression-bodied, so the MvvmCross IoC provider is asked again on every read rather
        // than the instance being kept in a field. The service therefore depends on
        // IKeyDataService being registered in the container before Firebase delivers a token or a
        // message.
        public IKeyDataService KeyDataService => Mvx.IoCProvider.Resolve<IKeyDataService>();

        // Firebase calls this when it issues a registration token for this install, for example on
        // first start or after the token is rotated. The log line records only that a refresh
        // happened, not the token value.
        public override void OnNewToken(string token)
        {
            Log.Debug(TAG, "Refreshed token");
            SendRegistrationToServer(token);
        }

        // Keeps the token on the device under the one key "FcmToken" in two stores: the session
        // returned by BaseAppSession.Current and the key-data service. Nothing in this method
        // sends the token over the network.
        private void SendRegistrationToServer(string token)
        {
            // The session write comes first; if it throws, the Save below is not reached.
            Calnetro.Core.Session.BaseAppSession.Current.Add("FcmToken", token);
            KeyDataService.Save("FcmToken", token);
        }

        // With FCM, a message carrying a notification payload reaches this callback when the app
        // is in the foreground; while the app is in the background the system shows such messages
        // itself. All handling is passed to SendNotification, so anything it filters out is
        // dropped without any trace.
        public override void OnMessageReceived(RemoteMessage message)
        {
            SendNotification(message);
        }

        // Posts at most one notification per message. Example: the notification has click action
        // "LeaveApproved", the data holds ObjectId "42", and a CurrentUser record exists. The
        // message takes the fifth branch: channel "Channel-5", an intent for LeavesMainView
        // carrying ObjectId "42", request code 5 and Notify id 5. The same message with no stored
        // user becomes the sign-in notification with id 100 instead.
        void SendNotification(RemoteMessage message)
        {
            // Both parts are required. A data-only message, or a notification with an empty data
            // map, produces nothing, even though the click action, title and body come from the
            // notification part alone.
            if (message.GetNotification() != null && message.Data.Count > 0)
            {
                string objectId = "";
                string tenantId = "";

                // Keys are looked up by their exact names and the returned bool is ignored.
                // TryGetValue assigns its out argument even when the key is absent, conventionally
                // to the default, which is null for a string. So a message without "ObjectId"
                // leaves objectId null rather than the empty string it started with, and the
                // intent extra below then carries null.
                message.Data.TryGetValue("ObjectId", out objectId);
                message.Data.TryGetValue("TenantId", out tenantId);

                // Title and body become the visible text. Both are taken from the notification
                // payload rather than the data map and are passed through unchanged, including
                // when null.
                var title = message.GetNotification().Title;
                var body = message.GetNotification().Body;
                // The click action selects the branch. It is compared with the enum member name
                // produced by ToString, using C#'s ordinal, case-sensitive string equality. The
                // sender must therefore use the exact member name, e.g. "TaskAssigned";
                // "taskassigned" or a null click action matches no branch.
                var click_action = message.GetNotification().ClickAction;
                var sound = message.GetNotification().Sound;
                var color = message.GetNotification().Color;
                var icon = message.GetNotification().Icon;

                // A non-null result sends the message into the type-specific branches; null sends
                // it to the sign-in prompt further down.
                var loginUser = KeyDataService.Find<UserDto>("CurrentUser");

                // With a user present, only the sixteen recognised click actions post anything. An
                // unknown or missing click action falls off the end of the chain and the method
                // returns silently.
                if (loginUser != null)
                {
                    // Each branch below follows the same recipe with four varying values: the
                    // channel id "Channel-N", a channel name equal to the enum member name, the
                    // target activity, and N used both as the PendingIntent request code and as
                    // the Notify id. Here N is 1 and the target is TeamRegularizationRequestsView.
                    // Because the id is fixed per type, a second RegularizationRequest replaces
                    // the first in the tray rather than appearing beside it.
                    if (click_action == NotificationObjectType.RegularizationRequest.ToString())
                    {
                            // The channel id must be the same string in the builder and in the
                            // NotificationChannel below. On Android 8.0 and later a notification
                            // posted to a channel that does not exist is not shown.
                            string channelId = "Channel-1";
                            string channelName = "RegularizationRequest";
                            // High importance lets the notification appear as a heads-up banner on
                            // Android 8.0 and later. A channel keeps the importance it was first
                            // created with, so changing this value later does not affect devices
                            // where Channel-1 already exists.
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(TeamRegularizationRequestsView));
                            // ClearTop: if the target activity is already in the task, the
                            // activities above it are cleared. The target ends up on top with
                            // nothing over it, rather than being pushed as a further copy.
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            // These three extras travel with the intent to the opened activity:
                            // the click action string, the record id from the data (null when
                            // absent), and a FromNotification flag set to true.
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            // This is the intent the notification opens. Each branch uses its
                            // notification id as request code, so types that share a target screen
                            // keep their own pending intent, and UpdateCurrent gives a newer alert of
                            // the same type its own extras.
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 1, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            // On Android 8.0 and later the sound comes from the channel. The
                            // default notification sound set on this builder therefore takes
                            // effect only on older versions, which have no channels.
                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            // The builder is given the channel id, which versions before 8.0
                            // ignore. SetAutoCancel removes the notification once it is tapped,
                            // and the content intent is the one-shot pending intent built above.
                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            // Fetches the system notification service for this context; it is used
                            // both to register the channel and to post the notification.
                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            // NotificationChannel and CreateNotificationChannel exist only from
                            // API 26, so older versions skip this step. Creating a channel whose
                            // id already exists does not add a second channel, which lets this run
                            // on every message.
                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            // Posts with id 1, the same number as the request code. Notify with an
                            // id that is already on screen replaces that notification.
                            notificationManager.Notify(1, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.RegularizationApproved.ToString())
                    {
                            // Channel ids and names stay unique per type. On Android 8.0 and later
                            // the name is what users see in the app's notification settings, so
                            // each type can be silenced there without affecting the others.
                            string channelId = "Channel-2";
                            string channelName = "RegularizationApproved";
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(AttendanceMainView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 2, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            // Id 2: a later approval replaces an earlier one still in the tray,
                            // while notifications of other types stay untouched.
                            notificationManager.Notify(2, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.RegularizationRejected.ToString())
                    {
                            // Channel-3 is a channel of its own even though its screen is shared,
                            // so approvals and rejections can carry different user-chosen
                            // settings.
                            string channelId = "Channel-3";
                            string channelName = "RegularizationRejected";
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(AttendanceMainView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 3, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            // Id 3; only another RegularizationRejected message replaces this
                            // notification.
                            notificationManager.Notify(3, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.LeaveRequest.ToString())
                    {
                            string channelId = "Channel-4";
                            string channelName = "LeaveRequest";
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(TeamLeaveRequestsView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 4, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            // Id 4 is also the request code above; every branch keeps these two
                            // numbers equal.
                            notificationManager.Notify(4, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.LeaveApproved.ToString())
                    {
                            string channelId = "Channel-5";
                            // The channel name is the enum member name written out,
                            // "LeaveApproved", so it matches the click action string that selected
                            // this branch.
                            string channelName = "LeaveApproved";
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(LeavesMainView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 5, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            notificationManager.Notify(5, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.LeaveRejected.ToString())
                    {
                            string channelId = "Channel-6";
                            string channelName = "LeaveRejected";
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(LeavesMainView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 6, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            // Posting with id 6 leaves a LeaveApproved notification with id 5 in
                            // place beside it.
                            notificationManager.Notify(6, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.RegularizationCancelled.ToString())
                    {
                            string channelId = "Channel-7";
                            string channelName = "RegularizationCancelled";
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(TeamRegularizationRequestsView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 7, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            // Id 7 differs from 1, so a cancellation does not remove an earlier
                            // RegularizationRequest notification from the tray; both stay until
                            // tapped or dismissed.
                            notificationManager.Notify(7, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.LeaveCancelled.ToString())
                    {
                            string channelId = "Channel-8";
                            string channelName = "LeaveCancelled";
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(TeamLeaveRequestsView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 8, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            // As with ids 1 and 7, ids 4 and 8 can both be visible at once for the
                            // same screen.
                            notificationManager.Notify(8, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.CheckInReminder.ToString())
                    {
                            string channelId = "Channel-9";
                            string channelName = "CheckInReminder";
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(EmployeeMainView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            // Reminders pass the same three extras as every other branch. ObjectId
                            // is forwarded here too and is null whenever the data map lacks that
                            // key.
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 9, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            notificationManager.Notify(9, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.CheckOutReminder.ToString())
                    {
                            string channelId = "Channel-10";
                            string channelName = "CheckOutReminder";
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(EmployeeMainView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 10, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            // Id 10 closes the attendance, leave and reminder group; the expense
                            // types continue the numbering from 11.
                            notificationManager.Notify(10, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.ExpenseRequest.ToString())
                    {
                        // Channel ids are plain strings, so "Channel-11" and "Channel-1" are
                        // unrelated channels despite the shared prefix.
                        string channelId = "Channel-11";
                        string channelName = "ExpenseRequest";
                        var importance = NotificationImportance.High;

                        Intent resultIntent = new Intent(this, typeof(TeamExpenseRequestsView));
                        resultIntent.AddFlags(ActivityFlags.ClearTop);
                        resultIntent.PutExtra("click_action", click_action);
                        resultIntent.PutExtra("ObjectId", objectId);
                        resultIntent.PutExtra("FromNotification", true);
                        var stackBuilder = TaskStackBuilder.Create(this);
                        stackBuilder.AddNextIntent(resultIntent);
                        PendingIntent pending = PendingIntent
                            .GetActivity(this, 11, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                        var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                        Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                        var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                            .SetContentText(body)
                            .SetContentTitle(title)
                            .SetAutoCancel(true)
                            .SetSound(soundUri)
                            .SetContentIntent(pending)
                            .SetSmallIcon(Resource.Drawable.logomark);

                        NotificationManager notificationManager =
                            NotificationManager.FromContext(this);

                        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                        {
                            NotificationChannel notificationChannel =
                                 new NotificationChannel(channelId, channelName, importance);

                            notificationManager.CreateNotificationChannel(notificationChannel);
                        }
                        // A repeated ExpenseRequest replaces the one already shown. Only the
                        // latest request's ObjectId then stays reachable from the tray.
                        notificationManager.Notify(11, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.ExpenseCancelled.ToString())
                    {
                        string channelId = "Channel-12";
                        string channelName = "ExpenseCancelled";
                        var importance = NotificationImportance.High;

                        Intent resultIntent = new Intent(this, typeof(TeamExpenseRequestsView));
                        resultIntent.AddFlags(ActivityFlags.ClearTop);
                        resultIntent.PutExtra("click_action", click_action);
                        resultIntent.PutExtra("ObjectId", objectId);
                        resultIntent.PutExtra("FromNotification", true);
                        var stackBuilder = TaskStackBuilder.Create(this);
                        stackBuilder.AddNextIntent(resultIntent);
                        PendingIntent pending = PendingIntent
                            .GetActivity(this, 12, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                        var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                        Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                        var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                            .SetContentText(body)
                            .SetContentTitle(title)
                            .SetAutoCancel(true)
                            .SetSound(soundUri)
                            .SetContentIntent(pending)
                            .SetSmallIcon(Resource.Drawable.logomark);

                        NotificationManager notificationManager =
                            NotificationManager.FromContext(this);

                        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                        {
                            NotificationChannel notificationChannel =
                                 new NotificationChannel(channelId, channelName, importance);

                            notificationManager.CreateNotificationChannel(notificationChannel);
                        }
                        // Id 12; an ExpenseRequest notification with id 11 stays beside it.
                        notificationManager.Notify(12, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.ExpenseApproved.ToString())
                    {
                            string channelId = "Channel-13";
                            string channelName = "ExpenseApproved";
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(ExpensesMainView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 13, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            // Id 13 posts the approval. A later rejection arrives under id 14 and
                            // shows as a second entry rather than replacing this one.
                            notificationManager.Notify(13, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.ExpenseRejected.ToString())
                    {
                            string channelId = "Channel-14";
                            string channelName = "ExpenseRejected";
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(ExpensesMainView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 14, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            notificationManager.Notify(14, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.TaskAssigned.ToString())
                    {
                            string channelId = "Channel-15";
                            string channelName = "TaskAssigned";
                            var importance = NotificationImportance.High;

                            // TasksView resolves, through the using alias at the top of the file,
                            // to the type in MelneTix.Droid.Views.Employee.DailyTask.
                            Intent resultIntent = new Intent(this, typeof(TasksView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 15, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            // Id 15: a new assignment replaces the previous TaskAssigned
                            // notification if that one is still showing.
                            notificationManager.Notify(15, notificationBuilder.Build());
                    }
                    else if (click_action == NotificationObjectType.TaskCompleted.ToString())
                    {
                            string channelId = "Channel-16";
                            string channelName = "TaskCompleted";
                            var importance = NotificationImportance.High;

                            Intent resultIntent = new Intent(this, typeof(TaskHistoryView));
                            resultIntent.AddFlags(ActivityFlags.ClearTop);
                            resultIntent.PutExtra("click_action", click_action);
                            resultIntent.PutExtra("ObjectId", objectId);
                            resultIntent.PutExtra("FromNotification", true);
                            var stackBuilder = TaskStackBuilder.Create(this);
                            stackBuilder.AddNextIntent(resultIntent);
                            PendingIntent pending = PendingIntent
                                .GetActivity(this, 16, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                            var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                            Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                            var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                                .SetContentText(body)
                                .SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetSound(soundUri)
                                .SetContentIntent(pending)
                                .SetSmallIcon(Resource.Drawable.logomark);

                            NotificationManager notificationManager =
                                NotificationManager.FromContext(this);

                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel notificationChannel =
                                     new NotificationChannel(channelId, channelName, importance);

                                notificationManager.CreateNotificationChannel(notificationChannel);
                            }
                            // Id 16 is the highest typed number. A type added after this branch
                            // would take 17 for its channel suffix, request code and Notify id to
                            // keep the pattern.
                            notificationManager.Notify(16, notificationBuilder.Build());
                    }
                    
                }
                else if (Utilities.Helper.CurrentActivity != null && Utilities.Helper.CurrentActivity.GetType() != typeof(LoginView))
                {
                    // A channel separate from the sixteen typed channels, so on Android 8.0 and
                    // later users can manage sign-in prompts on their own.
                    string channelId = "Channel-Login";
                    string channelName = "Login";
                    var importance = NotificationImportance.High;

                    // Opens LoginView but still forwards the original click action and ObjectId.
                    // The extras therefore describe the message that triggered the prompt.
                    Intent resultIntent = new Intent(this, typeof(LoginView));
                    resultIntent.AddFlags(ActivityFlags.ClearTop);
                    resultIntent.PutExtra("click_action", click_action);
                    resultIntent.PutExtra("ObjectId", objectId);
                    resultIntent.PutExtra("FromNotification", true);
                    var stackBuilder = TaskStackBuilder.Create(this);
                    stackBuilder.AddNextIntent(resultIntent);
                    // Request code 100 sits outside the 1 to 16 range used by the typed branches.
                    // The prompt therefore never shares a pending intent with a typed
                    // notification, and successive prompts replace each other.
                    PendingIntent pending = PendingIntent
                        .GetActivity(this, 100, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                    var resultPendingIntent = stackBuilder.GetPendingIntent(0, PendingIntentFlags.UpdateCurrent);

                    Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

                    // Built the same way as the typed notifications and with the message's own
                    // title and body, so the user sees the original text while being sent to the
                    // login screen.
                    var notificationBuilder = new NotificationCompat.Builder(this, channelId)
                        .SetContentText(body)
                        .SetContentTitle(title)
                        .SetAutoCancel(true)
                        .SetSound(soundUri)
                        .SetContentIntent(pending)
                        .SetSmallIcon(Resource.Drawable.logomark);

                    NotificationManager notificationManager =
                        NotificationManager.FromContext(this);

                    // Channel-Login is created on first use, like the typed channels; before API
                    // 26 the prompt posts without a channel.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                    {
                        NotificationChannel notificationChannel =
                             new NotificationChannel(channelId, channelName, importance);

                        notificationManager.CreateNotificationChannel(notificationChannel);
                    }
                    // Id 100 matches the request code above. Any added type must avoid 100 as its
                    // number, or its notifications and this prompt would replace each other.
                    notificationManager.Notify(100, notificationBuilder.Build());
                }
            }
        }
    }
}
