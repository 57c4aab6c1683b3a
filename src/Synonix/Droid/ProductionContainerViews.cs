/*
 * Fills the live-reading, total and cost views for a container whose data comes from series typed
 * PRODUCTION, as one AbstractContainerSpecificViews variant. CalculateLiveReadings stores the
 * newest point of the first chart series in containerLiveData.feed, and UpdateLiveReadings later
 * formats that stored value into the view, so the calculation has to run first.
 * CalculateTotalEnergyAndCost builds a dictionary of named totals, which UpdateCostInfo and
 * UpdateConsumptionInfo then read back through SetCostText and SetConsumptionText. With
 * three-phase mode on for an electricity container, both update methods hand the dictionary to the
 * inherited three-phase handlers instead.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Net.Http;
using Android.Views.InputMethods;
using Android.Graphics;
using Android.Text;
using OxyPlot;
using Android.Text.Style;
using Android.Util;
using Android.Support.Design.Widget;
using TabLayout = Android.Support.Design.Widget.TabLayout;
using com.synonix.shared;

using System.Globalization;
using System.Runtime.Serialization.Json;

using Android.Graphics.Drawables;
using Android.Support.V7.Preferences;
using Android.Support.V4.View;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Android.Support.V4.App;
using Android.Support.Design.Internal;
using Xamarin.Android.Support.V4;
using Android.Animation;
using Xamarin.Android.Support.V4.Content;
using OxyPlot.Series;
using OxyPlot.Xamarin.Android;
using AndroidSegmentedControl;
using Android.Graphics.Text;
using Android.Database.Sqlite;
using Android.Database;

namespace Synonix.Droid
{
    public class ProductionContainerViews : AbstractContainerSpecificViews
    {
        /// <summary>
        /// Three-phase mode shows the live production, price and closing-brace menu entries and
        /// hides them otherwise; the live sale entry is shown in both cases.
        /// </summary>
        public override void SetMenuOptionsAndLiveReadingsVisibility(bool threePhaseChecked)
        {
            if(threePhaseChecked == true)
            {
                menuLiveVisibility.hideClosingBrace = false;
                menuLiveVisibility.hideLiveProduction = false;
                menuLiveVisibility.hideLivePrice = false;
            }
            else
            {
                menuLiveVisibility.hideLiveProduction = true;
                menuLiveVisibility.hideLivePrice = true;
                menuLiveVisibility.hideClosingBrace = true;
            }

            menuLiveVisibility.hideLiveSale = false; 
        }

        public override void CalculateLiveReadings(IList<List<DataPoint>> dataPointsPerSeries, IList<ConsumptionSeries> consumptionSeries)
        {
            // Only the first series is read; with no points, ResetDefaults is skipped and the
            // previous feed value and units stay as they were.
            if (dataPointsPerSeries[0].Count > 0)
            {
                containerLiveData.ResetDefaults();
                // Units and liveScaleFactor are chosen from the raw last value, and the next line
                // applies that same factor, so the stored number matches the chosen unit.
                SetLiveUnitsAndScaleFactor(dataPointsPerSeries[0][dataPointsPerSeries[0].Count - 1].Y);
                // Math.Round without a digit count gives a whole number, so any fraction left
                // after scaling by 10^liveScaleFactor is dropped.
                containerLiveData.feed = (float?)(Math.Round(dataPointsPerSeries[0][dataPointsPerSeries[0].Count - 1].Y * Math.Pow(10, liveScaleFactor)));
            }
        }

        public override void UpdateLiveReadings()
        {
            // Without a feed value the views keep their previous text.
            if (containerLiveData.feed.HasValue)
            {
                live = (float)containerLiveData.feed;
                // The stored value is trimmed by LimitToFourDigits, formatted with the culture
                // named in MainActivity.cultureInfo, and followed by the units chosen in
                // CalculateLiveReadings.
                liveAndCostViewRefs.gridOrFeedTV.Text = Convert.ToDouble(unitScaling.LimitToFourDigits(live)).ToString("G", CultureInfo.CreateSpecificCulture(MainActivity.cultureInfo)) + " " + liveUnits;

                liveAndCostViewRefs.gridOrFeedDirectionTV.Text = "→ ";
                liveAndCostViewRefs.gridOrFeedTV.SetTextColor(Android.Graphics.Color.Black); // standard schwarze text farbe bei den Produktion-views
            }
        }
        /// <summary>
        /// Only the first total view is used and the other two are hidden; the range views are
        /// hidden first, and only timeTV and rSTV1 come back when the range tooltip is shown.
        /// </summary>
        public override void SetCostViewsVisibility()
        {
            liveAndCostViewRefs.totalTV1.Visibility = ViewStates.Visible;
            liveAndCostViewRefs.totalTV3.Visibility = ViewStates.Gone;
            liveAndCostViewRefs.totalTV2.Visibility = ViewStates.Gone;
            HideRangeSelectionTextViews();
            if (appState.rangeToolTipShown)
            {
                liveAndCostViewRefs.timeTV.Visibility = ViewStates.Visible;
                liveAndCostViewRefs.rSTV1.Visibility = ViewStates.Visible;
                liveAndCostViewRefs.rSTV2.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.rSTV3.Visibility = ViewStates.Gone;
            }
            
        }

        public override void UpdateCostInfo(Dictionary<string, double> totalEnergiesAndCosts)
        {
            if (totalEnergiesAndCosts == null)
            {
                return;
            }

            ActivateCostButton();
            SetCostViewsVisibility();

            bool visibilityChanged;
            if(dayChartUtils.IsTooltipShown())
            {
                visibilityChanged = ChangeVisibilityIfCostDataNull(dayChartUtils.totalEnergiesAndCosts);

            }
            // This result overwrites the range check above, so the return decision below depends
            // only on the main dictionary.
            visibilityChanged = ChangeVisibilityIfCostDataNull(totalEnergiesAndCosts);
            
            // When cost data is missing but three-phase mode is on, the code goes on: an
            // electricity container still gets the three-phase cost, and any other type falls
            // through to SetCostText.
            if (visibilityChanged && appState.showThreePhase == false)
            {
                return;
            }
            else if(appState.showThreePhase == true && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
            {
                // "notAvailable" may already be a key, as it is after CalculateTotalEnergyAndCost
                // ran with three-phase on.
                totalEnergiesAndCosts["notAvailable"] = 0.0;
                UpdateThreePhaseCost(totalEnergiesAndCosts);
                return;
            }

            // The hint repeats the cost under the earnings label, so it reads the text SetCostText
            // has just written.
            SetCostText(liveAndCostViewRefs.totalTV1, totalEnergiesAndCosts);
            liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.earningsString + "\n" + liveAndCostViewRefs.totalTV1.Text;

            if (dayChartUtils.IsTooltipShown())
            {
                // The range total comes from dayChartUtils' own dictionary, separate from the
                // full-view one.
                SetCostText(liveAndCostViewRefs.rSTV1, dayChartUtils.totalEnergiesAndCosts);
                

            }
        }

        public override void UpdateConsumptionInfo(Dictionary<string, double> totalEnergiesAndCosts)
        {
            if (totalEnergiesAndCosts == null)
            {
                return;
            }


            // The units button is activated before the three-phase branch, so both paths leave it
            // active.
            ActivateUnitsButton();
            if(appState.showThreePhase == true && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
            {
                UpdateThreePhaseConsumption(totalEnergiesAndCosts);
                return;
            }

            SetCostViewsVisibility();
            SetConsumptionText(liveAndCostViewRefs.totalTV1, totalEnergiesAndCosts);
            string producer = appState.GetSelectedContainer().producerKey;
            // The hint labels the total with the container's producerKey rather than a fixed
            // string.
            liveAndCostViewRefs.totalTV1.Hint = producer + "\n" +  liveAndCostViewRefs.totalTV1.Text;

            if (dayChartUtils.IsTooltipShown())
            {
                // A missing range dictionary stops here, leaving rSTV1 with its previous text.
                if(dayChartUtils.totalEnergiesAndCosts == null)
                {
                    return;
                }
                SetConsumptionText(liveAndCostViewRefs.rSTV1, dayChartUtils.totalEnergiesAndCosts);
            }
        }

        /// <summary>
        /// Returns a new dictionary on each call; the series list is only iterated and passed on,
        /// never reassigned.
        /// </summary>
        public override Dictionary<string, double> CalculateTotalEnergyAndCost(ref IList<ConsumptionSeries> consumptionSeries)
        {
            Dictionary<string, double> totalEnergiesAndCosts = new Dictionary<string, double>();
            
            foreach (ConsumptionSeries cs in consumptionSeries)
            {
                double rectangleVcEnergy = 0.0;
                // Single-phase mode counts only PRODUCTION series; because Add is used, a second
                // such series would throw ArgumentException on the duplicate totalFeed key.
                if (appState.showThreePhase == false && cs.seriesType.Equals("PRODUCTION"))
                {
                    rectangleVcEnergy = DataProcessing.RectangleEnergyAndCost(cs);
                    totalEnergiesAndCosts.Add("totalFeed", rectangleVcEnergy);

                    if (cs.extras != null)
                    {
                        if (cs.extras.ContainsKey("feedReward"))
                        {
                            double feedReward = cs.extras["feedReward"];
                            double totalFeed = cs.extras["totalFeed"];
                            // The reward in extras covers extras' totalFeed, so it is scaled by
                            // this series' share of that energy: feedReward 12, extras totalFeed
                            // 40 and rectangle energy 10 give 10 * 12 / 40 = 3. Extras must hold
                            // totalFeed whenever they hold feedReward.
                            double feedRewardPerSegment = rectangleVcEnergy * feedReward / totalFeed;

                            totalEnergiesAndCosts.Add("feedReward", feedRewardPerSegment);
                        }
                    }

                }
                else if (cs.seriesType.Equals("CONSUMPTION_PHASE1") || cs.seriesType.Equals("CONSUMPTION_PHASE2") || cs.seriesType.Equals("CONSUMPTION_PHASE3") )
                {
                    // Three-phase data present, calculate the total per phase and per tariffs
                    if (cs.type.Equals("POWER") && cs.extras.Count > 0)
                    {
                        // The first phase series with POWER values and extras hands the whole list
                        // to GetThreePhaseEnergyAndCost, whose result replaces anything gathered
                        // so far and is returned at once.
                        totalEnergiesAndCosts = GetThreePhaseEnergyAndCost(cs, consumptionSeries);
                        return totalEnergiesAndCosts;
                    }
                }
            }

            // notAvailable marks that no reward figure exists; in three-phase mode it is added
            // even when a reward is present.
            if (!totalEnergiesAndCosts.ContainsKey("feedReward") || appState.showThreePhase == true)
            {
                totalEnergiesAndCosts.Add("notAvailable", 0.0);
            }

            return totalEnergiesAndCosts;
        }


        private void SetCostText(TextView tv1, Dictionary<string, double> totalEnergiesAndCosts)
        {
            
            try
            {
                // Water-turbine producers get a fixed colour; all others use the user group's
                // production colour.
                tv1.SetTextColor(Android.Graphics.Color.ParseColor(appState.GetSelectedContainer().producerType.Equals("WATER_TURBINE") ? "#FF086FA7" : appState.userGroup.GetProductionColor()));
                // The digit count is stored in the inherited costSignificantDigits field, not a
                // local. A missing feedReward key throws here into the catch, leaving the colour
                // changed but the text as it was.
                costSignificantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["feedReward"]);
                tv1.Text = (Math.Round(totalEnergiesAndCosts["feedReward"], costSignificantDigits)).ToString() + " " + liveAndCostViewRefs.currencyString + " ";

            }
            catch(Exception e)
            {
                Console.WriteLine(e);
            }
        }
        private void SetConsumptionText(TextView tv1, Dictionary<string, double> totalEnergiesAndCosts)
        {
            try
            {
                tv1.SetTextColor(Android.Graphics.Color.ParseColor(appState.GetSelectedContainer().producerType.Equals("WATER_TURBINE") ? "#FF086FA7" : appState.userGroup.GetProductionColor()));
                // Digits come from the unscaled total, while the rounding below applies them to
                // the scaled value.
                int significantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["totalFeed"]);
                // Sets consumptionUnits and consumptionScaleFactor, which the next two lines read.
                SetConsumptionUnitsAndScaleFactor(totalEnergiesAndCosts["totalFeed"]);

                // For example, totalFeed 1234.5 with a scale factor of -3 and 2 digits gives
                // Math.Round(1.2345, 2) = 1.23, shown before the units.
                double roundedValue = Math.Round(totalEnergiesAndCosts["totalFeed"] * Math.Pow(10, consumptionScaleFactor), significantDigits);
                tv1.Text = roundedValue.ToString() + " " + consumptionUnits + " ";
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
