/*
 * An Android button that carries an extra string Value beside its visible text.
 */
using Android.Content;
using Android.Widget;

namespace MelneTix.Droid.Controls.Common
{
    public class PracticeButton : Button
    {
        public string Value { get; set; }

        public PracticeButton(Context context) : base(context)
        {
           
        }
    }
}
