// Stand-in for OxyPlot.Xamarin.Android 2.0: PlotView updates and renders its PlotModel (OxyPlot.Core's SVG renderer, PDF text measurer) and drives the touch controller.
using System.IO;
using System.Threading;
using Android.Content;
using Android.Util;
using Android.Views;

namespace OxyPlot.Xamarin.Android
{
    public class PlotView : View, IPlotView
    {
        static readonly PdfRenderContext measurer = new PdfRenderContext(100, 100, OxyColors.White);
        readonly SynchronizationContext ui = SynchronizationContext.Current;
        PlotModel model;
        IPlotController defaultController;
        ScreenPoint[] previousTouchPoints;
        bool pending, rendering, echoPass, echoWanted, updateDataFlag;

        public PlotView(Context context) : base(context) { }
        public PlotView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public PlotModel Model
        {
            get => model;
            set
            {
                if (model == value) return;
                if (model != null) ((IPlotModel)model).AttachPlotView(null);
                model = value;
                if (value != null) ((IPlotModel)value).AttachPlotView(this);
                InvalidatePlot();
            }
        }

        public IPlotController Controller { get; set; }
        // OxyPlot 2.0's default controller binds touch to its tracker only; the stand-in pans and zooms on touch, as the
        // Xamarin.Android PlotView the app was written for does.
        public IPlotController ActualController => Controller ?? (defaultController ??= TouchPanZoomController());
        static PlotController TouchPanZoomController() { var c = new PlotController(); c.BindTouchDown(PlotCommands.PanZoomByTouch); return c; }
        public PlotModel ActualModel => model;
        Model IView.ActualModel => model;
        IController IView.ActualController => ActualController;
        public OxyRect ClientArea => new OxyRect(0, 0, PlotWidth, PlotHeight);
        // View pixels per plot unit, as on Android: the model is laid out in dp.
        double Scale => Context.Resources.DisplayMetrics.Density;
        double PlotWidth => (Width > 0 ? Width : 1080) / Scale;
        double PlotHeight => (Height > 0 ? Height : 800) / Scale;

        // Deferred as View.Invalidate is: one update+render pass on the UI thread. An invalidation raised while
        // rendering (e.g. from PlotModel.Updated) gets one more pass; one raised in that pass is dropped, where
        // Android would keep redrawing.
        public void InvalidatePlot(bool updateData = true)
        {
            lock (this) updateDataFlag |= updateData;
            if (rendering) { if (!echoPass) echoWanted = true; return; }
            Schedule(false);
        }

        void Schedule(bool echo)
        {
            if (pending) return;
            pending = true;
            if (ui == null) Draw(echo); else ui.Post(_ => Draw(echo), null);
        }

        void Draw(bool echo)
        {
            pending = false;
            if (model == null) return;
            bool update;
            lock (this) { update = updateDataFlag; updateDataFlag = false; }
            rendering = true; echoPass = echo; echoWanted = false;
            try
            {
                ((IPlotModel)model).Update(update);
                Render(Stream.Null);
            }
            finally { rendering = false; }
            if (echoWanted) Schedule(true);
        }

        void Render(Stream s)
        {
            double w = PlotWidth, h = PlotHeight;
            using (var rc = new SvgRenderContext(s, w, h, true, measurer, model.Background, false))
            {
                ((IPlotModel)model).Render(rc, w, h);
                rc.Complete();
                rc.Flush();
            }
        }

        // Host: the device's `svg` command; the model as last updated, rendered at the view's size.
        public void SaveSvg(string path)
        {
            using (var f = File.Create(path)) if (model != null) Render(f);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            var handled = base.OnTouchEvent(e);
            if (handled || model == null) return handled;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    handled = ActualController.HandleTouchStarted(this, e.ToTouchEventArgs(Scale));
                    previousTouchPoints = e.GetTouchPoints(Scale);
                    return handled;
                case MotionEventActions.Move:
                    var current = e.GetTouchPoints(Scale);
                    handled = ActualController.HandleTouchDelta(this, new OxyTouchEventArgs(current, previousTouchPoints ?? current));
                    previousTouchPoints = current;
                    return handled;
                case MotionEventActions.Pointer2Down:
                case MotionEventActions.Pointer2Up:
                    previousTouchPoints = e.GetTouchPoints(Scale);
                    return true;
                case MotionEventActions.Up:
                    return ActualController.HandleTouchCompleted(this, e.ToTouchEventArgs(Scale));
            }
            return false;
        }

        public void HideTracker() { }
        public void ShowTracker(TrackerHitResult trackerHitResult) { }
        public void SetClipboardText(string text) { }
        public void SetCursorType(CursorType cursorType) { }
        public void HideZoomRectangle() { }
        public void ShowZoomRectangle(OxyRect rectangle) { }
    }

    public static class ExtensionMethods
    {
        public static OxyTouchEventArgs ToTouchEventArgs(this MotionEvent e, double scale) =>
            new OxyTouchEventArgs { Position = new ScreenPoint(e.GetX(0) / scale, e.GetY(0) / scale), DeltaTranslation = new ScreenVector(0, 0), DeltaScale = new ScreenVector(1, 1) };

        public static ScreenPoint[] GetTouchPoints(this MotionEvent e, double scale)
        {
            var r = new ScreenPoint[e.PointerCount];
            for (int i = 0; i < r.Length; i++) r[i] = new ScreenPoint(e.GetX(i) / scale, e.GetY(i) / scale);
            return r;
        }
    }
}
