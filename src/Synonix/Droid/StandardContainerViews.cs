/*
 * Fills the live-reading, total and cost views for a container whose data comes from series typed
 * CONSUMPTION, covering electricity containers and, by measurementType, gas and water ones.
 * CalculateLiveReadings stores a newest value in containerLiveData.house, which UpdateLiveReadings
 * then formats, so the calculation has to run first. CalculateTotalEnergyAndCost gathers totals
 * and costs into a dictionary whose keys depend on measurementType and three-phase mode, and
 * UpdateCostInfo and UpdateConsumptionInfo read those keys back through SetStandardCostText and
 * SetStandardConsumptionText. Three-phase electricity containers go to the inherited three-phase
 * handlers, and phase series replace the single-series totals.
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
using Android.Text.Style;
using Android.Util;
using Android.Support.Design.Widget;
using TabLayout = Android.Support.Design.Widget.TabLayout;
using com.synonix.shared;

using System.Globalization;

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
using Android.Database.Sqlite;
using Android.Database;
using OxyPlot;

namespace Synonix.Droid
{
    public class StandardContainerViews : AbstractContainerSpecificViews
    {
        /// <summary>
        /// All four menu entries, live sale included, follow the three-phase switch together.
        /// </summary>
        public override void SetMenuOptionsAndLiveReadingsVisibility(bool threePhaseChecked)
        {
            if (threePhaseChecked == false)
            {
                menuLiveVisibility.hideLiveProduction = true;
                menuLiveVisibility.hideLiveSale = true;
                menuLiveVisibility.hideClosingBrace = true;
                menuLiveVisibility.hideLivePrice = true;
            }
            else
            {
                menuLiveVisibility.hideLiveProduction = false;
                menuLiveVisibility.hideLiveSale = false;
                menuLiveVisibility.hideClosingBrace = false;
                menuLiveVisibility.hideLivePrice = false;
            }
        }

        public override void CalculateLiveReadings(IList<List<DataPoint>> dataPointsPerSeries, IList<ConsumptionSeries> consumptionSeries)
        {
            // Gas and water meters without three-phase mode show flow in m³/h with no scaling and
            // one decimal. With three-phase on, the last POWER series, as the chart plots it in W, sets the value.
            if (appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY") == false)
            {
                if (appState.showThreePhase == false)
                {
                    // Units and scale are fixed here instead of being chosen by
                    // SetLiveUnitsAndScaleFactor.
                    liveUnits = "m³/h";
                    liveScaleFactor = 0;
                    // As in the electricity branch, a first series without new points keeps the last value.
                    if (dataPointsPerSeries[0].Count > 0)
                        containerLiveData.house = (float?)(Math.Round(dataPointsPerSeries[0][dataPointsPerSeries[0].Count - 1].Y * Math.Pow(10, liveScaleFactor), 1));
                }
                else
                {
                    // Each POWER series must hold at least one decompressed value, because its
                    // last entry is indexed without a count check.
                    foreach (ConsumptionSeries cs in consumptionSeries)
                    {
                        // Every POWER series overwrites the house value, so the last one in
                        // the list wins.
                        if (cs.type.Equals("POWER"))
                        {
                            // The raw value is multiplied by 10^-3 before units are chosen, and
                            // the next line folds the same -3 into the exponent; if
                            // liveScaleFactor came out 0, a raw 2600 becomes 2.6 and is stored as
                            // 3 after whole-number rounding.
                            SetLiveUnitsAndScaleFactor(cs.valuesDecompressed[cs.valuesDecompressed.Count - 1].y * Math.Pow(10, -3));
                            containerLiveData.house = (float?)Math.Round(cs.valuesDecompressed[cs.valuesDecompressed.Count - 1].y * Math.Pow(10, -3 + liveScaleFactor));
                        }
                    }
                }
            }
            else if (dataPointsPerSeries[0].Count > 0)
            {
                // Electricity resets containerLiveData before writing; the gas and water branches
                // above do not.
                containerLiveData.ResetDefaults();
                SetLiveUnitsAndScaleFactor(dataPointsPerSeries[0][dataPointsPerSeries[0].Count - 1].Y);
                containerLiveData.house = (float?)(Math.Round(dataPointsPerSeries[0][dataPointsPerSeries[0].Count - 1].Y * Math.Pow(10, liveScaleFactor)));
            }

        }

        public override void UpdateLiveReadings()
        {
            if (containerLiveData.house.HasValue)
            {
                live = (float)containerLiveData.house;

                // Single-phase gas and water values already carry one decimal and fixed units, so
                // they skip LimitToFourDigits; every other case is trimmed to four digits first.
                if (!appState.showThreePhase && !appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
                {
                    liveAndCostViewRefs.houseTV.Text = live.ToString("G", CultureInfo.CreateSpecificCulture(MainActivity.cultureInfo)) + " " + liveUnits;
                }
                else
                {
                    liveAndCostViewRefs.houseTV.Text = Convert.ToDouble(unitScaling.LimitToFourDigits(live)).ToString("G", CultureInfo.CreateSpecificCulture(MainActivity.cultureInfo)) + " " + liveUnits;
                }
                // The live value always uses the user group's consumption colour, whatever the
                // measurement type.
                liveAndCostViewRefs.houseTV.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetConsumptionColor()));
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
            if(appState.rangeToolTipShown)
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
            // Only this second check decides the return below; the range result is overwritten.
            visibilityChanged = ChangeVisibilityIfCostDataNull(totalEnergiesAndCosts);

            // A prompt shown in place of missing cost data returns early, so the later
            // visibilityChanged check is never reached with true.
            if (visibilityChanged)
            {
                return;
            }
            else if (appState.showThreePhase == true && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
            {
                // Unlike in ProductionContainerViews, notAvailable is not set before the
                // three-phase call.
                UpdateThreePhaseCost(totalEnergiesAndCosts);
                return;
            }
            if(visibilityChanged)
            {
                return;
            }
            // SetStandardCostText has to run before the hint, because it sets
            // costSignificantDigits, which the hint's rounding reads.
            SetStandardCostText(liveAndCostViewRefs.totalTV1, totalEnergiesAndCosts, false);
            // The hint shows the total followed by its two parts, basePrice and consumptionCost,
            // each rounded to the same digits; consumptionCost is indexed here outside any try.
            liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.from_gridString + "\n" + liveAndCostViewRefs.totalTV1.Text + " (" + Math.Round(basePrice, costSignificantDigits) + " + " + Math.Round(totalEnergiesAndCosts["consumptionCost"], costSignificantDigits) + ")";
  

            if (dayChartUtils.IsTooltipShown())
            {
                // With isRange true, the range view shows consumptionCost alone, without
                // basePrice.
                SetStandardCostText(liveAndCostViewRefs.rSTV1, dayChartUtils.totalEnergiesAndCosts, true);
                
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
            SetStandardConsumptionText(liveAndCostViewRefs.totalTV1, totalEnergiesAndCosts);
            liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.consumptionString + "\n" + liveAndCostViewRefs.totalTV1.Text;

            if (dayChartUtils.IsTooltipShown())
            {
                // The range dictionary is not null-checked here; a null one fails inside the try
                // of SetStandardConsumptionText and is only logged.
                SetStandardConsumptionText(liveAndCostViewRefs.rSTV1, dayChartUtils.totalEnergiesAndCosts);
            }
        }

        /// <summary>
        /// For each CONSUMPTION series it adds an energy total and either a cost or notAvailable.
        /// Keys go in with Add, so the list should hold only one counted CONSUMPTION series, since
        /// a second would throw on the duplicate key.
        /// </summary>
        public override Dictionary<string, double> CalculateTotalEnergyAndCost(ref IList<ConsumptionSeries> consumptionSeries)
        {
            Dictionary<string, double> totalEnergiesAndCosts = new Dictionary<string, double>();

            foreach (ConsumptionSeries cs in consumptionSeries)
            {
                double rectangleVcEnergy = 0.0;

                if (cs.seriesType.Equals("CONSUMPTION"))
                {
                    // Single-phase gas or water: only VOLUME_FLOW series count, and the total goes
                    // under a key named for the medium.
                    if (appState.showThreePhase == false && !appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
                    {
                        if (!cs.type.Equals("VOLUME_FLOW"))
                        {
                            continue;
                        }

                        rectangleVcEnergy = DataProcessing.RectangleEnergyAndCost(cs);
                        // A measurementType other than GAS or WATER adds no total here, though the
                        // cost below is still added.
                        if (appState.GetSelectedContainer().measurementType.Equals("GAS"))
                        {
                            totalEnergiesAndCosts.Add("totalGasConsumption", rectangleVcEnergy);
                        }
                        else if (appState.GetSelectedContainer().measurementType.Equals("WATER"))
                        {
                            totalEnergiesAndCosts.Add("totalWaterConsumption", rectangleVcEnergy);
                        }

                    }
                    else
                    {
                        // Three-phase or electricity: a non-electricity VOLUME_FLOW series is
                        // skipped, so other series types supply totalConsumption.
                        if (!appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY") && cs.type.Equals("VOLUME_FLOW"))
                        {
                            continue;
                        }

                        rectangleVcEnergy = DataProcessing.RectangleEnergyAndCost(cs);
                        totalEnergiesAndCosts.Add("totalConsumption", rectangleVcEnergy);

                    }

                    if (appState.GetSelectedContainer().tariff != null)
                    {
                        // Cost is energy times the tariff's pricePerKWh, so 12.5 times 0.30 gives
                        // 3.75; without a tariff, notAvailable is set instead.
                        totalEnergiesAndCosts.Add("consumptionCost", rectangleVcEnergy * (double)appState.GetSelectedContainer().tariff.pricePerKWh);
                    }
                    else
                    {
                        totalEnergiesAndCosts.Add("notAvailable", 0.0);
                    }


                }
                else if (cs.seriesType.Equals("CONSUMPTION_PHASE1") || cs.seriesType.Equals("CONSUMPTION_PHASE2") || cs.seriesType.Equals("CONSUMPTION_PHASE3"))
                {
                    // Three-phase data present, calculate the total energy usage and cost due to different tariffs each day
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


            // With no CONSUMPTION series or qualifying phase series, the dictionary comes back
            // empty.
            return totalEnergiesAndCosts;
        }
        private void SetStandardCostText(TextView tv1, Dictionary<string, double> totalEnergiesAndCosts, bool isRange)
        {
            try
            {
                tv1.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetConsumptionColor()));

                // Digits come from consumptionCost alone and are stored in costSignificantDigits,
                // which UpdateCostInfo reuses for its hint.
                costSignificantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["consumptionCost"]);
                // Example with 2 digits: basePrice 10.004 and cost 5.006 round to 10.00 and 5.01,
                // which are shown as 15.01.
                if(!isRange)
                {
                    // Each part is rounded separately before adding, so the sum can differ
                    // slightly from rounding the exact total; the sum is rounded to the parts' digits.
                    tv1.Text = Math.Round(Math.Round(basePrice, costSignificantDigits) + Math.Round(totalEnergiesAndCosts["consumptionCost"], costSignificantDigits), costSignificantDigits).ToString() + " " + liveAndCostViewRefs.currencyString + " ";
                }
                else
                {
                    // A range shows only the consumption cost for the selected span; basePrice is
                    // left out.
                    tv1.Text = Math.Round(totalEnergiesAndCosts["consumptionCost"], costSignificantDigits).ToString() + " " + liveAndCostViewRefs.currencyString + " ";
                }
            }
            catch(Exception e)
            {
                // A missing key or a null dictionary ends up here, with the colour already changed
                // and the old text kept.
                Console.WriteLine(e);
            }

        }
        private void SetStandardConsumptionText(TextView tv1, Dictionary<string, double> totalEnergiesAndCosts)
        {
            try
            {
                // roundedValue stays 0 when a non-electricity container is neither GAS nor WATER,
                // so the view then reads 0 m³.
                double roundedValue = 0.0;
                int significantDigits = 0;
                tv1.SetTextColor(Android.Graphics.Color.ParseColor(appState.userGroup.GetConsumptionColor()));
                if (!appState.showThreePhase && !appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
                {
                    // The unit is fixed for both gas and water, replacing whatever
                    // SetConsumptionUnitsAndScaleFactor last set.
                    consumptionUnits = "m³";
                    // Since Gas is a volume flow type, we display consumption as cubic meters
                    if (appState.GetSelectedContainer().measurementType.Equals("GAS"))
                    {
                        // Gas totals are already in m³, so they are not scaled.
                        consumptionScaleFactor = 0;
                        significantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["totalGasConsumption"]);
                        roundedValue = Math.Round(totalEnergiesAndCosts["totalGasConsumption"] * Math.Pow(10, consumptionScaleFactor), significantDigits);

                    }
                    else if (appState.GetSelectedContainer().measurementType.Equals("WATER"))
                    {
                        significantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["totalWaterConsumption"]);
                        // Water totals are already in m³, so they are not scaled.
                        consumptionScaleFactor = 0;
                        roundedValue = Math.Round(totalEnergiesAndCosts["totalWaterConsumption"] * Math.Pow(10, consumptionScaleFactor), significantDigits);

                    }

                }
                else
                {
                    // Digits come from the unscaled total, while the rounding applies them to the
                    // scaled value.
                    significantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["totalConsumption"]);
                    // Sets consumptionUnits and consumptionScaleFactor, which the rounding below
                    // and the final text read.
                    SetConsumptionUnitsAndScaleFactor(totalEnergiesAndCosts["totalConsumption"]);

                    roundedValue = Math.Round(totalEnergiesAndCosts["totalConsumption"] * Math.Pow(10, consumptionScaleFactor), significantDigits);

                }
                // The rounded value is trimmed again by LimitToFourDigits before the units are
                // appended.
                tv1.Text = unitScaling.LimitToFourDigits(roundedValue) + " " + consumptionUnits + " ";
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
            }

        }
    }
}
