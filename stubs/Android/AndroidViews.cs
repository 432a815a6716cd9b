// Stand-in for Android.Views / Android.Text (no Android workload here): a view tree with ids, clicks, visibility and recorded looks; only the members MelneTix calls.
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0, Invisible = 4, Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }
    }

    public class InflateException(string message, Exception inner = null) : Exception(message, inner);

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public View(Context context, IAttributeSet attrs = null)
        {
            Context = context;
            foreach (var pair in (attrs as XmlAttributeSet)?.Attributes ?? new Dictionary<string, string>())
            {
                XmlAttributes[pair.Key] = pair.Value;
            }
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; }
        public IDictionary<string, string> XmlAttributes { get; } = new Dictionary<string, string>();
        public virtual int Id { get; set; } = NoId;
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public IViewParent Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        /// <summary>
        /// Settable here and left at zero, since this stub runs no layout pass; on Android these
        /// are read-only and come from layout.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        public float TranslationY { get; set; }
        public Color? BackgroundColor { get; private set; }
        public int BackgroundResource { get; private set; }
        public ColorStateList BackgroundTintList { get; set; }
        public event EventHandler Click;

        /// <summary>
        /// Color and resource are kept apart here and neither clears the other, whereas on Android
        /// each call replaces the view's single background drawable.
        /// </summary>
        public void SetBackgroundColor(Color color) => BackgroundColor = color;

        public void SetBackgroundResource(int resid) => BackgroundResource = resid;

        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public virtual bool PerformClick()
        {
            var handler = Click;
            handler?.Invoke(this, EventArgs.Empty);
            return handler != null;
        }

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View
        {
            var view = FindViewById(id);
            return view == null || view is T ? (T)view
                : throw new InvalidCastException($"View 0x{id:x} ({ResourceIdManager.GetName(id)}) is a {view.GetType().FullName}, not a {typeof(T).FullName}.");
        }

        protected internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
    }

    public class ViewGroup(Context context, IAttributeSet attrs = null) : View(context, attrs), IViewParent
    {
        readonly List<View> children = new List<View>();

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent. Call RemoveView on the child's parent first.");
            }
            child.Parent = this;
            // An index past the end appends here, where Android throws IndexOutOfBoundsException;
            // a negative index appends in both.
            children.Insert(index < 0 || index > children.Count ? children.Count : index, child);
        }

        public virtual void RemoveView(View child)
        {
            if (children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            children.ForEach(c => c.Parent = null);
            children.Clear();
        }

        protected internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in children.ToArray())
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public class LayoutParams(int width, int height) : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public int Width { get; set; } = width;
            public int Height { get; set; } = height;
        }

        public class MarginLayoutParams(int width, int height) : LayoutParams(width, height)
        {
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }
    }

    public class ViewPropertyAnimator(View view) : Java.Lang.Object
    {
        float? translationY;

        public ViewPropertyAnimator TranslationY(float value)
        {
            translationY = value;
            return this;
        }

        public ViewPropertyAnimator SetInterpolator(ITimeInterpolator interpolator) => this;

        /// <summary>
        /// Jumps straight to the target translation with no timing, and the interpolator is
        /// ignored, while Android animates over a duration; with no TranslationY call the view
        /// keeps its value.
        /// </summary>
        public void Start() => view.TranslationY = translationY ?? view.TranslationY;
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount) : EventArgs
    {
        public IEnumerable<char> Text { get; } = text;
        public int Start { get; } = start;
        public int BeforeCount { get; } = beforeCount;
        public int AfterCount { get; } = afterCount;
    }

    public class AfterTextChangedEventArgs(string text) : EventArgs
    {
        public string Text { get; } = text;
    }
}
