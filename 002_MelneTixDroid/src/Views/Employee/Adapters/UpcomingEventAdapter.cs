/*
 * Lists upcoming calendar items in a RecyclerView. The adapter creates a
 * CalendarEventsItemViewHolder per row. After the base bind sets the row's DataContext, it calls
 * Configure, which reads that CalendarItemDto. Configure applies the bold font and, based on the
 * item type, a label and a marker tint color.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Utilities;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    /// <summary>
    /// Has no click handling; it only creates holders and configures them after binding.
    /// </summary>
    public class UpcomingEventAdapter : MvxRecyclerAdapter
    {
        CalendarViewModel _vm;
        Activity _activity;

        public UpcomingEventAdapter(IMvxAndroidBindingContext bindingContext, CalendarViewModel vm, Activity activity) : base(bindingContext)
        {
            _vm = vm;
            _activity = activity;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            return new CalendarEventsItemViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext, _vm, _activity);
        }

        /// <summary>
        /// Configure reads DataContext, so it must run after the base bind has set it.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            var vh = holder as CalendarEventsItemViewHolder;
            vh.Configure();
        }
    }

    public class CalendarEventsItemViewHolder : MvxRecyclerViewHolder
    {
        CalendarViewModel _vm;
        Activity _activity;
        /// <summary>
        /// Although it is a TextView, only its background tint is set, which serves as the colored
        /// type marker.
        /// </summary>
        TextView _ivEventType;
        TextView _txtEventDay, _txtEventName, _txtEventDesc, _txtEventTime;

        public CalendarEventsItemViewHolder(View itemView, IMvxAndroidBindingContext context, CalendarViewModel vm, Activity activity) : base(itemView, context)
        {
            _vm = vm;
            _activity = activity;
            _ivEventType = itemView.FindViewById<TextView>(Resource.Id.ivEventType);
            _txtEventDay = itemView.FindViewById<TextView>(Resource.Id.txtEventDay);
            _txtEventName = itemView.FindViewById<TextView>(Resource.Id.txtEventName);
            _txtEventTime = itemView.FindViewById<TextView>(Resource.Id.txtEventTime);
        }

        /// <summary>
        /// The cast throws if the DataContext is not a CalendarItemDto. Holiday gets green,
        /// optional leave gets orange, and event gets red. Any other type leaves the label and tint
        /// from the row's previous binding.
        /// </summary>
        public void Configure()
        {
            var item = (CalendarItemDto)DataContext;
            _txtEventDay.Typeface = Helper.GetCustomBoldFont();
            _txtEventName.Typeface = Helper.GetCustomBoldFont();
            if(item.Type == CalendarItemType.Holiday)
            {
                _txtEventTime.Text = "Holiday";
                _ivEventType.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorGreen);
            }
            else if(item.Type == CalendarItemType.OptionalLeave)
            {
                _txtEventTime.Text = "Optional Holiday";
                _ivEventType.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorOrange);
            }
            else if (item.Type == CalendarItemType.Event)
            {
                _txtEventTime.Text = "Event";
                _ivEventType.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorRed);
            }
        }
    }
}
