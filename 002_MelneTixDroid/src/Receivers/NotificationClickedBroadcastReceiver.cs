/*
 * Declares a broadcast receiver whose OnReceive ignores every intent it gets.
 */
using Android.Content;
namespace MelneTix.Droid.Receivers {
    public class NotificationClickedBroadcastReceiver : BroadcastReceiver {
        public override void OnReceive(Context context, Intent intent) {
        }
    }
}
