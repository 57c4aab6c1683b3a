// Stand-in for Xamarin.Android.Support.Compat (Android.Support.V4.Content): ContextCompat reads colours and drawables from the resources.
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id).ToArgb();
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }
}
