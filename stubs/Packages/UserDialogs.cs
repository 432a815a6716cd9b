// Stand-in for Acr.UserDialogs (not served here): only the members MelneTix calls; it records what was shown, and shows an action sheet as a dialog.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable ActionSheet(ActionSheetConfig config);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
    }

    public static class UserDialogs
    {
        public static Func<Android.App.Activity> TopActivity { get; private set; }
        public static IUserDialogs Instance { get; set; } = new RecordingUserDialogs();

        public static void Init(Func<Android.App.Activity> topActivityFunc)
        {
            TopActivity = topActivityFunc;
        }
    }

    public class RecordingUserDialogs : IUserDialogs
    {
        public ActionSheetConfig LastActionSheet { get; private set; }
        public List<string> Toasts { get; } = new List<string>();
        public string LastToast
        {
            get
            {
                lock (Toasts)
                {
                    return Toasts.LastOrDefault();
                }
            }
        }

        // Shown, as on a phone, as a dialog with a button for each option and cancel; a tap on one closes it and runs its action.
        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            LastActionSheet = config;
            var activity = UserDialogs.TopActivity?.Invoke();
            AndroidX.AppCompat.App.AlertDialog dialog = null;
            if (activity != null)
            {
                var options = new Android.Widget.LinearLayout(activity);
                foreach (var option in config.Options.Append(config.Cancel).Where(o => o != null))
                {
                    var button = new Android.Widget.Button(activity) { Text = option.Text };
                    button.Click += (s, e) =>
                    {
                        dialog.Dismiss();
                        option.Action?.Invoke();
                    };
                    options.AddView(button);
                }
                dialog = new AndroidX.AppCompat.App.AlertDialog.Builder(activity).SetTitle(config.Title).SetView(options).Show();
            }
            return new Closer(() =>
            {
                dialog?.Dismiss();
                LastActionSheet = LastActionSheet == config ? null : LastActionSheet;
            });
        }

        /// <summary>
        /// Unlike Acr.UserDialogs, which shows the title on screen, this stub only appends it to
        /// Toasts under a lock, so LastToast reads the latest one. It ignores dismissTimer, and
        /// disposing the returned object does nothing.
        /// </summary>
        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            lock (Toasts)
            {
                Toasts.Add(title);
            }
            return new Closer(() => { });
        }

        private class Closer : IDisposable
        {
            private readonly Action _close;

            public Closer(Action close)
            {
                _close = close;
            }

            public void Dispose() => _close();
        }
    }

    public record ActionSheetOption(string Text, Action Action);

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public ActionSheetOption Cancel { get; set; }
        public List<ActionSheetOption> Options { get; } = new List<ActionSheetOption>();

        public ActionSheetConfig SetCancel(string text = null, Action action = null)
        {
            Cancel = new ActionSheetOption(text ?? "Cancel", action);
            return this;
        }

        public ActionSheetConfig Add(string text, Action action = null)
        {
            Options.Add(new ActionSheetOption(text, action));
            return this;
        }
    }
}
