using System;
using Android.Widget;
using Calnetro.Core.CommonBusiness;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using MelneTix.Droid.Utilities;
using MelneTix.Core.CommonBusiness;

namespace MelneTix.Droid.Controls.Common
{
	/// <summary>
	/// Shows modal dialogs on the current activity's UI thread; every public method returns before
	/// the dialog is answered, and the Async variants complete only when a button is pressed.
	/// </summary>
	public class CalnetroPrompt : ICalnetroPrompt
	{
		#region Fields 

		/// <summary>
		/// Holds the builder of the most recent dialog; a second call before the first is answered
		/// overwrites it, while the first dialog stays on screen.
		/// </summary>
		AlertDialog.Builder dialog;
		Java.Util.Timer _timer;
		bool dismissing;

		#endregion

		#region Constructor

		public CalnetroPrompt(){ }
		#endregion

		#region DefaultAlertDialog

		/// <summary>
        /// Confirms the specified message then executes a
        /// okClicked callback.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="okClicked">Ok clicked.</param>
        /// <param name="title">Title.</param>
        /// <param name="okButton">Ok button.</param>
        /// <param name="cancelButton">Cancel button.</param>
        public void Confirm(string message, Action okClicked, string title = null, string okButton = "OK", string cancelButton = "Cancel")
        {
            Confirm(message, confirmed =>
            {
                if (confirmed)
                    okClicked();
            }, title, okButton, cancelButton);
        }

        /// <summary>
        /// Runs only after a button handler has called Dismiss, so IsShown turns false only after
        /// the user has answered, never when the dialog first appears.
        /// </summary>
        void OnDismiss(object sender,EventArgs e){
			dismissing = true;
            if (dialog != null)
            {
                dialog = null;
            }

			dismissing = false;
			IsShown = false;
		}

		public bool IsShown{ get; set; }

        /// <summary>
        /// Confirms the specified message and executes
        /// an answer callback.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="answer">Answer.</param>
        /// <param name="title">Title.</param>
        /// <param name="okButton">Ok button.</param>
        /// <param name="cancelButton">Cancel button.</param>
        public void Confirm(string message, Action<bool> answer, string title = null, string okButton = "OK", string cancelButton = "Cancel")
        {
            // All dialog construction happens on the UI thread, so callers may invoke this from
            // any thread; the answer callback also runs on the UI thread.
            Helper.CurrentActivity.RunOnUiThread(() =>
            {
				IsShown = true;
                dialog = new AlertDialog.Builder(Helper.CurrentActivity);
                dialog.SetTitle(title ?? String.Empty);
                dialog.SetMessage(message);
				// Non-cancelable, so back or an outside tap cannot close the dialog without a
				// button press; that keeps the awaitable versions from being left incomplete.
				dialog.SetCancelable(false);
                dialog.SetPositiveButton(okButton, (sender, e) => {
                    // The answer runs before the dialog is dismissed, so the dialog is still
                    // visible while the callback executes.
                    answer(true);
					var s = sender as AlertDialog;
					// The dismiss handler is attached at click time rather than at build time; a
					// dialog closed any other way leaves IsShown true.
					s.DismissEvent += OnDismiss;
					s.Dismiss();
                });
                dialog.SetNegativeButton(cancelButton, (sender, e) => {
                    answer(false);
					var s = sender as AlertDialog;
					s.DismissEvent += OnDismiss;
					s.Dismiss();
                });

                dialog.Show();
            });
        }


        /// <summary>
        /// Confirms the specified message async.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="message">Message.</param>
        /// <param name="title">Title.</param>
        /// <param name="okButton">Ok button.</param>
        /// <param name="cancelButton">Cancel button.</param>
        public Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel")
        {
            // Completes exactly once, since only one button press per non-cancelable dialog
            // reaches the callback.
            var tcs = new TaskCompletionSource<bool>();

            Confirm(message, confirmed => {
                // The continuation of the awaiting caller may run inline here on the UI thread,
                // before the dialog is dismissed.
                tcs.SetResult(confirmed);
            }, title, okButton, cancelButton);

            return tcs.Task;
        }

