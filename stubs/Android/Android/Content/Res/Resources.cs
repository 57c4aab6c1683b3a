// Stand-in for Android.Content.Res: the app's Resources/values, a phone's display metrics and configuration, styled attributes.
using System;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Util;

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public partial class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o) { FontScale = o.FontScale; Orientation = o.Orientation; }
        public float FontScale { get; set; } = 1f;
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    public partial class Resources : Java.Lang.Object
    {
        internal static Resources Instance = new Resources();
        internal static void Reset() { Instance = new Resources(); }
        readonly DisplayMetrics metrics = DisplayMetrics.Phone.Copy();
        readonly Configuration config = new Configuration();
        public DisplayMetrics DisplayMetrics => metrics;
        public Configuration Configuration => config;
        public string GetString(int id) => Android.Resource.FrameworkString(id) ?? ResTable.Value("string", id);
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => Java.Lang.JavaFormat.Format(GetString(id), formatArgs);
        public Color GetColor(int id) => new Color(ResTable.Color(ResTable.Value("color", id)));
        public float GetDimension(int id) => ResTable.Dimension(ResTable.Value("dimen", id));
        public Drawable GetDrawable(int id) => ResTable.Name("color", id) != null ? new ColorDrawable(GetColor(id)) : (Drawable)new BitmapDrawable { ResourceId = id };
        public void UpdateConfiguration(Configuration config, DisplayMetrics dm)
        {
            if (config != null) { this.config.FontScale = config.FontScale; this.config.Orientation = config.Orientation; }
            // dm is ignored, and only font scale and orientation are copied. Android applies the
            // passed metrics and the whole configuration.
            metrics.ScaledDensity = metrics.Density * this.config.FontScale;
        }

        public partial class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        public sealed partial class Theme : Java.Lang.Object
        {
            internal static readonly Theme Instance = new Theme();
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                // Only actionBarSize resolves, to a fixed 56dp. Android resolves any attribute the
                // theme defines.
                if (resid != Android.Resource.Attribute.ActionBarSize) return false;
                outValue.Type = DataType.Dimension;
                outValue.Data = TypedValue.DimensionData(56f, ComplexUnitType.Dip);
                return true;
            }
        }
    }

    public partial class TypedArray : Java.Lang.Object
    {
        readonly string[] values;
        TypedArray(string[] v) { values = v; }
        // The styleable holds attr ids; each is mapped back to its attribute name and read from the XML element.
        internal static TypedArray From(IAttributeSet set, int[] attrs)
        {
            var x = set as XmlAttributeSet;
            return new TypedArray(attrs.Select(id =>
            {
                var name = ResTable.Name("attr", id);
                if (name == null || x == null) return null;
                if (name.StartsWith("android:")) name = name.Substring(8);
                var lname = name.Replace("_", "");
                return x.X.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase) || string.Equals(a.Name.LocalName, lname, StringComparison.OrdinalIgnoreCase))?.Value;
            }).ToArray());
        }
        public string GetString(int index) => values[index] == null ? null : ResTable.Resolve(values[index]);
        public void Recycle() { }
    }
}
