// Stand-in for Android.Util: a phone's DisplayMetrics (1080 x 1920 px, density 3), TypedValue units, IAttributeSet and Log (the device log).
using System;

namespace Android.Util
{
    public interface IAttributeSet : Android.Runtime.IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string @namespace, string name);
    }

    public partial class DisplayMetrics : Java.Lang.Object
    {
        internal static readonly DisplayMetrics Phone = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f, ScaledDensity = 3f, Xdpi = 480f };
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public float Xdpi { get; set; }
        internal DisplayMetrics Copy() { var m = new DisplayMetrics(); m.SetTo(this); return m; }
        public void SetTo(DisplayMetrics o) { WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Density = o.Density; ScaledDensity = o.ScaledDensity; Xdpi = o.Xdpi; }
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }
    public enum DataType { Null = 0, Reference = 1, String = 3, Float = 4, Dimension = 5, IntDec = 16 }

    public partial class TypedValue : Java.Lang.Object
    {
        public DataType Type { get; set; }
        public int Data { get; set; }
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Px => value,
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            ComplexUnitType.Pt => value * metrics.Xdpi / 72f,
            ComplexUnitType.In => value * metrics.Xdpi,
            _ => value * metrics.Xdpi / 25.4f
        };
        // complex dimension data: value in the upper 24 bits (as an integer here), unit in the low 4 bits
        internal static int DimensionData(float value, ComplexUnitType unit) => ((int)value << 8) | (int)unit;
        public static float ComplexToDimension(int data, DisplayMetrics metrics) => ApplyDimension((ComplexUnitType)(data & 0xf), data >> 8, metrics);
        public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics)
        {
            var f = ComplexToDimension(data, metrics);
            var r = (int)(f >= 0 ? f + 0.5f : f - 0.5f);
            return r != 0 ? r : f == 0 ? 0 : f > 0 ? 1 : -1;
        }
    }

    public static partial class Log
    {
        static int Write(string level, string tag, string msg) { Host.Host.AddLog(level + "/" + tag + ": " + msg); return 0; }
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
    }
}
