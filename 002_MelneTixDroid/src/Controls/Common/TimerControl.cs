/*
 * Shows a red countdown label formatted as hours, minutes and seconds. The constructor parses the
 * time string into seconds, builds the label and starts a System.Timers.Timer. Each tick subtracts
 * the refresh interval and updates the label through RunOnUiThread, because Elapsed fires off the
 * UI thread. At zero the timer stops, an alert shows the completion message, and after a
 * half-second pause the optional completion action runs. The context must be an Activity, since
 * the code calls Activity methods on it.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MelneTix.Droid.Utilities;
using System;
using Calnetro.Core.Core;
using Calnetro.Core.CommonBusiness;
using System.Threading.Tasks;
using System.Timers;

namespace MelneTix.Droid.Controls.Common
{
    public class TimerControl : LinearLayout
    {
        public Timer Timer;
        public TextView TimeLabel;
        public int _totalDuration;
        public int _refreshInterval;
        public Activity _activity;
        public Action CompletedAction;
        private string message;
        /// <summary>
        /// Resolved again on each read rather than stored.
        /// </summary>
        ICalnetroPrompt Prompt { get { return Resolver.CurrentResolver.Resolve<ICalnetroPrompt>(); } }

        public TimerControl(Context context,string time, string completionMessage = "Your time is up.", int refreshInterval = 1, Action completedAction = null) : base(context)
        {
            _activity = context as Activity;
            // Example: "00:01:30" parses to 90 seconds. A string TimeSpan cannot parse throws from
            // the constructor.
            _totalDuration = (int)TimeSpan.Parse(time).TotalSeconds;
            message = completionMessage;
            _refreshInterval = refreshInterval;
            CompletedAction = completedAction;
            CreateUi(context);
        }

        void CreateUi(Context context)
        {
            Orientation = Orientation.Vertical;
            // The control is 40 dp tall on tablets and 25 dp otherwise.
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, Helper.IsTabletDevice() ? Helper.ConvertDpToPx(40) : Helper.ConvertDpToPx(25))
            {
                RightMargin = Helper.ConvertDpToPx(10),
                LeftMargin = Helper.ConvertDpToPx(10),
                TopMargin = Helper.ConvertDpToPx(5),
                BottomMargin = Helper.ConvertDpToPx(5)
            };
            Focusable = true;
            FocusableInTouchMode = true;
            TimeLabel = new TextView(context)
            {
                LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
                {
                    Gravity = GravityFlags.Right | GravityFlags.CenterVertical
                }
            };
            TimeLabel.TextSize = Helper.IsTabletDevice() ? 24 : 20;
            TimeLabel.SetTextColor(Color.Red);
            TimeLabel.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
            TimeLabel.Text = GetTime(_totalDuration);
            TimeLabel.Typeface = Helper.GetCustomRegularFont();
            AddView(TimeLabel);
            StartTimer();
        }

        void StartTimer()
        {
            _activity.RunOnUiThread(() =>
            {
                Timer = new Timer();
                // The interval is in milliseconds, so a refreshInterval of 1 gives 1000 ms. A
                // 90-second countdown then takes 90 ticks.
                Timer.Interval = _refreshInterval * 1000;
                Timer.Elapsed += OnTimedEvent;
                Timer.Enabled = true;
            });
        }

        void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            // The screen is gone: the timer ends and lets it go, and no alert follows.
            if (_activity.IsDestroyed)
            {
                Timer.Dispose();
                return;
            }
            // Each tick takes off the seconds of its refresh interval, down to zero.
            _totalDuration = Math.Max(0, _totalDuration - _refreshInterval);
            _activity.RunOnUiThread(() =>
            {
                TimeLabel.Text = GetTime(_totalDuration);
            });
            // Zero stops the timer, also after a starting duration of zero.
            if (_totalDuration == 0)
            {
                Timer.Stop();
                // The alert and the action run on a separate task, so the Elapsed handler returns
                // at once. CompletedAction therefore runs on that task, not the UI thread.
                Task.Run(async () => {
                    await Prompt.AlertAsync(message, "", "OK");
                    await Task.Delay(500);
                    if (CompletedAction != null)
                    {
                        CompletedAction();
                    }
                });
            }
        }

        /// <summary>
        /// Formats _totalDuration as two-digit hours, minutes and seconds. For example, 90 gives
        /// "00:01:30".
        /// </summary>
        public string GetTime(int duration)
        {
            var t = TimeSpan.FromSeconds(_totalDuration);
            return string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
        }
    }
}
