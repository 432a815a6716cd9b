/*
 * Holds one list entry: a value of type T1, display text of type T2, and selected and enabled
 * flags, starting enabled and unselected.
 */
namespace MelneTix.Droid.Controls.Common
{
    public class ListItem<T1, T2>
    {
        public ListItem()
        {
            Enabled = true;
        }
        public T1 Value { get; set; }
        public T2 Text { get; set; }
        public bool Selected { get; set; }
        public bool Enabled { get; set; }
    }
}
