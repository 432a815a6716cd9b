/*
 * Turns the view model's leave requests into list rows. OnCreateViewHolder builds a
 * LeavesRequestsViewHolder and wires its cancel label to CancelRequestCommand. OnBindViewHolder
 * fills the row from its item and runs the view model's LoadCommand when the last row is bound.
 */
using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.ViewModels.Employee;
using Android.Graphics;
using Android.Widget;
using AndroidX.Core.Content;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    public class LeavesRequestAdapter : MvxRecyclerAdapter
    {
        private LeavesRequestViewModel _vm;
        private Activity _activity;
        public LeavesRequestAdapter(IMvxAndroidBindingContext bindingcontext, LeavesRequestViewModel vm, Activity activity) : base(bindingcontext)
        {
            _vm = vm;
            _activity = activity;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var viewHolder = new LeavesRequestsViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext, _vm, _activity);
            
            viewHolder._txtCancel.Click += delegate 
            {
                // A row being removed or rebound has no position, and its tap does nothing.
                if (viewHolder.AdapterPosition != RecyclerView.NoPosition)
                {
                    // The request is taken from LeaveRequests by position, so that list must hold
                    // the same items in the same order as the adapter's source.
                    _vm.CancelRequestCommand.Execute(_vm.LeaveRequests[viewHolder.AdapterPosition]);
                }
            };
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
            var leavesRequestsViewHolder = holder as LeavesRequestsViewHolder;
            var request = (LeaveRequestDto)GetItem(position);
            // Setting DataContext points the row's MvvmCross bindings at this request.
            leavesRequestsViewHolder.DataContext = request;
            leavesRequestsViewHolder.ConfigureViewHolder(request);

            // With 20 requests, binding position 19 runs LoadCommand, and it runs again each time
            // that last row is rebound, such as after scrolling away and back.
            if (_vm != null && _vm.LeaveRequests.Count - 1 == position)
            {
                _vm.LoadCommand.Execute(null);
            }
        }
    }
}