        /// <summary>
        /// Displays and alert.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="done">Done.</param>
        /// <param name="title">Title.</param>
        /// <param name="okButton">Ok button.</param>
        public void Alert(string message, Action done = null, string title = "", string okButton = "OK")
        {
            Helper.CurrentActivity.RunOnUiThread(() =>
            {
				IsShown = true;
                dialog = new AlertDialog.Builder(Helper.CurrentActivity);
                dialog.SetTitle(title ?? String.Empty);
                dialog.SetMessage(message);

                dialog.SetCancelable(false);

                // Alert has no negative button, so done, when supplied, is the only completion
                // path.
                dialog.SetPositiveButton(okButton, (s, e) =>
                {
                    if (done != null)
                    {
                        done();
                    }

					var ss = s as AlertDialog;
					ss.DismissEvent += OnDismiss;
                    ss.Dismiss();
                });

                dialog.Show();
            });
        }


        /// <summary>
        /// Alerts the async.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="message">Message.</param>
        /// <param name="title">Title.</param>
        /// <param name="okButton">Ok button.</param>
        public Task AlertAsync(string message, string title = "", string okButton = "OK")
        {
            var tcs = new TaskCompletionSource<object>();

            // Passing a non-null done ensures the task always completes on the single OK press.
            Alert(message, () => {
                tcs.SetResult(null);
            }, title, okButton);

            return tcs.Task;
        }

      
        /// <summary>
		/// Request text from a user prompt.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="okClicked">Ok clicked.</param>
		/// <param name="placeholder">Placeholder.</param>
		/// <param name="title">Title.</param>
		/// <param name="okButton">Ok button.</param>
		/// <param name="cancelButton">Cancel button.</param>
		public void Input(string message, Action<string> okClicked, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel")
        {
            Input(message, (confirmed, text) => {
                if (confirmed)
                    okClicked(text);
            }, placeholder, title, okButton, cancelButton);
        }


        /// <summary>
        /// Displays a text input prompt.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="answer">Answer.</param>
        /// <param name="placeholder">Placeholder.</param>
        /// <param name="title">Title.</param>
        /// <param name="okButton">Ok button.</param>
        /// <param name="cancelButton">Cancel button.</param>
        public void Input(string message, Action<bool, string> answer, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel")
        {
            Helper.CurrentActivity.RunOnUiThread(() =>
            {
				IsShown = true;
				// The placeholder argument is not applied to this field; only the typed text is
				// reported.
				var input = new EditText(Helper.CurrentActivity);
                dialog = new AlertDialog.Builder(Helper.CurrentActivity);
				dialog.SetCancelable(false);
                dialog.SetTitle(title ?? String.Empty);
                dialog.SetMessage(message);
                dialog.SetView(input);

                dialog.SetPositiveButton(okButton, (sender, args) => {

                    if (answer != null)
                    {
                        answer(true, input.Text);
                    }

					var s = sender as AlertDialog;
					s.DismissEvent += OnDismiss;
                    s.Dismiss();
                });

                dialog.SetNegativeButton(cancelButton, (sender, args) => {

                    if (answer != null)
                    {
                        // Cancel still reports whatever text was typed, with false as the first
                        // argument, so callers must check that flag.
                        answer(false, input.Text);
                    }

					var s = sender as AlertDialog;
					s.DismissEvent += OnDismiss;
                    s.Dismiss();
                });

                dialog.Show();
            });
        }

        /// <summary>
        /// Request input from the user prompt.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="message">Message.</param>
        /// <param name="placeholder">Placeholder.</param>
        /// <param name="title">Title.</param>
        /// <param name="okButton">Ok button.</param>
        /// <param name="cancelButton">Cancel button.</param>
        public Task<PromptResponse> InputAsync(string message, string placeholder = null, string title = null, string okButton = "OK", string cancelButton = "Cancel")
        {
            var tcs = new TaskCompletionSource<PromptResponse>();

            Input(message, (ok, text) => {
                // Cancel yields Ok = false plus the current text rather than a null response.
                tcs.SetResult(new PromptResponse { Ok = ok, Text = text });
            }, placeholder, title, okButton, cancelButton);

            return tcs.Task;
        }
        #endregion
    }


}
