/*
 * Binds the static ApplianceListFragment.appliances list to list rows, and the indexer, Count and
 * GetItemId all read that list directly. Each row gets a rounded icon button labelled by the
 * appliance's category and a title taken from its custom label. The row's position is written into
 * the Tag of the row and of both buttons. View_Click reads that Tag back and opens an
 * ApplianceDetailsFragment dialog for the appliance at that index. Changes to the list reach the
 * screen only when the adapter is notified or redrawn.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Util;
using com.synonix.shared;

namespace Synonix.Droid
{
    public class ApplianceListAdapter : Android.Widget.BaseAdapter<ApplianceDetails>
    {
        readonly Activity activity;

        public ApplianceListAdapter (Activity activity)
        {
            this.activity = activity;
        }

        public override ApplianceDetails this [int position] {
            get { return ApplianceListFragment.appliances [position]; }
        }

        public override int Count {
            get { return ApplianceListFragment.appliances.Count; }
        }

        public override long GetItemId (int position)
        {
            // The item id is the appliance's applianceId, not its position.
            return ApplianceListFragment.appliances [position].applianceId;
        }

        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as it is, so every property below is set again to overwrite
            // what a previous position left behind.
            View view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.ApplianceList_RowItem, parent, false);
            view.Tag = position; // Will be needed when detailsView open
            AwesomeRadioButton iconRow = view.FindViewById<AwesomeRadioButton> (Resource.Id.applianceIconRow);
            TextView txtTitle = view.FindViewById<TextView>(Resource.Id.applianceTitleRow);
            AwesomeRadioButton moreInfoButton = view.FindViewById<AwesomeRadioButton> (Resource.Id.moreInfoButton);
            // The tags are reset on every call because a recycled row may have shown another
            // position, and View_Click depends on them being current.
            iconRow.Tag = moreInfoButton.Tag = position;
            float borderwidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, activity.Resources.DisplayMetrics);
            float radius = TypedValue.ApplyDimension (ComplexUnitType.Dip, 5, activity.Resources.DisplayMetrics);
            GradientDrawable buttonShape = new GradientDrawable();
            buttonShape.SetStroke ((int) borderwidth, Color.Transparent);
            // Eight equal radii of 5 dip round all four corners of the shared shape used by both
            // buttons.
            float[] cornerRadii = new float[] { radius, radius, radius, radius, radius, radius, radius, radius};
            buttonShape.SetCornerRadii(cornerRadii);
            iconRow.Background = buttonShape;
            moreInfoButton.Background = buttonShape;

            // The icon token comes from the category name. For example, category "OVEN" gives
            // "{disco_OVEN}".
            iconRow.SetBootstrapText (
                IconResolver.ResolveMarkdown (activity, "{disco_" + ApplianceListFragment.appliances [position].category.category+"}")
            );

            txtTitle.Text = ApplianceListFragment.appliances [position].customLabel;

            // Both icon sides are set to 60 dip. The cast assumes the icon sits inside a
            // LinearLayout.
            Android.Widget.LinearLayout.LayoutParams Param = (Android.Widget.LinearLayout.LayoutParams)iconRow.LayoutParameters;
            Param.Height = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 60, activity.Resources.DisplayMetrics);;
            Param.Width = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 60, activity.Resources.DisplayMetrics);;
            iconRow.LayoutParameters = Param;

            // Click handlers are hooked up only the first time a view is set up. Hooking Click
            // sets a listener, so a recycled view already reports listeners and does not gain
            // duplicates. The grey text colour is likewise applied only on that first setup.
            if (!view.HasOnClickListeners) {
                view.Click += View_Click;
            }

            if (!iconRow.HasOnClickListeners) {
                iconRow.SetTextColor (Android.Graphics.Color.Gray);
                iconRow.Click += View_Click;
             }

            if (!moreInfoButton.HasOnClickListeners) {
                moreInfoButton.SetTextColor(Android.Graphics.Color.Gray);
                moreInfoButton.Click += View_Click;
            }

            ViewGroup.LayoutParams layoutParams = view.LayoutParameters;
            // The whole row is given a fixed height of 75 dip.
            layoutParams.Height = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 75, activity.Resources.DisplayMetrics);;
            view.LayoutParameters = layoutParams;
            return view;
        }

        /// <summary>
        /// The sender is whichever of the three views was clicked. Its Tag holds the boxed position
        /// set in GetView and is unboxed to index the shared list.
        /// </summary>
        void View_Click(object sender, EventArgs e)
        {
            FragmentTransaction transaction = activity.FragmentManager.BeginTransaction();
            ApplianceDetailsFragment fragment = new ApplianceDetailsFragment(activity.BaseContext, ApplianceListFragment.appliances[(int)((View)sender).Tag]);
            fragment.Show(transaction, "Dialog Fragment");
        }    

    }
}
