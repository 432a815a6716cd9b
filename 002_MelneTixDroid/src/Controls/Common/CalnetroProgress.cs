/*
 * Subscribes to background-activity messages on the main thread and turns them into a loading
 * overlay, an alert dialog, a success HUD or a toast. A static counter pairs active messages with
 * inactive ones. Each active message raises the counter, and each inactive one lowers it. The
 * overlay is dismissed only when the counter falls to zero. One-shot types lower the counter right
 * after they show, so they do not hold the overlay open. The last message is kept under the same
 * lock, so RestoreDialog can show the loading overlay again while work is still pending.
 */
using Acr.UserDialogs;
using AndroidHUD;
using AndroidX.AppCompat.App;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using MelneTix.Droid.Utilities;
using System;
using System.Threading.Tasks;
using Calnetro.Core;
using Calnetro.Core.CommonBusiness;
using Calnetro.Core.Messages;
using MvvmCross.Localization;

namespace MelneTix.Droid.Controls.Common
{
    public class CalnetroProgress
    {
        #region Fields
        /// <summary>
        /// Static, so every instance shares one count of active messages not yet matched by an
        /// inactive one.
        /// </summary>
        private static int ShowCount;
        /// <summary>
        /// Holding the token keeps the subscription alive, because MvvmCross messenger
        /// subscriptions end once their token is collected.
        /// </summary>
        private MvxSubscriptionToken _token;
        private object objLock = new object();

        /// <summary>
        /// Holds the most recent message, active or not. RestoreDialog reads it to decide what to
        /// show again.
        /// </summary>
        private BackgroundActivityMessage _lastMessage;

        #endregion

        #region Properties
        /// <summary>
        /// Sets how long the success HUD and the toasts stay up. The constructor sets it to 4
        /// seconds.
        /// </summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// Builds a new binder on each read. The localized "msgLoading" text is looked up through
        /// it.
        /// </summary>
        public IMvxLanguageBinder TextSource => new MvxLanguageBinder(Constants.Instance.GeneralNamespace, Constants.Instance.ResourceFileName);

        public ICalnetroPrompt Prompt { get; set; }

        #endregion

        #region Constructor

        public CalnetroProgress(IMvxMessenger messenger, ICalnetroPrompt prompt)
        {
            Prompt = prompt;
            // The handler runs on the main thread, so the AndHUD and dialog calls inside it can
            // touch the UI directly.
            _token = messenger.SubscribeOnMainThread<BackgroundActivityMessage>(OnMessageReceived);
            Timeout = TimeSpan.FromSeconds(4);
        }

        #endregion

