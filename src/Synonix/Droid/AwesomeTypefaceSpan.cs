/*
 * TypefaceSpan that applies a given Typeface object rather than a font family name. It sets that
 * typeface both when drawing and when measuring, so the measured text matches the drawn text.
 */
using Android.Graphics;
using Android.OS;
using Android.Text;

namespace Synonix.Droid
{
    public class AwesomeTypefaceSpan : Android.Text.Style.TypefaceSpan
    {
        private readonly Typeface _typeface;

        public AwesomeTypefaceSpan (System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public AwesomeTypefaceSpan (Parcel parcel) : base (parcel)
        {
        }

        /// <summary>
        /// The base span gets an empty family name; only _typeface takes effect, because both
        /// overrides use it.
        /// </summary>
        public AwesomeTypefaceSpan (Typeface typeface) : base (string.Empty)
        {
            _typeface = typeface;
        }

        public override void UpdateDrawState (TextPaint ds)
        {
            ds.SetTypeface (_typeface);
        }

        public override void UpdateMeasureState (TextPaint paint)
        {
            paint.SetTypeface (_typeface);
        }
    }
}
