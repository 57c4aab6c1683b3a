// Stand-in for the android-segmented binding (Info.Hoang8f.Android.Segmented): SegmentedGroup is a RadioGroup.
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Info.Hoang8f.Android.Segmented
{
    [Register("info/hoang8f/android/segmented/SegmentedGroup")]
    public class SegmentedGroup : RadioGroup
    {
        public SegmentedGroup(Context context) : base(context) { }
        public SegmentedGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

// Only imported by the app.
namespace AndroidSegmentedControl { internal static class NamespaceAnchor { } }
