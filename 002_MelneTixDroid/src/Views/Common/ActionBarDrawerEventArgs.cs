/*
 * Carries a drawer view, its slide offset and a new state number as the data for drawer-related
 * events.
 */
using System;
using Android.Views;

namespace MelneTix.Droid.Views.Common
{
    public class ActionBarDrawerEventArgs : EventArgs
    {
        public View DrawerView
        {
            get;
            set;
        }

        public float SlideOffset
        {
            get;
            set;
        }

        public Int32 NewState
        {
            get;
            set;
        }
    }
}
