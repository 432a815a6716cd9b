/*
 * An ImageView subclass with the four usual Android view constructors, each passing straight to
 * the base. They cover creation from code, XML inflation with and without a style attribute, and
 * the JNI handle form that Xamarin.Android uses to wrap existing Java objects.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace MelneTix.Droid.Controls.Common
{
    public class PracticeImageView : ImageView
    {
        public PracticeImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public PracticeImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PracticeImageView(Context context) : base(context)
        {
        }

        public PracticeImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        void Init()
        {

        }
    }

}
