// Stand-in for MvvmCross's MvxSpinner (not served here): a spinner over ItemsSource whose choice is SelectedItem.
using System.Collections;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    // Each item shows as a row with its text; a tap on a row (or SetSelection) chooses it, and a bound SelectedItem follows.
    public class MvxSpinner(Context context, IAttributeSet attrs = null) : Spinner(context, attrs)
    {
        IEnumerable itemsSource;
        object selectedItem;

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                RemoveAllViews();
                var items = value?.Cast<object>().ToList();
                for (var i = 0; i < (items?.Count ?? 0); i++)
                {
                    var position = i;
                    var row = new TextView(Context) { Text = items[i]?.ToString() };
                    row.Click += (s, e) => SetSelection(position);
                    AddView(row);
                }
            }
        }

        public object SelectedItem
        {
            get => selectedItem;
            set => selectedItem = value;
        }

        public new void SetSelection(int position)
        {
            selectedItem = itemsSource?.Cast<object>().ElementAtOrDefault(position);
            base.SetSelection(position);
        }
    }
}
