// Stand-in for Android.Graphics.Drawables: drawables keep their colour or resource id; nothing is drawn.
using Android.Graphics;

namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable : Java.Lang.Object
    {
        internal int ResourceId;
    }

    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public partial class BitmapDrawable : Drawable
    {
        public BitmapDrawable() { }
    }

    public partial class GradientDrawable : Drawable
    {
        public Color? Color { get; private set; }
        public void SetColor(int argb) => Color = new Color(argb);
        public void SetStroke(int width, Color color) { }
        public void SetCornerRadius(float radius) { }
        public void SetCornerRadii(float[] radii) { }
    }
}

namespace Android.Graphics.Drawables.Shapes { internal static class NamespaceAnchor { } }

