/*
 * An Android image button that carries an extra string Value set by its creator.
 */
using Android.Content;
using Android.Widget;

namespace MelneTix.Droid.Controls.Common
{
    public class PracticeImageButton : ImageButton
    {
        public PracticeImageButton(Context context) : base(context)
        {

        }

        public string Value { get; set; }

    }
}
