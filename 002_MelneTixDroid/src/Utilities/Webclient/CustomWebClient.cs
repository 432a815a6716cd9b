/*
 * Tracks page loads in a WebView and fires the OnStart, OnFinish and OnError callbacks. Redirect
 * chains are collapsed so that OnFinish fires once, for the final page. Two flags hold the state:
 * loadingFinished marks an idle view, and redirect marks a navigation that began while another
 * load was still running.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace MelneTix.Droid.Utilities.Webclient {
    public class CustomWebClient : WebViewClient {
        private bool redirect;
        private bool loadingFinished = true;

        public Guid UserId;
        public Guid PageId;
        public Action OnStart;
        public Action OnFinish;
        public Action OnError;

        private ProgressBar _pb;

        public override void OnPageStarted(WebView view, string url, Bitmap favicon) {
            base.OnPageStarted(view, url, favicon);
            loadingFinished = false;
            OnStart?.Invoke();
        }

        public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) {
            // Only the first error of a load is reported, because marking the load finished blocks
            // repeats.
            if (!loadingFinished) {
                OnError?.Invoke();
                loadingFinished = true;
            }
        }

        public override void OnPageFinished(WebView view, string url) {
            if (!this.redirect) {
                this.loadingFinished = true;
            }

            // Example: page A redirects to B; ShouldOverrideUrlLoading sets redirect, A's finish
            // only clears it, and B's finish fires OnFinish.
            if (this.loadingFinished && !this.redirect) {
                OnFinish?.Invoke();
            }
            else {
                this.redirect = false;
            }
        }

        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) {
            // A navigation that starts during an unfinished load is flagged as a redirect, so the
            // next OnPageFinished is skipped.
            if (!this.loadingFinished) {
                this.redirect = true;
            }

            this.loadingFinished = false;
            // Loading the URL in the same view and returning true keeps every followed link inside
            // this WebView.
            view.LoadUrl(request.Url.ToString());
            return true;
        }
    }
}
