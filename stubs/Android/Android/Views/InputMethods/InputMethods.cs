// Stand-in for Android.Views.InputMethods: the soft keyboard (no keyboard on this host) and IME actions.
using Android.OS;

namespace Android.Views.InputMethods
{
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }
    [System.Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    [System.Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }

    public partial class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
    }
}

namespace Android.OS { public interface IBinder : Android.Runtime.IJavaObject { } }
