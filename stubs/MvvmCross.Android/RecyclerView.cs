// Stand-in for MvvmCross.DroidX.RecyclerView (not served here): a RecyclerView whose rows come from ItemsSource and an item template, each row bound to its item.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AxRecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace MvvmCross.DroidX.RecyclerView
{
    // The layout's local:MvxItemTemplate="@layout/row" gives the row layout.
    public class MvxRecyclerView : AxRecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
            var template = MvxAndroidBindingContext.Attribute(this, "MvxItemTemplate");
            SetAdapter(new MvxRecyclerAdapter(new MvxAndroidBindingContext(context, context as IMvxLayoutInflaterHolder))
            {
                ItemTemplateId = template == null ? 0 : ResourceIdManager.ResolveReference(template)
            });
        }

        // Items that a load sets from its own thread wait for an adapter change under way, as on Android's one UI thread.
        readonly object gate = new object();

        // A new adapter takes over the items, template and item click the old one had, where it has none of its own.
        public new MvxRecyclerAdapter Adapter
        {
            get => GetAdapter() as MvxRecyclerAdapter;
            set
            {
                lock (gate)
                {
                    var old = Adapter;
                    if (old != null && value != null && old != value)
                    {
                        value.ItemsSource ??= old.ItemsSource;
                        value.ItemTemplateId = value.ItemTemplateId != 0 ? value.ItemTemplateId : old.ItemTemplateId;
                        value.ItemClick ??= old.ItemClick;
                    }
                    SetAdapter(value);
                }
            }
        }

        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            set
            {
                lock (gate)
                {
                    Adapter.ItemsSource = value;
                }
            }
        }

        public ICommand ItemClick
        {
            get => Adapter?.ItemClick;
            set => Adapter.ItemClick = value;
        }
    }

    public class MvxRecyclerAdapter : AxRecyclerView.Adapter
    {
        IEnumerable itemsSource;

        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext) => BindingContext = bindingContext;

        public IMvxAndroidBindingContext BindingContext { get; }
        public int ItemTemplateId { get; set; }
        public ICommand ItemClick { get; set; }

        // An INotifyCollectionChanged source redraws the rows on each change.
        public virtual IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (itemsSource is INotifyCollectionChanged before)
                {
                    before.CollectionChanged -= OnCollectionChanged;
                }
                itemsSource = value;
                if (value is INotifyCollectionChanged after)
                {
                    after.CollectionChanged += OnCollectionChanged;
                }
                NotifyDataSetChanged();
            }
        }

        public override int ItemCount => itemsSource switch
        {
            null => 0,
            ICollection collection => collection.Count,
            _ => itemsSource.Cast<object>().Count()
        };

        public virtual object GetItem(int position) => itemsSource is IList list ? list[position] : itemsSource.Cast<object>().ElementAt(position);

        public override AxRecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            return new MvxRecyclerViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext);
        }

        public override void OnBindViewHolder(AxRecyclerView.ViewHolder holder, int position)
        {
            if (holder is MvxRecyclerViewHolder row)
            {
                row.Owner = this;
                row.DataContext = GetItem(position);
            }
        }

        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext) => ItemTemplateId != 0
            ? bindingContext.BindingInflate(ItemTemplateId, parent, false)
            : throw new InvalidOperationException("MvxRecyclerAdapter has no item template: set local:MvxItemTemplate=\"@layout/...\" on the MvxRecyclerView.");

        /// <summary>
        /// Every change, whatever its action, redraws all rows in this stub, unlike MvvmCross's
        /// adapter, which passes Android the matching insert, remove, move or change notice for
        /// just the items that changed.
        /// </summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();
    }

    // Setting DataContext (re)binds the row's MvxBind attributes to the item; a click on the row runs the adapter's ItemClick with the item.
    public class MvxRecyclerViewHolder : AxRecyclerView.ViewHolder
    {
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView)
        {
            BindingContext = context;
            itemView.Click += (s, e) =>
            {
                var item = DataContext;
                if (Owner?.ItemClick?.CanExecute(item) == true)
                {
                    Owner.ItemClick.Execute(item);
                }
            };
        }

        public IMvxAndroidBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        internal MvxRecyclerAdapter Owner { get; set; }
    }
}
