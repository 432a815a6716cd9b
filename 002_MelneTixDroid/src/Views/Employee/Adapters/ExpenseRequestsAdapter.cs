using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MelneTix.Core.Expense.Dto;
using MelneTix.Core.ViewModels.Employee.Expense;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    /// <summary>
    /// Recycler adapter for the user's own expense requests; it allows cancelling and loads more as
    /// the list is scrolled.
    /// </summary>
    public class ExpenseRequestsAdapter : MvxRecyclerAdapter
    {
        private ExpenseRequestsViewModel _vm;
        private Activity _activity;

        public ExpenseRequestsAdapter(IMvxAndroidBindingContext bindingcontext, ExpenseRequestsViewModel vm, Activity activity) : base(bindingcontext)
        {
            _vm = vm;
            _activity = activity;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var viewHolder = new ExpenseRequestViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext, _vm, _activity);
            viewHolder._txtCancel.Click += delegate
            {
                // A row being removed or rebound has no position, and its tap does nothing.
                if (viewHolder.AdapterPosition != RecyclerView.NoPosition)
                {
                    _vm.CancelRequestCommand.Execute(_vm.Requests[viewHolder.AdapterPosition]);
                }
            };
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
            var viewHolder = (ExpenseRequestViewHolder)holder;
            var request = (ExpenseRequestDto)GetItem(position);
            viewHolder.ConfigureViewHolder(request);

            // Binding the last row asks the view model for the next page; after the last page it
            // returns at once.
            if (_vm.Requests.Count - 1 == position)
            {
                _vm.LoadCommand.Execute(null);
            }
        }
    }
}
