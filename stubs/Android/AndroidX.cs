// Stand-in for the AndroidX and Material libraries (no Android workload here): AppCompat, Fragment, Core, RecyclerView, CoordinatorLayout, CardView, FloatingActionButton; only the members MelneTix calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        /// <summary>
        /// Does nothing here; on Android the toolbar becomes the activity's action bar and shows
        /// its title.
        /// </summary>
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
        }
    }

    public class AlertDialog(Context context) : Dialog(context)
    {
        readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();

        public string Title { get; private set; }
        public string Message { get; private set; }
        public View View { get; private set; }
        public bool Cancelable { get; private set; } = true;

        public Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var button) ? button : null;

        public class Builder(Context context) : Java.Lang.Object
        {
            readonly AlertDialog dialog = new AlertDialog(context);
            readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

            public Builder SetTitle(string title) => this.With(() => dialog.Title = title);

            public Builder SetMessage(string message) => this.With(() => dialog.Message = message);

            public Builder SetCancelable(bool cancelable) => this.With(() => dialog.Cancelable = cancelable);

            public Builder SetView(View view) => this.With(() => dialog.View = view);

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => this.With(() => buttons[(int)DialogButtonType.Positive] = (text, handler));

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => this.With(() => buttons[(int)DialogButtonType.Negative] = (text, handler));

            public AlertDialog Create()
            {
                // Buttons are built at Create, so GetButton gives them before Show; on Android
                // they exist only once the dialog is shown.
                var created = new AlertDialog(context) { Title = dialog.Title, Message = dialog.Message, View = dialog.View, Cancelable = dialog.Cancelable };
                foreach (var pair in buttons)
                {
                    var button = new Button(context) { Text = pair.Value.Text };
                    button.Click += (s, e) =>
                    {
                        pair.Value.Handler?.Invoke(created, new DialogClickEventArgs(pair.Key));
                        created.Dismiss();
                    };
                    created.buttons[pair.Key] = button;
                }
                return created;
            }

            public AlertDialog Show()
            {
                var shown = Create();
                shown.Show();
                return shown;
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar(Context context, IAttributeSet attrs = null) : ViewGroup(context, attrs)
    {
        public string Title { get; set; }
    }
}

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity { get; internal set; }
        public View View { get; internal set; }
        public int Id { get; internal set; }
        public bool IsResumed { get; internal set; }
        public LayoutInflater LayoutInflater => Activity?.LayoutInflater;

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    // Its fragments follow its lifecycle: each stage the host runs is passed on to them after the host's own callback.
    public class FragmentActivity : Activity
    {
        FragmentManager fragments;

        public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(this);

        internal override Action Stage(string stage, Intent intent)
        {
            var run = base.Stage(stage, intent);
            return () =>
            {
                run();
                fragments?.Dispatch(stage);
            };
        }
    }

    // A fragment added to a container is created and its view put in that container at once; it resumes, pauses and is destroyed with its host.
    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity host;
        readonly List<Fragment> added = new List<Fragment>();

        internal FragmentManager(FragmentActivity host) => this.host = host;

        public IList<Fragment> Fragments => added.ToList();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        internal void Replace(int containerViewId, Fragment fragment)
        {
            var container = host.FindViewById(containerViewId) as ViewGroup
                ?? throw new InvalidOperationException($"No view group found for id 0x{containerViewId:x} ({ResourceIdManager.GetName(containerViewId)}) for fragment {fragment.GetType().Name}.");
            added.Where(f => f.Id == containerViewId).ToList().ForEach(Remove);
            (fragment.Activity, fragment.Id) = (host, containerViewId);
            added.Add(fragment);
            fragment.OnCreate(null);
            fragment.View = fragment.OnCreateView(host.LayoutInflater, container, null);
            if (fragment.View != null)
            {
                container.AddView(fragment.View);
                fragment.OnViewCreated(fragment.View, null);
            }
            if (host.State == LifecycleState.Resumed)
            {
                Dispatch(fragment, "OnResume");
            }
        }

        internal void Dispatch(string stage) => added.ToList().ForEach(f => Dispatch(f, stage));

        void Dispatch(Fragment fragment, string stage)
        {
            if (stage == "OnResume" && !fragment.IsResumed)
            {
                fragment.IsResumed = true;
                fragment.OnResume();
            }
            else if (stage == "OnPause" && fragment.IsResumed)
            {
                fragment.IsResumed = false;
                fragment.OnPause();
            }
            else if (stage == "OnDestroy")
            {
                Remove(fragment);
            }
        }

        void Remove(Fragment fragment)
        {
            if (fragment.IsResumed)
            {
                Dispatch(fragment, "OnPause");
            }
            added.Remove(fragment);
            fragment.OnDestroyView();
            (fragment.View?.Parent as ViewGroup)?.RemoveView(fragment.View);
            fragment.View = null;
            fragment.OnDestroy();
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) => this.manager = manager;

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            operations.Add(() => manager.Replace(containerViewId, fragment));
            return this;
        }

        /// <summary>
        /// Runs every queued operation at once and returns 0, whereas Android schedules the commit
        /// on the main thread and returns a negative number when nothing was added to the back
        /// stack.
        /// </summary>
        public int Commit()
        {
            operations.ForEach(o => o());
            return 0;
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id).ToArgb();

        public static ColorStateList GetColorStateList(Context context, int id) => context.Resources.GetColorStateList(id);

        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder(Context context, string channelId) : Java.Lang.Object
        {
            readonly Notification notification = new Notification { ChannelId = channelId };

            public Builder SetContentTitle(string title) => this.With(() => notification.Title = title);

            public Builder SetContentText(string text) => this.With(() => notification.Text = text);

            public Builder SetAutoCancel(bool autoCancel) => this.With(() => notification.AutoCancel = autoCancel);

            public Builder SetSound(Android.Net.Uri sound) => this.With(() => notification.Sound = sound);

            public Builder SetContentIntent(PendingIntent intent) => this.With(() => notification.ContentIntent = intent);

            public Builder SetSmallIcon(int icon) => this.With(() => notification.SmallIcon = icon);

            public Notification Build() => notification.Copy();
        }
    }
}

