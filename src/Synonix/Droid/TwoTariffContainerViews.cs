/*
 * Adapts the shared live-reading and total views to a two-tariff meter with a main and a secondary
 * tariff. CalculateTotalEnergyAndCost sums the CONSUMPTION and CONSUMPTION_TARIFF2 series into a
 * dictionary with fixed key names. UpdateCostInfo and UpdateConsumptionInfo read those keys to
 * fill the total views and their hints, and also the range views while the day chart's range
 * tooltip is shown. Live readings come from the last point of the first two data series and are
 * folded into one house value, whose color shows the active tariff. When three-phase display is on
 * for an electricity container, cost and consumption go to the base class's three-phase handlers
 * instead.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using OxyPlot;

using com.synonix.shared;

using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Synonix.Droid
{
    public class TwoTariffContainerViews : AbstractContainerSpecificViews
    {
        public override void SetMenuOptionsAndLiveReadingsVisibility(bool threePhaseChecked)
        {
            // Live sale, production, price and the closing brace are shown only in three-phase
            // mode and hidden otherwise.
            if (threePhaseChecked)
            {
                menuLiveVisibility.hideLiveSale = false;
                menuLiveVisibility.hideLiveProduction = false;
                menuLiveVisibility.hideClosingBrace = false;
                menuLiveVisibility.hideLivePrice = false;
            }
            else
            {
                menuLiveVisibility.hideLiveSale = true;
                menuLiveVisibility.hideLiveProduction = true;
                menuLiveVisibility.hideClosingBrace = true;
                menuLiveVisibility.hideLivePrice = true;
            }
        }

        public override void CalculateLiveReadings(IList<List<DataPoint>> dataPointsPerSeries, IList<ConsumptionSeries> consumptionSeries)
        {
            // Both of the first two series need at least one point; otherwise the previous live
            // data stays untouched.
            if (dataPointsPerSeries[0].Count > 0 && dataPointsPerSeries[1].Count > 0)
            {
                containerLiveData.ResetDefaults();
                // The unit and liveScaleFactor are chosen from the last values of both series
                // before those values are scaled and rounded to whole numbers.
                SetLiveUnitsAndScaleFactor(dataPointsPerSeries[0][dataPointsPerSeries[0].Count - 1].Y,
                    dataPointsPerSeries[1][dataPointsPerSeries[1].Count - 1].Y, null);

                containerLiveData.gridConsumption = (float)Math.Round(dataPointsPerSeries[0][dataPointsPerSeries[0].Count - 1].Y * Math.Pow(10.0, liveScaleFactor));
                containerLiveData.feed = (float)Math.Round(dataPointsPerSeries[1][dataPointsPerSeries[1].Count - 1].Y * Math.Pow(10.0, liveScaleFactor));

                // House takes the first series' value when it is positive, or else the magnitude
                // of the second series' value, so 0 and -350 give 350. Grid and feed are then
                // cleared so that only house is shown.
                containerLiveData.house = containerLiveData.gridConsumption > 0 ? containerLiveData.gridConsumption : Math.Abs((float) containerLiveData.feed);
                containerLiveData.gridConsumption = null;
                containerLiveData.feed = null;
            }
        }

        public override void UpdateLiveReadings()
        {
            if (containerLiveData.house != null)
            {
                live = containerLiveData.house.Value;
                liveAndCostViewRefs.houseTV.Text = Convert.ToDouble(unitScaling.LimitToFourDigits(live)).ToString("G",
                                                       CultureInfo.CreateSpecificCulture(MainActivity.cultureInfo)) + " " + liveUnits;

                // The color shows which tariff is running. A non-zero last value in the first live
                // series uses the main consumption color, and zero uses the tariff 2 color.
                if (appState.liveSeries[0].valuesDecompressed[appState.liveSeries[0].valuesDecompressed.Count - 1].y != 0)
                {
                    liveAndCostViewRefs.houseTV.SetTextColor(Color.ParseColor(appState.userGroup.GetConsumptionColor()));
                }
                else
                {
                    liveAndCostViewRefs.houseTV.SetTextColor(Color.ParseColor(appState.userGroup.GetConsumptionTariff2Color()));
                }
            }
        }

        public override void SetCostViewsVisibility()
        {
            liveAndCostViewRefs.totalTV1.Visibility = ViewStates.Visible;
            liveAndCostViewRefs.totalTV2.Visibility = ViewStates.Visible;
            // A two-tariff meter uses two total views and keeps the third hidden. The range views
            // mirror this only while the range tooltip is shown.
            liveAndCostViewRefs.totalTV3.Visibility = ViewStates.Gone;
            HideRangeSelectionTextViews();
            if (appState.rangeToolTipShown == true)
            {
                liveAndCostViewRefs.timeTV.Visibility = ViewStates.Visible;
                liveAndCostViewRefs.rSTV1.Visibility = ViewStates.Visible;
                liveAndCostViewRefs.rSTV2.Visibility = ViewStates.Visible;
                liveAndCostViewRefs.rSTV3.Visibility = ViewStates.Gone;
            }
        }

        public override void UpdateCostInfo(Dictionary<string, double> totalEnergiesAndCosts)
        {
            if (totalEnergiesAndCosts == null)
            {
                // A null dictionary means there are no totals yet, so all views keep their current
                // state.
                return;
            }
            ActivateCostButton();
            SetCostViewsVisibility();

            //set consumption cost in tooltip of live reading
            if (dayChartUtils.IsTooltipShown())
            {
                // The range totals are checked too, so their views are adjusted when cost data is
                // missing there. Only the result for the whole-span totals decides whether to
                // stop.
                ChangeVisibilityIfCostDataNull(dayChartUtils.totalEnergiesAndCosts);
            }
            if (ChangeVisibilityIfCostDataNull(totalEnergiesAndCosts)) {
                return;
            }

            // Three-Phase Handling
            if (appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
            {
                // Three-phase mode needs both the user's setting and an electricity container; gas
                // or water containers always use the two-tariff path.
                UpdateThreePhaseCost(totalEnergiesAndCosts);
                return;
            }

            // Two-Tariff Meter Handling
            liveAndCostViewRefs.totalTV2.Visibility = ViewStates.Gone;
            SetCostText(liveAndCostViewRefs.totalTV1, null, totalEnergiesAndCosts, false);

            // costSignificantDigits is set by SetCostText just above, so the hint must be built
            // after that call. The hint lists the base price, the secondary cost and the main cost
            // on three lines.
            liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.base_priceString + " = " + Math.Round(basePrice, costSignificantDigits).ToString() + " " + liveAndCostViewRefs.currencyString + "\n" +
                                                liveAndCostViewRefs.secondary_consumptionString + " = " + Math.Round(totalEnergiesAndCosts["consumptionCostSecondary"], costSignificantDigits).ToString() + " " + liveAndCostViewRefs.currencyString + "\n" +
                                                liveAndCostViewRefs.main_consumptionString + " = " + Math.Round(totalEnergiesAndCosts["consumptionCostMain"], costSignificantDigits).ToString() + " " + liveAndCostViewRefs.currencyString;
          
            // Set range Text with principal colors
            if (DayChartUtils.GetInstance(MainActivity.appContext).IsTooltipShown())
            {
                SetCostText(liveAndCostViewRefs.rSTV1, liveAndCostViewRefs.rSTV2, DayChartUtils.GetInstance(MainActivity.appContext).totalEnergiesAndCosts, true);
            }
        }

        public override void UpdateConsumptionInfo(Dictionary<string, double> totalEnergiesAndCosts)
        {
            if (totalEnergiesAndCosts == null)
            {
                return;
            }

            ActivateUnitsButton();

            // Three-Phase Handling
            if (appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
            {
                UpdateThreePhaseConsumption(totalEnergiesAndCosts);
                return;
            }

            // Two-Tariff Meter Handling
            SetCostViewsVisibility();
            liveAndCostViewRefs.totalTV2.Visibility = ViewStates.Visible;
            // Unlike the cost mode, both tariffs keep their own view here, colored main and
            // secondary.
            SetConsumptionText(liveAndCostViewRefs.totalTV1, liveAndCostViewRefs.totalTV2, totalEnergiesAndCosts);

            // Each hint repeats the value already shown, under its tariff label on a second line.
            liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.main_consumptionString + "\n" + liveAndCostViewRefs.totalTV1.Text;
            liveAndCostViewRefs.totalTV2.Hint = liveAndCostViewRefs.secondary_consumptionString + "\n" + liveAndCostViewRefs.totalTV2.Text;

            // Set range Text with principal colors
            if (DayChartUtils.GetInstance(MainActivity.appContext).IsTooltipShown()) {
                // Without range totals, the range views keep their previous text.
                if (DayChartUtils.GetInstance(MainActivity.appContext).totalEnergiesAndCosts == null) {
                    return;
                }
                liveAndCostViewRefs.rSTV2.Visibility = ViewStates.Visible;
                SetConsumptionText(liveAndCostViewRefs.rSTV1, liveAndCostViewRefs.rSTV2, DayChartUtils.GetInstance(MainActivity.appContext).totalEnergiesAndCosts);
            }
        }

        public override Dictionary<string, double> CalculateTotalEnergyAndCost(ref IList<ConsumptionSeries> consumptionSeries)
        {
            // The keys written are totalMainConsumption and consumptionCostMain for CONSUMPTION,
            // and totalSecondaryConsumption and consumptionCostSecondary for CONSUMPTION_TARIFF2.
            // notAvailable is added once when no tariff is set, and other series types are
            // skipped.
            Dictionary<string, double> tmpTotalEnergiesAndCosts = new Dictionary<string, double>();

            foreach (ConsumptionSeries series in consumptionSeries)
            {
                double totalConsumption = 0;
                if (series.seriesType.Equals("CONSUMPTION"))
                {
                    totalConsumption = DataProcessing.RectangleEnergyAndCost(series, -1);
                    // Dictionary.Add throws on a repeated key, so the list must hold at most one
                    // series of each tariff type.
                    tmpTotalEnergiesAndCosts.Add("totalMainConsumption", totalConsumption);
                    if (appState.GetSelectedContainer().tariff != null)
                    {
                        // Cost is energy times the tariff price, so 120 kWh at 0.30 gives 36. The
                        // tariff must carry a price, as .Value throws on a null nullable.
                        tmpTotalEnergiesAndCosts.Add("consumptionCostMain", totalConsumption * appState.GetSelectedContainer().tariff.pricePerKWh.Value);
                    }
                    else if (!tmpTotalEnergiesAndCosts.ContainsKey("notAvailable"))
                    {
                        tmpTotalEnergiesAndCosts.Add("notAvailable", 0);
                    }
                }
                else if (series.seriesType.Equals("CONSUMPTION_TARIFF2"))
                {
                    totalConsumption = DataProcessing.RectangleEnergyAndCost(series, -1);
                    tmpTotalEnergiesAndCosts.Add("totalSecondaryConsumption", totalConsumption);
                    if (appState.GetSelectedContainer().tariff != null)
                    {
                        // The secondary series is priced with the tariff's separate secondary
                        // price, which must also be set.
                        tmpTotalEnergiesAndCosts.Add("consumptionCostSecondary", totalConsumption * appState.GetSelectedContainer().tariff.secondaryPricePerKWh.Value);
                    }
                    else if (!tmpTotalEnergiesAndCosts.ContainsKey("notAvailable"))
                    {
                        tmpTotalEnergiesAndCosts.Add("notAvailable", 0);
                    }
                }
            }
            return tmpTotalEnergiesAndCosts;
        }

        private void SetCostText(TextView tv1, TextView tv2, Dictionary<string, double> totalEnergiesAndCosts, bool isRange)
        {
            try
            {
                tv1.SetTextColor(Color.ParseColor(appState.userGroup.GetConsumptionColor()));
                // The rounding precision for every cost figure comes from the main consumption
                // cost. It is stored in costSignificantDigits so the hint can reuse it.
                costSignificantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["consumptionCostMain"]);

                // Outside a range, the total is the base price plus the main and secondary costs
                // and is written to totalTV1 whatever tv1 is; tv2 may then be null.
                if (!isRange)
                {
                    liveAndCostViewRefs.totalTV1.Text = Math.Round((Math.Round(basePrice, costSignificantDigits) +
                                                                Math.Round(totalEnergiesAndCosts["consumptionCostMain"], costSignificantDigits)) +
                                                          Math.Round(totalEnergiesAndCosts["consumptionCostSecondary"], 2), costSignificantDigits).ToString() + " " + liveAndCostViewRefs.currencyString + " ";
                }
                else
                {
                    // In a range, the main and secondary costs are shown separately, each colored
                    // like its tariff.
                    tv2.SetTextColor(Color.ParseColor(appState.userGroup.GetConsumptionTariff2Color()));
                    tv1.Text = Math.Round(totalEnergiesAndCosts["consumptionCostMain"], costSignificantDigits).ToString() + " " + liveAndCostViewRefs.currencyString + " ";
                    tv2.Text = Math.Round(totalEnergiesAndCosts["consumptionCostSecondary"], costSignificantDigits).ToString() + " " + liveAndCostViewRefs.currencyString + " ";
                }
            }
            catch (Exception e)
            {
                // A missing key, for example cost entries absent because no tariff was set, lands
                // here and is only logged, leaving the views partly updated.
                Console.WriteLine(e);
            }
        }

        private void SetConsumptionText(TextView tv1, TextView tv2, Dictionary<string, double> totalEnergiesAndCosts)
        {
            try
            {
                tv1.SetTextColor(Color.ParseColor(appState.userGroup.GetConsumptionColor()));
                tv2.SetTextColor(Color.ParseColor(appState.userGroup.GetConsumptionTariff2Color()));

                // The precision comes from the main total and is applied to both values.
                int numDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["totalMainConsumption"]);
                
                // Map the total consumption value of selected time span
                SetConsumptionUnitsAndScaleFactor(totalEnergiesAndCosts["totalMainConsumption"], totalEnergiesAndCosts["totalSecondaryConsumption"], null);
            
                // One scale factor, chosen from both totals, is applied to each, so the two views
                // share consumptionUnits.
                double totalConsumption = Math.Round(totalEnergiesAndCosts["totalMainConsumption"] * Math.Pow(10.0, consumptionScaleFactor), numDigits);
                double totalSecConsumption = Math.Round(totalEnergiesAndCosts["totalSecondaryConsumption"] * Math.Pow(10.0, consumptionScaleFactor), numDigits);

                // Set total consumption text
                tv1.Text = unitScaling.LimitToFourDigits(totalConsumption) + " " + consumptionUnits + " ";
                tv2.Text = unitScaling.LimitToFourDigits(totalSecConsumption) + " " + consumptionUnits + " ";
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
