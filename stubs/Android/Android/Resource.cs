// Stand-in for the framework's Android.Resource ids (android.R) and the simple layouts the app inflates from it.
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Attribute { public const int ActionBarSize = 16843499, AlertDialogIcon = 16843605; }
        public sealed partial class Id { public const int Content = 16908290, Text1 = 16908308; }
        public sealed partial class Layout { public const int SimpleSpinnerItem = 17367048, SimpleSpinnerDropDownItem = 17367049, SimpleDropDownItem1Line = 17367050; }
        public sealed partial class String { public const int Cancel = 17039360, Ok = 17039370; }

        internal static string FrameworkString(int id) => id == String.Ok ? "OK" : id == String.Cancel ? "Cancel" : null;

        // each of these layouts is a single TextView with id android:id/text1
        internal static View FrameworkLayout(Context ctx, int layout, ViewGroup root, bool attach)
        {
            var t = new TextView(ctx) { Id = Id.Text1 };
            t.SetSingleLine(true);
            t.LayoutParameters = root?.GenerateLayoutParams((ViewGroup.LayoutParams)new ViewGroup.LayoutParams(-1, -2)) ?? new ViewGroup.LayoutParams(-1, -2);
            if (root != null && attach) { root.AddView(t); return root; }
            return t;
        }
    }
}
