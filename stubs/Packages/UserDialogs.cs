// Stand-in for Acr.UserDialogs (not served here): only the members MelneTix calls; it records what was shown.
using System;
using System.Collections.Generic;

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
        public string LastToast { get; private set; }
        public TimeSpan? LastToastDuration { get; private set; }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            LastActionSheet = config;
            return new Closer(() => LastActionSheet = LastActionSheet == config ? null : LastActionSheet);
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            LastToast = title;
            LastToastDuration = dismissTimer;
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