        #region Methods
        private void OnMessageReceived(BackgroundActivityMessage message)
        {

            lock (objLock)
            {
                _lastMessage = message;

                if (message.IsActive)
                {
                    // Example: two active loading messages bring the count to 2. The first
                    // inactive message lowers it to 1 and the overlay stays. The second lowers it
                    // to 0 and the overlay is dismissed.
                    ShowCount++;
                    Mvx.IoCProvider.Resolve<IMvxLog>().Trace("ShowCount: " + ShowCount);

                    // While a prompt is up, the count still rises but nothing new is drawn over
                    // the prompt.
                    if (Prompt.IsShown)
                    {
                        return;
                    }

                    // An active loading message with no text shows the generic loading overlay;
                    // the one-shot types below undo their increment, with or without text.
                    if (string.IsNullOrEmpty(message.Message) && message.MessageType == MessageType.None)
                    {
                        AndHUD.Shared.Show(Helper.CurrentActivity, TextSource.GetText("msgLoading"), -1, (AndroidHUD.MaskType)message.MaskType);
                        return;
                    }

                    switch (message.MessageType)
                    {
                        case MessageType.None:
                            AndHUD.Shared.Show(Helper.CurrentActivity, message.Message, -1, (AndroidHUD.MaskType)message.MaskType);
                            break;
                        case MessageType.Dialog:

                            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(Helper.CurrentActivity);
                            dialogBuilder.SetMessage(message.Message);
                            dialogBuilder.SetPositiveButton("OK", (sender, args) =>
                            {
                            });
                            dialogBuilder.Show();
                            // The dialog closes through its own OK button, so its increment is
                            // undone at once and no inactive message is needed to balance it.
                            ShowCount--;
                            break;
                        case MessageType.Success:
                            AndHUD.Shared.ShowSuccessWithStatus(Helper.CurrentActivity, message.Message, AndroidHUD.MaskType.Black,Timeout);
                            // The success HUD is dismissed 2 seconds later in a continuation,
                            // independent of Timeout.
                            Task.Delay(2000).ContinueWith(task => {
                                AndHUD.Shared.Dismiss(Helper.CurrentActivity);
                            });
                            ShowCount--;
                            break;
                        case MessageType.Toast:
                        case MessageType.Warning:
                        case MessageType.Notify:
                        case MessageType.ToastMessage:
                        case MessageType.OK:
                        case MessageType.Info:
                        case MessageType.ToastSuccess:
                            UserDialogs.Instance.Toast(message.Message,Timeout);
                            ShowCount--;
                            break;
                        case MessageType.Error:
                            AndHUD.Shared.Show(Helper.CurrentActivity, message.Message, -1, (AndroidHUD.MaskType)message.MaskType);
                            ShowCount--;
                            break;
                        // Any type not listed shows the generic loading text and keeps its
                        // increment, so only a later inactive message clears it.
                        default:
                            AndHUD.Shared.Show(Helper.CurrentActivity, TextSource.GetText("msgLoading"), -1, (AndroidHUD.MaskType)message.MaskType);
                            break;
                    }
                }
                else
                {
                    ShowCount--;
                    Mvx.IoCProvider.Resolve<IMvxLog>().Trace("ShowCount: " + ShowCount);

                    // Only the inactive message that brings the count to exactly zero dismisses
                    // the overlay and shows a follow-up. The types of earlier inactive messages
                    // are ignored.
                    if (ShowCount == 0)
                    {
                        AndHUD.Shared.Dismiss(null);

                        switch (message.MessageType)
                        {
                            case MessageType.None:
                                break;
                            case MessageType.Dialog:
                                AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(Helper.CurrentActivity);
                                dialogBuilder.SetMessage(message.Message);
                                dialogBuilder.SetPositiveButton("OK", (sender, args) =>
                                {
                                });
                                dialogBuilder.Show();

                                break;
                            case MessageType.Success:
                                AndHUD.Shared.ShowSuccessWithStatus(Helper.CurrentActivity, message.Message, AndroidHUD.MaskType.Black, Timeout);
                                break;
                            // The toast here comes from AndHUD, not UserDialogs. All other types
                            // only dismiss.
                            case MessageType.Toast:
                                AndHUD.Shared.ShowToast(Helper.CurrentActivity,message.Message, AndroidHUD.MaskType.Black, Timeout);
                                break;
                            default:
                                break;
                        }


                    }

                }
            } //end lock
        }

        /// <summary>
        /// Shows the loading overlay again when work is still counted and the last message was a
        /// plain loading one. Its own text is used if present; otherwise the text is "msgLoading".
        /// </summary>
        public void RestoreDialog()
        {
            lock (objLock)
            {
                if (ShowCount > 0 && _lastMessage != null && _lastMessage.MessageType == MessageType.None)
                {
                    string msg;
                    if (!string.IsNullOrEmpty(_lastMessage.Message))
                        msg = _lastMessage.Message;
                    else
                        msg = TextSource.GetText("msgLoading");

                    AndHUD.Shared.Show(Helper.CurrentActivity, msg, -1, (AndroidHUD.MaskType)_lastMessage.MaskType);
                }
            }
        }
        #endregion
    }
}
