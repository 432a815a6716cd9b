/*
 * Declares the handler signature for action bar drawer change events.
 */
using Android.Runtime;

namespace MelneTix.Droid.Views.Common
{
    public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);

     
}