namespace AndroidX.Core.View
{
    public static class ViewCompat
    {
        public const int ScrollAxisHorizontal = 1;
        public const int ScrollAxisVertical = 2;
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView(Context context, IAttributeSet attrs = null) : ViewGroup(context, attrs)
    {
        public const int NoPosition = -1;

        readonly List<ViewHolder> holders = new List<ViewHolder>();
        Adapter adapter;

        public bool HasFixedSize { get; set; }

        public virtual Adapter GetAdapter() => adapter;

        public virtual void SetAdapter(Adapter value)
        {
            adapter?.Views.Remove(this);
            adapter = value;
            adapter?.Views.Add(this);
            holders.Clear();
            Rebuild();
        }

        /// <summary>
        /// Ignored: the list is built whether or not a layout manager is set, while on Android
        /// nothing is laid out without one.
        /// </summary>
        public void SetLayoutManager(LayoutManager value)
        {
        }

        public void SetItemAnimator(ItemAnimator value)
        {
        }

        internal void Rebuild()
        {
            var pool = holders.ToList();
            holders.Clear();
            RemoveAllViews();
            // Creates and binds a holder for every item, not only those on screen; holders from
            // the last build are reused by view type, and leftovers get position -1.
            for (var position = 0; adapter != null && position < adapter.ItemCount; position++)
            {
                var viewType = adapter.GetItemViewType(position);
                var holder = pool.FirstOrDefault(h => h.ItemViewType == viewType);
                if (!pool.Remove(holder))
                {
                    holder = adapter.OnCreateViewHolder(this, viewType);
                    holder.ItemViewType = viewType;
                }
                holder.Position = position;
                adapter.OnBindViewHolder(holder, position);
                holders.Add(holder);
                AddView(holder.ItemView);
            }
            pool.ForEach(h => h.Position = -1);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal List<RecyclerView> Views { get; } = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public void NotifyDataSetChanged() => Views.ToList().ForEach(v => v.Rebuild());

            /// <summary>
            /// Each fine-grained notice rebuilds the whole list here, with no item animation.
            /// </summary>
            public void NotifyItemChanged(int position) => NotifyDataSetChanged();

            public void NotifyItemInserted(int position) => NotifyDataSetChanged();

            public void NotifyItemRemoved(int position) => NotifyDataSetChanged();
        }

        public abstract class ViewHolder(View itemView) : Java.Lang.Object
        {
            public View ItemView { get; } = itemView ?? throw new ArgumentNullException(nameof(itemView));
            public int ItemViewType { get; internal set; }
            internal int Position { get; set; } = -1;
            public int AdapterPosition => Position;
            public int BindingAdapterPosition => Position;
            public int LayoutPosition => Position;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager(Context context, int orientation = 1, bool reverseLayout = false) : RecyclerView.LayoutManager
    {
        public int Orientation { get; set; } = orientation;
    }

    public class DefaultItemAnimator : RecyclerView.ItemAnimator
    {
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout(Context context, IAttributeSet attrs = null) : ViewGroup(context, attrs)
    {
        /// <summary>
        /// Nothing in this stub calls these callbacks, so behaviors never react to scrolling or
        /// dependencies as they do on Android.
        /// </summary>
        public abstract class Behavior : Java.Lang.Object
        {
            protected Behavior(Context context = null, IAttributeSet attrs = null)
            {
            }

            public virtual bool LayoutDependsOn(CoordinatorLayout parent, Java.Lang.Object child, View dependency) => false;

            public virtual bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View directTargetChild, View target, int axes, int type) => false;

            public virtual void OnNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, View target, int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed, int type)
            {
            }
        }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView(Context context, IAttributeSet attrs = null) : FrameLayout(context, attrs);
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton(Context context, IAttributeSet attrs = null) : ImageButton(context, attrs);
}
