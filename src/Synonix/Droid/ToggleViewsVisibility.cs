/*
 * Shows or hides the main screen's chart, cost and disaggregation sections based on GlobalState's
 * selected time span and tab. It also swaps the disaggregation list for a message and back. Views
 * are looked up on every call, so the context must be a MainActivity whose layout holds these ids.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using com.synonix.shared;
using static com.synonix.shared.SynonixConstants;
using Android.Views;

namespace Synonix.Droid
{
    public	class ToggleViewsVisibility
    {
        Context context;

        public ToggleViewsVisibility (Context c)
        {
            context = c;
        }

		 public void SetVisibility()
		 {
			LinearLayout realTimeChartLayout = ((MainActivity)context).FindViewById<LinearLayout>(Resource.Id.real_time_chart_container);
			LinearLayout costLayout = ((MainActivity)context).FindViewById<LinearLayout>(Resource.Id.cost_container);
			LinearLayout costChartLayout = ((MainActivity)context).FindViewById<LinearLayout>(Resource.Id.real_time_cost_chart_container);

			ListView listView = ((MainActivity)context).FindViewById<ListView>(Resource.Id.chart_disaggregation_loadings);

			GlobalState appState = GlobalState.GetInstance();

			// LIVE hides all three sections. Any other span shows the cost and real-time chart
			// layouts but leaves the cost chart's visibility as it was.
			if (appState.selectedTimeSpan == SynonixConstants.SelectedTimeSpan.LIVE)
			{
				realTimeChartLayout.Visibility = costLayout.Visibility = costChartLayout.Visibility = ViewStates.Gone;
			}
			else 
			{
				costLayout.Visibility = ViewStates.Visible;
				realTimeChartLayout.Visibility = ViewStates.Visible;

			}
			// Runs after the time-span check, so the tab wins. For example, a non-live span on
			// DISAGGREGATION first sets costLayout Visible, then Gone here.
			if (!appState.selectedTab.Equals(SelectedTab.DISAGGREGATION)) {
				listView.Visibility = ViewStates.Gone;
			} else {
				listView.Visibility = ViewStates.Visible;
				costLayout.Visibility = ViewStates.Gone;
			}
		 }

		 /// <summary>
		 /// Hides the frame and list and shows the message. The cast needs the text view's parent
		 /// to be a LinearLayout, and weight 1 lets it fill the free space. Assigning
		 /// LayoutParameters back makes the view apply the change.
		 /// </summary>
		 public void ShowDisaggregationUnavailable(string disaggregationUnavailable)
		 {
			ListView listView = ((MainActivity)context).FindViewById<ListView>(Resource.Id.chart_disaggregation_loadings);
			TextView tvDisAggregation = ((MainActivity)context).FindViewById<TextView>(Resource.Id.chart_disaggregation_unavailable);
			FrameLayout disaggregationLayout = ((MainActivity)context).FindViewById<FrameLayout>(Resource.Id.disaggregation_layout);


			disaggregationLayout.Visibility = listView.Visibility = Android.Views.ViewStates.Gone;
			tvDisAggregation.Visibility = Android.Views.ViewStates.Visible;
			tvDisAggregation.Text = disaggregationUnavailable;

			LinearLayout.LayoutParams param = (LinearLayout.LayoutParams)tvDisAggregation.LayoutParameters;
			param.Weight = 1;
			tvDisAggregation.LayoutParameters = param;
		}

		/// <summary>
		/// After the frame is restored and the message hidden, SetVisibility decides the list's
		/// visibility again, because ShowDisaggregationUnavailable left it Gone. The message's
		/// weight stays at 1.
		/// </summary>
		public void DismissDisaggregationUnavailable()
		{
			FrameLayout disaggregationLayout = ((MainActivity)context).FindViewById<FrameLayout>(Resource.Id.disaggregation_layout);
			disaggregationLayout.Visibility = Android.Views.ViewStates.Visible;

			TextView tvDisAggregation = ((MainActivity)context).FindViewById<TextView>(Resource.Id.chart_disaggregation_unavailable);
			tvDisAggregation.Visibility = Android.Views.ViewStates.Gone;

			//Re-asses visibility state
			SetVisibility();
		}

	}
}
