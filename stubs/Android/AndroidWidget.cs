// Stand-in for Android.Widget / Android.Webkit (no Android workload here): text, buttons, images, layouts, web view; only the members MelneTix calls.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0, Vertical = 1
    }

    public class TextView(Context context, IAttributeSet attrs = null) : View(context, attrs)
    {
        string text = "";

        public virtual string Text
        {
            get => text;
            set
            {
                var before = text.Length;
                // Setting equal text raises no events here, whereas Android notifies its text
                // watchers on every setText; there is also no before-change event.
                if (text == (text = value ?? ""))
                {
                    return;
                }
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before, text.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(text));
            }
        }

        public string Hint { get; set; }
        public float TextSize { get; set; } = 14;
        public GravityFlags Gravity { get; set; }
        public Typeface Typeface { get; set; }
        public int CurrentTextColor { get; private set; } = Color.Black.ToArgb();
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
    }

    public class EditText(Context context, IAttributeSet attrs = null) : TextView(context, attrs);

    public class Button(Context context, IAttributeSet attrs = null) : TextView(context, attrs);

    public class CompoundButton(Context context, IAttributeSet attrs = null) : Button(context, attrs)
    {
        bool isChecked;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked != (isChecked = value))
                {
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs(bool isChecked) : EventArgs
        {
            public bool IsChecked { get; } = isChecked;
        }
    }

    public class CheckBox(Context context, IAttributeSet attrs = null) : CompoundButton(context, attrs);

    public class ImageView : View
    {
        public ImageView(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ImageResourceId { get; private set; }
        public Bitmap ImageBitmap { get; private set; }

        public void SetImageResource(int resId) => (ImageResourceId, ImageBitmap) = (resId, null);

        public void SetImageBitmap(Bitmap bitmap) => (ImageResourceId, ImageBitmap) = (0, bitmap);
    }

    public class ImageButton(Context context, IAttributeSet attrs = null) : ImageView(context, attrs);

    public class ProgressBar(Context context, IAttributeSet attrs = null) : View(context, attrs)
    {
        /// <summary>
        /// Not clamped here, whereas Android keeps progress between zero and Max.
        /// </summary>
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public bool Indeterminate { get; set; }
    }

    public class LinearLayout(Context context, IAttributeSet attrs = null) : ViewGroup(context, attrs)
    {
        public Orientation Orientation { get; set; }

        public new class LayoutParams(int width, int height) : MarginLayoutParams(width, height)
        {
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class FrameLayout(Context context, IAttributeSet attrs = null) : ViewGroup(context, attrs);

    public class RelativeLayout(Context context, IAttributeSet attrs = null) : ViewGroup(context, attrs);

    public class ScrollView(Context context, IAttributeSet attrs = null) : FrameLayout(context, attrs);

    public class Spinner(Context context, IAttributeSet attrs = null) : ViewGroup(context, attrs)
    {
        public int SelectedItemPosition { get; private set; } = -1;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            // Raises ItemSelected at once on each call, even for the same position or with no
            // adapter; Android reports a selection later, after layout, and only when it changes.
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
        }

        public class ItemSelectedEventArgs(int position) : EventArgs
        {
            public int Position { get; } = position;
        }
    }
}

namespace Android.Webkit
{
    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public class WebResourceError : Java.Lang.Object
    {
        public string Description { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
    }

    public class WebView(Context context, IAttributeSet attrs = null) : ViewGroup(context, attrs)
    {
        public string Url { get; private set; }
        public WebViewClient WebViewClient { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void LoadUrl(string url)
        {
            Url = url;
            // Nothing is fetched: both callbacks run at once on the calling thread, and
            // OnReceivedError and ShouldOverrideUrlLoading are never called here.
            WebViewClient?.OnPageStarted(this, url, null);
            WebViewClient?.OnPageFinished(this, url);
        }
    }
}
