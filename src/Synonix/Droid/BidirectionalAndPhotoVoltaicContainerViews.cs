/*
 * Shows live readings, energy totals and cost totals for two container kinds: one with grid
 * consumption and feed only, and a photovoltaic one that adds production, house load and own
 * consumption. Both classes override the same hooks of AbstractContainerSpecificViews and write
 * into shared inherited state: containerLiveData, menuLiveVisibility, liveAndCostViewRefs, the
 * live and consumption scale factors and units, and costSignificantDigits. UpdateLiveReadings
 * displays whatever CalculateLiveReadings last stored, so calculation has to come first. Totals
 * come from CalculateTotalEnergyAndCost as a string-keyed dictionary that UpdateCostInfo and
 * UpdateConsumptionInfo read by key, handing off to the three-phase helpers when three-phase
 * electricity is selected.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using com.synonix.shared;
using Json = Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Android.Icu.Util;
using Java.Util;
using System.Globalization;
using OxyPlot;

namespace Synonix.Droid
{
    /// <summary>
    /// View logic for a container that reports grid consumption and feed and has no own-consumption
    /// series, so only two of the three total views are used.
    /// </summary>
    public class BidirectionalContainerViews : AbstractContainerSpecificViews
    {
        /// <summary>
        /// With three-phase checked, all four live menu flags are cleared so every item shows.
        /// Without it, only the live sale item stays visible. hideLiveSale is false in both
        /// branches.
        /// </summary>
        public override void SetMenuOptionsAndLiveReadingsVisibility(Boolean threePhaseChecked)
        {

            if (threePhaseChecked)
            {

                menuLiveVisibility.hideLiveSale = false;
                menuLiveVisibility.hideLiveProduction = false;
                menuLiveVisibility.hideClosingBrace = false;
                menuLiveVisibility.hideLivePrice = false;
            }

            else
            {
                menuLiveVisibility.hideLiveSale = false;
                menuLiveVisibility.hideLiveProduction = true;
                menuLiveVisibility.hideLivePrice = true;
                menuLiveVisibility.hideClosingBrace = true;
            }
        }

        /// <summary>
        /// Reads the last point of series 0 (grid consumption) and series 1 (feed) and stores both,
        /// scaled and rounded, in containerLiveData. The list must hold at least two series or the
        /// indexers throw.
        /// </summary>
        public override void CalculateLiveReadings(IList<List<DataPoint>> dataPointsPerSeries,
            IList<ConsumptionSeries> consumptionSeries)
        {

            // If either series is empty, nothing is reset or written, so containerLiveData keeps
            // its earlier values and UpdateLiveReadings shows them again.
            if (dataPointsPerSeries[0].Count > 0 && dataPointsPerSeries[1].Count > 0)
            {
                containerLiveData.ResetDefaults();
                // Only two values take part in choosing the shared units and liveScaleFactor, so
                // the third argument is null.
                SetLiveUnitsAndScaleFactor(
                    dataPointsPerSeries[0][dataPointsPerSeries[0].Count - 1].Y,
                    dataPointsPerSeries[1][dataPointsPerSeries[1].Count - 1].Y,
                    null);

                // The reading is multiplied by 10^liveScaleFactor and rounded to a whole number.
                // For example, 1234.6 with a liveScaleFactor of -1 gives 123.46, which rounds to
                // 123.
                containerLiveData.gridConsumption = (float)Math.Round(
                     (dataPointsPerSeries[0][dataPointsPerSeries[0].Count - 1].Y * Math.Pow(10, liveScaleFactor)));

                containerLiveData.feed = (float)Math.Round(
                     (dataPointsPerSeries[1][dataPointsPerSeries[1].Count - 1].Y * Math.Pow(10, liveScaleFactor)));
            }

        }

        /// <summary>
        /// Displays either feed with a right arrow or grid consumption with a left arrow, whichever
        /// is larger. When feed is not larger and grid consumption is null or not above zero, the
        /// text and arrow keep their previous values and only the colour is set.
        /// </summary>
        public override void UpdateLiveReadings()
        {

            //if the current data is in form of feed, transform it to feed data otherwise use grid consumption data.

            if (containerLiveData.feed != null && containerLiveData.gridConsumption != null && containerLiveData.feed > containerLiveData.gridConsumption)
            {
                // The field live is overwritten with the value being shown, and the text is built
                // from it.
                live = (float)containerLiveData.feed;
                liveAndCostViewRefs.gridOrFeedTV.Text =
                    Convert.ToDouble(unitScaling.LimitToFourDigits(live)).ToString("G",
                    CultureInfo.CreateSpecificCulture(MainActivity.cultureInfo)) + " " + liveUnits;
                 liveAndCostViewRefs.gridOrFeedDirectionTV.Text = "→ ";
            }
            else if (containerLiveData.gridConsumption != null && containerLiveData.gridConsumption > 0)
            {
                live = (float)containerLiveData.gridConsumption;

                liveAndCostViewRefs.gridOrFeedTV.Text = 
                    Convert.ToDouble(unitScaling.LimitToFourDigits(live)).ToString("G", 
                    CultureInfo.CreateSpecificCulture(MainActivity.cultureInfo)) + " " + liveUnits;

                liveAndCostViewRefs.gridOrFeedDirectionTV.Text = " ←";
            }

            // The colour is set on every call, including when neither branch above changed the
            // text.
            liveAndCostViewRefs.gridOrFeedTV.SetTextColor(Android.Graphics.Color.Black);

        }

        /// <summary>
        /// Total views 1 and 2 (cost or consumption, and feed) are shown, and the third total is
        /// hidden. The range-selection views are shown only while the range tooltip is up.
        /// </summary>
        public override void SetCostViewsVisibility()
        {

            liveAndCostViewRefs.totalTV1.Visibility = ViewStates.Visible;
            liveAndCostViewRefs.totalTV2.Visibility = ViewStates.Visible;
            liveAndCostViewRefs.totalTV3.Visibility = ViewStates.Gone;

            // When no range tooltip is shown, the range views are hidden and the method returns
            // before any of them is made visible.
            if (!appState.rangeToolTipShown)
            {
                HideRangeSelectionTextViews();
                return;
            }

            liveAndCostViewRefs.timeTV.Visibility = ViewStates.Visible;
            liveAndCostViewRefs.rSTV1.Visibility = ViewStates.Visible;
            liveAndCostViewRefs.rSTV2.Visibility = ViewStates.Visible;
            liveAndCostViewRefs.rSTV3.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Fills the cost totals, and the range-selection views when a range tooltip is up, from
        /// the dictionary made by CalculateTotalEnergyAndCost. A null dictionary leaves the views
        /// untouched.
        /// </summary>
        public override void UpdateCostInfo(Dictionary<string, double> totalEnergiesAndCosts)
        {

            if (totalEnergiesAndCosts == null)
                return;

            ActivateCostButton();
            SetCostViewsVisibility();

            // The range data is checked for null first, but its result is ignored. Only the check
            // on the totals below decides whether to stop.
            if (dayChartUtils.IsTooltipShown())
                ChangeVisibilityIfCostDataNull(dayChartUtils.totalEnergiesAndCosts);

            var visibilityChanged = ChangeVisibilityIfCostDataNull(totalEnergiesAndCosts);

            if (visibilityChanged)
                return;

            // Three-phase electricity takes its own path, so the single-phase text and hints below
            // are skipped.
            if (appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
            {
                UpdateThreePhaseCost(totalEnergiesAndCosts);
                return;
            }

            // SetCostText sets costSignificantDigits, so it must run before the hints below, which
            // round with that value and copy totalTV1.Text.
            SetCostText(liveAndCostViewRefs.totalTV1, liveAndCostViewRefs.totalTV2, totalEnergiesAndCosts, false);

            // The consumptionCost key is read outside any try block, so it must be present. The
            // base price here is rounded to costSignificantDigits, while SetCostText rounds it to
            // 2 places.
            liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.costString + "\n" + liveAndCostViewRefs.totalTV1.Text +
                                        " (" + Math.Round(basePrice, costSignificantDigits) + " + " +
                                       Math.Round(totalEnergiesAndCosts["consumptionCost"], costSignificantDigits) + ")";

            liveAndCostViewRefs.totalTV2.Hint = liveAndCostViewRefs.earningsString + "\n" + liveAndCostViewRefs.totalTV2.Text;

            // Range figures leave out the base price, which is why isRange is true here.
            if (dayChartUtils.IsTooltipShown())
            {
                SetCostText(liveAndCostViewRefs.rSTV1, liveAndCostViewRefs.rSTV2, dayChartUtils.totalEnergiesAndCosts, true);
            }
        }

        /// <summary>
        /// Fills the consumption totals and, when a range tooltip is up, the range views. Unlike
        /// UpdateCostInfo, there is no null-data visibility check here.
        /// </summary>
        public override void UpdateConsumptionInfo(Dictionary<string, double> totalEnergiesAndCosts)
        {

            if (totalEnergiesAndCosts == null)
                return;

            ActivateUnitsButton();

            // In three-phase mode, the visibility and text of the single-phase total views are
            // left as they were.
            if (appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
            {
                UpdateThreePhaseConsumption(totalEnergiesAndCosts);
                return;
            }
            
            SetCostViewsVisibility();

            SetConsumptionText(liveAndCostViewRefs.totalTV1, liveAndCostViewRefs.totalTV2, totalEnergiesAndCosts);

            liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.consumptionString + "\n" + liveAndCostViewRefs.totalTV1.Text;

            liveAndCostViewRefs.totalTV2.Hint = liveAndCostViewRefs.to_gridString + "\n" + liveAndCostViewRefs.totalTV2.Text;

            // If the tooltip is shown but the range dictionary is null, the method stops after the
            // totals have been filled.
            if (dayChartUtils.IsTooltipShown())
            {
                if (dayChartUtils.totalEnergiesAndCosts == null)
                    return;

                SetConsumptionText(liveAndCostViewRefs.rSTV1, liveAndCostViewRefs.rSTV2, dayChartUtils.totalEnergiesAndCosts);
            }

        }

        /// <summary>
        /// Sums energy per series into a dictionary. Single-phase mode yields totalConsumption and
        /// totalFeed. Three-phase mode hands the whole series list to GetThreePhaseEnergyAndCost
        /// and returns at the first phase series that qualifies. Every return path includes a
        /// notAvailable entry, added as 0 when absent.
        /// </summary>
        public override Dictionary<string, double> CalculateTotalEnergyAndCost(ref IList<ConsumptionSeries> consumptionSeries)
        {

            Dictionary<string, double> totalEnergiesAndCosts = new Dictionary<string, double>();
            
            foreach (var cSeries in consumptionSeries)
            {
                double energyAndCost = 0;

                // The mode is read from appState on every pass, but it decides between the two
                // branches for the whole loop.
                if (!appState.showThreePhase)
                {
                    if (cSeries.seriesType.Equals("CONSUMPTION"))
                    {
                        energyAndCost = DataProcessing.RectangleEnergyAndCost(cSeries, -1);
                        // The key is only added when a series of that type exists. Dictionary.Add
                        // throws ArgumentException if a second CONSUMPTION or FEED series appears.
                        totalEnergiesAndCosts.Add("totalConsumption", energyAndCost);
                    }
                    else if (cSeries.seriesType.Equals("FEED"))
                    {
                        energyAndCost = DataProcessing.RectangleEnergyAndCost(cSeries, -1);
                        totalEnergiesAndCosts.Add("totalFeed", energyAndCost);
                    }
                }
                else
                {
                    if (cSeries.seriesType.Equals("CONSUMPTION_PHASE1") ||
                          cSeries.seriesType.Equals("CONSUMPTION_PHASE2") ||
                          cSeries.seriesType.Equals("CONSUMPTION_PHASE3"))
                    {
                        // Only a phase series of type POWER with at least one extra triggers the
                        // three-phase result. Other phase series are skipped, and the loop moves
                        // on.
                        if (cSeries.type.Equals("POWER") &&
                             cSeries.extras.Count > 0)
                        {
                            // This replaces the dictionary built so far, and the method returns
                            // right away, so later series in the loop are not visited.
                            totalEnergiesAndCosts = GetThreePhaseEnergyAndCost(cSeries, consumptionSeries);

                            if (!totalEnergiesAndCosts.ContainsKey("notAvailable"))
                                totalEnergiesAndCosts.Add("notAvailable", 0);

                            return totalEnergiesAndCosts;
                        }
                    }
                }
            }

            // This is reached in single-phase mode, and in three-phase mode when no qualifying
            // phase series exists, in which case the dictionary holds only notAvailable.
            if (!totalEnergiesAndCosts.ContainsKey("notAvailable"))
                totalEnergiesAndCosts.Add("notAvailable", 0);

            return totalEnergiesAndCosts;
        }

        /// <summary>
        /// Colours both views, then writes the consumption cost and feed reward, both rounded to
        /// the digit count derived from feedReward. Needs the feedReward and consumptionCost keys.
        /// </summary>
        private void SetCostText(TextView tv1, TextView tv2, Dictionary<string, double> totalEnergiesAndCosts, bool isRange)
        {
            try
            {
                tv1.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetConsumptionColor()));

                tv2.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetFeedColor()));

                // costSignificantDigits is shared state. The hint code in UpdateCostInfo reuses
                // whatever value the latest call left here.
                costSignificantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["feedReward"]);

                if (!isRange)
                {
                    // Totals outside a range include the fixed base price on top of consumption
                    // cost. A selected range shows consumption cost only. Here the base price is
                    // always rounded to 2 places, not to costSignificantDigits; the sum is rounded
                    // to the parts' digits.
                    tv1.Text = Math.Round(Math.Round(basePrice, 2) +
                                          Math.Round(totalEnergiesAndCosts["consumptionCost"], costSignificantDigits), costSignificantDigits)
                                          + " " + liveAndCostViewRefs.currencyString + " ";
                }
                else
                {
                    // A range shows consumption cost only. For example, 0.4567 rounded with 2
                    // digits gives 0.46.
                    tv1.Text = Math.Round(totalEnergiesAndCosts["consumptionCost"], costSignificantDigits)
                                          + " " + liveAndCostViewRefs.currencyString + " ";
                }

                // The feed reward goes to the second view. Math.Round(double, int) throws if the
                // digit count is outside 0 to 15.
                tv2.Text = (Math.Round(totalEnergiesAndCosts["feedReward"], costSignificantDigits))
                                      + " " + liveAndCostViewRefs.currencyString + " ";
            }
            catch (Exception e)
            {
                // Any exception, such as a missing key, a bad colour string or an out-of-range
                // digit count, is only written to the console. Views updated before the failure
                // keep their new state.
                System.Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Writes consumption and feed totals scaled to common units. Both totalConsumption and
        /// totalFeed must be present. In single-phase mode, a series type that was never seen
        /// leaves its key missing, and the catch below swallows the KeyNotFoundException.
        /// </summary>
        private void SetConsumptionText(TextView tv1, TextView tv2, Dictionary<string, double> totalEnergiesAndCosts)
        {
            try
            {
                tv1.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetConsumptionColor()));

                tv2.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetFeedColor()));

                //Calculate the significant digits for feed since it is the least significant  
                int consumptionSignificantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["totalFeed"]);

                // Sets consumptionScaleFactor and consumptionUnits from the two totals, with no
                // third value for this container kind.
                SetConsumptionUnitsAndScaleFactor(
                    totalEnergiesAndCosts["totalConsumption"],
                    totalEnergiesAndCosts["totalFeed"],
                    null);


                // The value is scaled by 10^consumptionScaleFactor and then rounded to the digit
                // count taken from the feed total. Example: 5234.5 with a factor of -3 and 2
                // digits gives 5.23.
                double consumption = Math.Round((totalEnergiesAndCosts["totalConsumption"]
                                      * Math.Pow(10, consumptionScaleFactor)), consumptionSignificantDigits);

                double feed = Math.Round(totalEnergiesAndCosts["totalFeed"]
                                      * Math.Pow(10, consumptionScaleFactor), consumptionSignificantDigits);


                // The number, units and a trailing space are joined with spaces, and the result is
                // also reused as hint text by UpdateConsumptionInfo.
                tv1.Text = consumption + " " + consumptionUnits + " ";

                tv2.Text = feed + " " + consumptionUnits + " ";
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
            }
        }
    }

    /// <summary>
    /// View logic for a photovoltaic container. It adds production, house load, own consumption and
    /// savings to the grid and feed figures, and uses all three total views.
    /// </summary>
    public class PhotoVoltaicContainerViews : AbstractContainerSpecificViews
    {
        /// <summary>
        /// Live production and sale are always shown. Live price and the closing brace appear only
        /// with three-phase checked.
        /// </summary>
        public override void SetMenuOptionsAndLiveReadingsVisibility(Boolean threePhaseChecked)
        {

            menuLiveVisibility.hideLiveProduction = false;
            menuLiveVisibility.hideLiveSale = false;
            
            if (threePhaseChecked)
            {
                menuLiveVisibility.hideLivePrice = false;
                menuLiveVisibility.hideClosingBrace = false;
            }
            else
            {
                menuLiveVisibility.hideLivePrice = true;
                menuLiveVisibility.hideClosingBrace = true;
            }
        }

        /// <summary>
        /// Takes the last point of series 0 (house), 1 (production) and 2 (own consumption), scales
        /// each by 10^liveScaleFactor and rounds it, then derives grid consumption and feed by
        /// subtracting own consumption. At least three series are required.
        /// </summary>
        public override void CalculateLiveReadings(IList<List<DataPoint>> dataPointsPerSeries, IList<ConsumptionSeries> consumptionSeries)
        {

            // If any of the three series is empty, nothing is reset, and the previous live values
            // stay in containerLiveData.
            if (dataPointsPerSeries[0].Count > 0 && dataPointsPerSeries[1].Count > 0 && dataPointsPerSeries[2].Count > 0)
            {
                containerLiveData.ResetDefaults();
                SetLiveUnitsAndScaleFactor(
                         dataPointsPerSeries[0][dataPointsPerSeries[0].Count - 1].Y,
                         dataPointsPerSeries[1][dataPointsPerSeries[1].Count - 1].Y,
                         dataPointsPerSeries[2][dataPointsPerSeries[2].Count - 1].Y);


                containerLiveData.house = (float)Math.Round(
                    (dataPointsPerSeries[0][dataPointsPerSeries[0].Count - 1].Y * Math.Pow(10, liveScaleFactor)));


                containerLiveData.production = (float)Math.Round(
                    (dataPointsPerSeries[1][dataPointsPerSeries[1].Count - 1].Y * Math.Pow(10, liveScaleFactor)));


                // ownConsumption is an inherited field rather than part of containerLiveData, so
                // it keeps this value after the call.
                ownConsumption = (float)Math.Round(
                    (dataPointsPerSeries[2][dataPointsPerSeries[2].Count - 1].Y * Math.Pow(10, liveScaleFactor)));

                // What the house draws beyond own consumption comes from the grid, and production
                // beyond it is fed in. Example: house 5, production 8 and own 3 give grid 2 and
                // feed 5.
                containerLiveData.gridConsumption = containerLiveData.house - ownConsumption;
                containerLiveData.feed = containerLiveData.production - ownConsumption;

            }
        }

        /// <summary>
        /// Writes production, house load and the grid-or-feed figure to their views, each only when
        /// its value is set. The field live ends up holding the last value shown.
        /// </summary>
        public override void UpdateLiveReadings()
        {
            if (containerLiveData.production != null)
            {
                live = (float)containerLiveData.production;

                // Production text is the formatted number alone, while the house text below has
                // liveUnits appended.
                liveAndCostViewRefs.productionTV.Text =
                     Convert.ToDouble(unitScaling.LimitToFourDigits(live)).ToString("G",
                     CultureInfo.CreateSpecificCulture(MainActivity.cultureInfo));

                liveAndCostViewRefs.productionTV.SetTextColor(Android.Graphics.Color.Black);

                liveAndCostViewRefs.productionDirectionTV.Text = "→ ";
            }

            if (containerLiveData.house != null)
            {
                live = (float)containerLiveData.house;

                liveAndCostViewRefs.houseTV.Text =
                    Convert.ToDouble(unitScaling.LimitToFourDigits(live)).ToString("G",
                    CultureInfo.CreateSpecificCulture(MainActivity.cultureInfo)) + " " + liveUnits;

                // The house value uses the group's consumption colour, whereas production and
                // grid-or-feed are drawn in black.
                liveAndCostViewRefs.houseTV.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetConsumptionColor()));
            }

            //if the current data is in form of feed, transform it to feed data otherwise use grid consumption data.

            if (containerLiveData.feed > containerLiveData.gridConsumption &&
                containerLiveData.feed != null && containerLiveData.gridConsumption != null)
            {

                live = (float)containerLiveData.feed;

                liveAndCostViewRefs.gridOrFeedTV.Text =
                    Convert.ToDouble(unitScaling.LimitToFourDigits(live)).ToString("G",
                    CultureInfo.CreateSpecificCulture(MainActivity.cultureInfo));

                liveAndCostViewRefs.gridOrFeedDirectionTV.Text = "→ ";
                liveAndCostViewRefs.gridOrFeedTV.SetTextColor(Android.Graphics.Color.Black);

            }
            else if (containerLiveData.gridConsumption != null && containerLiveData.gridConsumption > 0)
            {
                // Grid consumption is shown with a left arrow only when it is above zero.
                // Otherwise the previous grid-or-feed text stays.
                live = (float)containerLiveData.gridConsumption;

                liveAndCostViewRefs.gridOrFeedTV.Text =
                    Convert.ToDouble(unitScaling.LimitToFourDigits(live)).ToString("G",
                    CultureInfo.CreateSpecificCulture(MainActivity.cultureInfo));

                liveAndCostViewRefs.gridOrFeedDirectionTV.Text = " ←";
                liveAndCostViewRefs.gridOrFeedTV.SetTextColor(Android.Graphics.Color.Black);
            }
        }

        /// <summary>
        /// All three totals are shown. The range views are always hidden first and shown again, all
        /// four of them, only while the range tooltip is up.
        /// </summary>
        public override void SetCostViewsVisibility()
        {

            liveAndCostViewRefs.totalTV1.Visibility = ViewStates.Visible;
            liveAndCostViewRefs.totalTV3.Visibility = ViewStates.Visible;
            liveAndCostViewRefs.totalTV2.Visibility = ViewStates.Visible;

            HideRangeSelectionTextViews();

            if (appState.rangeToolTipShown)
            {
                liveAndCostViewRefs.timeTV.Visibility = ViewStates.Visible;
                liveAndCostViewRefs.rSTV1.Visibility = ViewStates.Visible;
                liveAndCostViewRefs.rSTV2.Visibility = ViewStates.Visible;
                liveAndCostViewRefs.rSTV3.Visibility = ViewStates.Visible;
            }

        }

        /// <summary>
        /// Same flow as the bidirectional version, but it fills three cost views (cost, earnings,
        /// savings) and extends the earnings hint with a breakdown. It needs the consumptionCost,
        /// feedReward, selfConsumptionReward and savings keys.
        /// </summary>
        public override void UpdateCostInfo(Dictionary<string, double> totalEnergiesAndCosts)
        {

            if (totalEnergiesAndCosts == null)
                return;

            ActivateCostButton();
            SetCostViewsVisibility();

            if (dayChartUtils.IsTooltipShown())
                ChangeVisibilityIfCostDataNull(dayChartUtils.totalEnergiesAndCosts);

            var visibilityChanged = ChangeVisibilityIfCostDataNull(totalEnergiesAndCosts);

            if (visibilityChanged)
                return;

            if (appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
            {
                UpdateThreePhaseCost(totalEnergiesAndCosts);
                return;
            }

            // This call sets costSignificantDigits from the savings value, and the hints below
            // round with it.
            SetCostText(liveAndCostViewRefs.totalTV1, liveAndCostViewRefs.totalTV2, liveAndCostViewRefs.totalTV3, totalEnergiesAndCosts, false);

            liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.costString + "\n" + liveAndCostViewRefs.totalTV1.Text + 
                                        " (" + Math.Round(basePrice, costSignificantDigits) + " + " +
                                       Math.Round(totalEnergiesAndCosts["consumptionCost"], costSignificantDigits) + ")";

            liveAndCostViewRefs.totalTV2.Hint = liveAndCostViewRefs.earningsString + "\n" + liveAndCostViewRefs.totalTV2.Text;

            liveAndCostViewRefs.totalTV3.Hint = liveAndCostViewRefs.savingsString + "\n" + liveAndCostViewRefs.totalTV3.Text;

            // The breakdown is appended only for a positive self-consumption reward. The result
            // has the form "earnings (feed + self*)" followed by a starred footnote line.
            if (totalEnergiesAndCosts["selfConsumptionReward"] > 0)
            {
                liveAndCostViewRefs.totalTV2.Hint =
                    liveAndCostViewRefs.totalTV2.Hint + " (" +
                    Math.Round(totalEnergiesAndCosts["feedReward"], costSignificantDigits) + " + "
                    + Math.Round(totalEnergiesAndCosts["selfConsumptionReward"], costSignificantDigits)
                    + "*)\n * " + liveAndCostViewRefs.self_consumption_rewardString;
            }

            if (dayChartUtils.IsTooltipShown())
            {
                SetCostText(liveAndCostViewRefs.rSTV1, liveAndCostViewRefs.rSTV2, liveAndCostViewRefs.rSTV3, dayChartUtils.totalEnergiesAndCosts, true);
            }
        }

        /// <summary>
        /// Fills consumption, feed and own-consumption totals, and the range views when a range
        /// tooltip is up. Three-phase electricity is handed off before any of the three views is
        /// touched.
        /// </summary>
        public override void UpdateConsumptionInfo(Dictionary<string, double> totalEnergiesAndCosts)
        {

            if (totalEnergiesAndCosts == null)
                return;

            ActivateUnitsButton();

            if (appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
            {
                UpdateThreePhaseConsumption(totalEnergiesAndCosts);
                return;
            }

            // Totals 2 and 3 are made visible directly here, and SetCostViewsVisibility is not
            // called.
            liveAndCostViewRefs.totalTV2.Visibility = ViewStates.Visible;
            liveAndCostViewRefs.totalTV3.Visibility = ViewStates.Visible;

            SetConsumptionText(liveAndCostViewRefs.totalTV1, liveAndCostViewRefs.totalTV2, liveAndCostViewRefs.totalTV3, totalEnergiesAndCosts);

            liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.consumptionString + "\n" + liveAndCostViewRefs.totalTV1.Text;

            liveAndCostViewRefs.totalTV2.Hint = liveAndCostViewRefs.to_gridString + "\n" + liveAndCostViewRefs.totalTV2.Text;

            liveAndCostViewRefs.totalTV3.Hint = liveAndCostViewRefs.self_consumptionString + "\n" + liveAndCostViewRefs.totalTV3.Text;

            if (dayChartUtils.IsTooltipShown())
            {
                if (dayChartUtils.totalEnergiesAndCosts == null)
                    return;

                // Range views 2 and 3 are made visible only after confirming that range data
                // exists.
                liveAndCostViewRefs.rSTV2.Visibility = ViewStates.Visible;
                liveAndCostViewRefs.rSTV3.Visibility = ViewStates.Visible;

                SetConsumptionText(liveAndCostViewRefs.rSTV1, liveAndCostViewRefs.rSTV2, liveAndCostViewRefs.rSTV3, dayChartUtils.totalEnergiesAndCosts);
            }

        }

        /// <summary>
        /// Sums the consumption, feed and own-consumption series in single-phase mode and stores
        /// consumption and feed net of own consumption. Three-phase mode returns the result of
        /// GetThreePhaseEnergyAndCost for the first qualifying phase series.
        /// </summary>
        public override Dictionary<string, double> CalculateTotalEnergyAndCost(ref IList<ConsumptionSeries> consumptionSeries)
        {

            Dictionary<string, double> totalEnergiesAndCosts = new Dictionary<string, double>();
            // The three sums start at zero, so a series type that never appears contributes 0 and
            // its key is still written.
            double consumption = 0;
            double selfConsumption = 0;
            double feed = 0;

            // A repeated series type overwrites the earlier sum rather than adding to it, so the
            // last one wins.
            foreach (var cSeries in consumptionSeries)
            {
                if (!appState.showThreePhase)
                {
                    if (cSeries.seriesType.Equals("CONSUMPTION"))
                    {
                        consumption = DataProcessing.RectangleEnergyAndCost(cSeries, -1);
                    }
                    else if (cSeries.seriesType.Equals("FEED"))
                    {
                        feed = DataProcessing.RectangleEnergyAndCost(cSeries, -1);
                    }
                    else if (cSeries.seriesType.Equals("OWN_CONSUMPTION"))
                    {
                        selfConsumption = DataProcessing.RectangleEnergyAndCost(cSeries, -1);
                    }
                }
                else
                {
                    if (cSeries.seriesType.Equals("CONSUMPTION_PHASE1") ||
                            cSeries.seriesType.Equals("CONSUMPTION_PHASE2") ||
                            cSeries.seriesType.Equals("CONSUMPTION_PHASE3"))
                    {
                        if (cSeries.type.Equals("POWER") &&
                             cSeries.extras.Count > 0)
                        {
                            totalEnergiesAndCosts = GetThreePhaseEnergyAndCost(cSeries, consumptionSeries);

                            if (!totalEnergiesAndCosts.ContainsKey("notAvailable"))
                                totalEnergiesAndCosts.Add("notAvailable", 0);

                            return totalEnergiesAndCosts;
                        }
                    }
                }
            }

            // Example: consumption 10, feed 6 and own 2 give totalSelfConsumption 2,
            // totalConsumption 8 and totalFeed 4.
            totalEnergiesAndCosts.Add("totalSelfConsumption", selfConsumption);
            totalEnergiesAndCosts.Add("totalConsumption", consumption - selfConsumption);
            totalEnergiesAndCosts.Add("totalFeed", feed - selfConsumption);


            if (!totalEnergiesAndCosts.ContainsKey("notAvailable"))
                totalEnergiesAndCosts.Add("notAvailable", 0);

            return totalEnergiesAndCosts;
        }

        /// <summary>
        /// Colours the three views, then writes cost, earnings and savings, all rounded to the
        /// digit count derived from savings. The range variant leaves out the base price.
        /// </summary>
        private void SetCostText(TextView tv1, TextView tv2, TextView tv3, Dictionary<string, double> totalEnergiesAndCosts, bool isRange)
        {

            try
            {
                tv1.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetConsumptionColor()));

                tv2.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetFeedColor()));

                tv3.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetOwnConsumptionColor()));

                //Calculate the significant digits for savings since it is the least significant of both 
                //total cost (usually ~ 0.15-0.25) and savings (~ 0.001-0.003)
                costSignificantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["savings"]);

                if (!isRange)
                {
                    // Here the base price is rounded to costSignificantDigits before it is added
                    // to the rounded consumption cost. Example with 2 digits: 12.345 + 3.4567
                    // becomes 12.35 + 3.46 = 15.81.
                    tv1.Text = Math.Round(Math.Round(basePrice, costSignificantDigits) +
                                          Math.Round(totalEnergiesAndCosts["consumptionCost"], costSignificantDigits), costSignificantDigits)
                                          + " " + liveAndCostViewRefs.currencyString + " ";
                }
                else
                {
                    tv1.Text = Math.Round(totalEnergiesAndCosts["consumptionCost"], costSignificantDigits)
                                          + " " + liveAndCostViewRefs.currencyString + " ";
                }

                // Earnings are the sum of the feed reward and the self-consumption reward, each
                // rounded first, and the sum to the same digits.
                tv2.Text = Math.Round(Math.Round(totalEnergiesAndCosts["feedReward"], costSignificantDigits)
                                      + Math.Round(totalEnergiesAndCosts["selfConsumptionReward"], costSignificantDigits), costSignificantDigits)
                                      + " " + liveAndCostViewRefs.currencyString + " ";

                // Savings go to the third view. As in the rest of this block, a missing key makes
                // the catch below log the error and stop.
                tv3.Text = Math.Round(totalEnergiesAndCosts["savings"], costSignificantDigits)
                                      + " " + liveAndCostViewRefs.currencyString + " ";
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Writes consumption, feed and own consumption scaled to common units chosen from all
        /// three totals, rounded to the digit count derived from the own-consumption total.
        /// </summary>
        private void SetConsumptionText(TextView tv1, TextView tv2, TextView tv3, Dictionary<string, double> totalEnergiesAndCosts)
        {
            try
            {
                tv1.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetConsumptionColor()));

                tv2.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetFeedColor()));

                tv3.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetOwnConsumptionColor()));

                //Calculate the significant digits for own consumption since it is the least significant  
                int selfConsumptionSignificantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["totalSelfConsumption"]);

                // All three totals feed the choice of consumptionUnits and consumptionScaleFactor,
                // so the three views share one unit.
                SetConsumptionUnitsAndScaleFactor(
                    totalEnergiesAndCosts["totalConsumption"],
                    totalEnergiesAndCosts["totalFeed"],
                    totalEnergiesAndCosts["totalSelfConsumption"]);


                // Example: 5234.5 with a scale factor of -3 and 2 digits gives 5.23.
                double consumption = Math.Round((totalEnergiesAndCosts["totalConsumption"]
                                      * Math.Pow(10, consumptionScaleFactor)), selfConsumptionSignificantDigits);

                double feed = Math.Round(totalEnergiesAndCosts["totalFeed"]
                                      * Math.Pow(10, consumptionScaleFactor), selfConsumptionSignificantDigits);

                double selfConsumption = Math.Round(totalEnergiesAndCosts["totalSelfConsumption"]
                                      * Math.Pow(10, consumptionScaleFactor), selfConsumptionSignificantDigits);


                // Number and units are joined with no separating space or trailing space, unlike
                // the bidirectional text.
                tv1.Text = consumption + consumptionUnits;

                tv2.Text = feed + consumptionUnits;

                tv3.Text = selfConsumption + consumptionUnits;
            }
            catch (Exception e)
            {
               System.Console.WriteLine(e);
            }
        }
    }
}
