/*
 * Builds regularization-request rows. Each new RegularizationRequestsViewHolder gets a click
 * handler on its cancel label that runs CancelRequestCommand. Each bind fills the row from its
 * RegularizationRequestDto and runs LoadCommand when it is the last row.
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
    public class RegularizationRequestAdapter : MvxRecyclerAdapter
    {
        private RegularizationRequestViewModel _vm;
        private Activity _activity;
        public RegularizationRequestAdapter(IMvxAndroidBindingContext bindingcontext, RegularizationRequestViewModel vm, Activity activity) : base(bindingcontext)
        {
            _vm = vm;
            _activity = activity;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            // The holder receives the view model and the activity; the activity supplies the
            // colour resources for the status tint.
            var viewHolder = new RegularizationRequestsViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext, _vm, _activity);
            
            viewHolder._txtCancel.Click += delegate 
            {
                // The position is read at tap time, so the view model's list must still match the
                // adapter's rows; a row being removed or laid out has none, and its tap does nothing.
                if (viewHolder.AdapterPosition != RecyclerView.NoPosition)
                {
                    // The command receives the request DTO itself, not its position.
                    _vm.CancelRequestCommand.Execute(_vm.RegularizationRequests[viewHolder.AdapterPosition]);
                }
            };
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
            var regularizationRequestsViewHolder = holder as RegularizationRequestsViewHolder;
            var request = (RegularizationRequestDto)GetItem(position);
            // DataContext points the row's MvvmCross bindings at this request.
            regularizationRequestsViewHolder.DataContext = request;
            regularizationRequestsViewHolder.ConfigureViewHolder(request);

            // Binding the final position, for example index 14 of 15 requests, runs LoadCommand,
            // and it runs again on every rebind of that row. A null view model skips this step.
            if (_vm != null && _vm.RegularizationRequests.Count - 1 == position)
            {
                _vm.LoadCommand.Execute(null);
            }
        }
    }
}
