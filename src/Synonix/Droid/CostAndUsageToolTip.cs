/*
 * Shows a popup tooltip over a chart or view and hides it again after four seconds. ShowToolTip
 * measures the inflated content, lets SetPositionAndText choose the screen position and text, and
 * then opens the window, while a Handler posts the delayed dismiss. The PopupWindow is static, so
 * the nested handler can reach it, and each new instance replaces the window every other instance
 * uses.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using static OxyPlot.Series.PieSeries;
using Point = Android.Graphics.Point;
using Rect = Android.Graphics.Rect;
using OxyPlot;

namespace Synonix.Droid
{
    public class CostAndUsageToolTip
    {
        private const int MSG_DISMISS_TOOLTIP = 100;

        public static PopupWindow tipWindow;
        private View contentView;
        private LayoutInflater inflater;
        private int position_x, position_y;
        private int contentViewHeight;
        private int contentViewWidth;
        private Rect anchorRect;
        private TextView toolTipTextView;

        /// <summary>
        /// The handler is created with the instance, so its messages run on the thread that built
        /// it and close whatever window tipWindow holds at that moment.
        /// </summary>
        TooltipHandler handler = new TooltipHandler();

        public CostAndUsageToolTip(Context ctx)
        {
            tipWindow = new PopupWindow(ctx);
            inflater = (LayoutInflater)ctx.GetSystemService(Context.LayoutInflaterService);
            contentView = inflater.Inflate(Resource.Layout.CostAndUsageToolTip, null);
            toolTipTextView = (TextView)contentView.FindViewById(Resource.Id.tv_tool_tip);
        }

        public void ShowToolTip(View anchor, ScreenPoint sp, string text = "")
        {
            tipWindow.Touchable = true;
            tipWindow.Height = ViewGroup.LayoutParams.WrapContent;
            tipWindow.Width = ViewGroup.LayoutParams.WrapContent;

            tipWindow.SetBackgroundDrawable(new Android.Graphics.Drawables.BitmapDrawable());
            tipWindow.ContentView = contentView;

            int[] location = new int[2];
            anchor.GetLocationOnScreen(location);

            // The measured size is kept so the position can put the popup's bottom edge at the
            // target point.
            contentView.Measure(tipWindow.Width, tipWindow.Height);

            contentViewHeight = contentView.MeasuredHeight;
            contentViewWidth = contentView.MeasuredWidth;

            tipWindow.OutsideTouchable = true;
            tipWindow.Focusable = true;

            SetPositionAndText(anchor, sp, text);
            tipWindow.ShowAtLocation(anchor, GravityFlags.NoGravity, position_x, position_y);

            // After 4000 ms the handler closes the window if it is still showing.
            handler.SendEmptyMessageDelayed(MSG_DISMISS_TOOLTIP, 4000);
        }

        void SetPositionAndText(View anchor, ScreenPoint sp, string text)
        {
            int[] location = new int[2];
            anchor.GetLocationOnScreen(location);

            anchorRect = new Rect(location[0], location[1], location[0]
                + anchor.Width, location[1] + anchor.Height);

            // With text, the popup goes at the chart point: x = sp.X, and y = sp.Y plus the
            // anchor's top minus the popup height. For example, anchor top 200, sp (40, 30) and
            // height 50 give (40, 180).
            if (!text.Equals(""))
            {
                position_x = (int)sp.X;
                position_y = (int)sp.Y + location[1] - contentViewHeight; ;
                toolTipTextView.Text = text;

                // A window that is still showing is closed so the show call that follows opens it
                // at the new point.
                tipWindow.Dismiss();

                return;
            }
            // Without text, the popup is centered above the anchor and shows its Hint, so the
            // anchor must then be a TextView. For example, anchor left 100, top 200, width 300 and
            // a 120 by 50 popup give (190, 150).
            position_x = anchorRect.CenterX() - contentViewWidth / 2;
            position_y = anchorRect.Top - contentViewHeight;
            toolTipTextView.Text = ((TextView)anchor).Hint;
        }

        bool IsTooltipShown()
        {
            if (tipWindow != null && tipWindow.IsShowing)
            {
                return true;
            }
            return false;
        }

        public void DismissTooltip()
        {
            if (tipWindow != null && tipWindow.IsShowing)
            {
                tipWindow.Dismiss();
            }
        }

        class TooltipHandler : Handler
        {
            public override void HandleMessage(Message msg)
            {
                if (msg.What == MSG_DISMISS_TOOLTIP)
                {
                    if (tipWindow != null && tipWindow.IsShowing)
                    {
                        tipWindow.Dismiss();
                    }
                }
            }
        }
    }
}
