// Stand-in for the CircularProgressIndicator binding (AntonKozyriatskyi.CircularProgressIndicatorLib): keeps progress, max, colours and the text it shows.
using System.Globalization;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AntonKozyriatskyi.CircularProgressIndicatorLib
{
    public enum DirectionTypes { Clockwise = 0, Counterclockwise = 1 }

    [Register("antonkozyriatskyi/circularprogressindicator/CircularProgressIndicator")]
    public class CircularProgressIndicator : View
    {
        public CircularProgressIndicator(Context context) : base(context) { }
        public CircularProgressIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public DirectionTypes Direction { get; set; }
        public int ProgressColor { get; set; }
        public int DotColor { get; set; }
        public int TextColor { get; set; }
        public double MaxProgress { get; set; } = 100;
        public double Progress { get; private set; }
        // The library's default text adapter shows the progress as a whole number.
        public string ProgressText => ((int)Progress).ToString(CultureInfo.InvariantCulture);
        public void SetCurrentProgress(double current) { Progress = current > MaxProgress ? MaxProgress : current; Invalidate(); }
    }
}
