using System.Windows.Input;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    /// <summary>
    /// Rows bound to their items whose buttons run a command of the screen's view model with the
    /// row's item, as a task's done box or a team request's approve and reject.
    /// </summary>
    public class RowCommandsAdapter : MvxRecyclerAdapter
    {
        private readonly (int ViewId, ICommand Command)[] _commands;

        public RowCommandsAdapter(IMvxAndroidBindingContext bindingcontext, params (int ViewId, ICommand Command)[] commands) : base(bindingcontext)
        {
            _commands = commands;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var viewHolder = (MvxRecyclerViewHolder)base.OnCreateViewHolder(parent, viewType);
            // Subscribed once per holder; the item is the one the row shows when it is clicked.
            foreach (var (viewId, command) in _commands)
            {
                viewHolder.ItemView.FindViewById(viewId).Click += (s, e) => command.Execute(viewHolder.DataContext);
            }
            return viewHolder;
        }
    }
}
