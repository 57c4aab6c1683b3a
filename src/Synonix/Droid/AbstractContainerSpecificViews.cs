/*
 * Fills the live-reading and energy/cost text views on the Android screen, and serves as the
 * shared base for container-specific view classes that implement the abstract hooks. For
 * three-phase containers the data takes one path: consumption series go into
 * GetThreePhaseEnergyAndCost, which builds a dictionary of per-phase energy and cost entries plus
 * flag keys such as "tariffIsNull". UpdateThreePhaseConsumption and UpdateThreePhaseCost then
 * write that dictionary into the total views. When the range tooltip is open, they also write
 * dayChartUtils.totalEnergiesAndCosts into the range views. The tv1–tv6 fields and the unit and
 * scale-factor fields are shared state, so SetThreePhaseTVs and SetConsumptionUnitsAndScaleFactor
 * must run before the code that reads them.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using com.synonix.shared;
using OxyPlot;
using Synonix.Droid;
using Java.Text;

using System.Collections.Generic;

namespace Synonix.Droid
{
    /// <summary>
    /// Subclasses supply the abstract members below; the concrete helpers here read and write the
    /// same singleton view references and app state.
    /// </summary>
    public abstract class AbstractContainerSpecificViews : IContainerSpecificViews
    {
        /// <summary>
        /// These fields hold process-wide singletons, so changes made here, such as reassigning
        /// view references, are seen by every other user of them.
        /// </summary>
        public LiveDataFields containerLiveData = LiveDataFields.getInstance();
        public VisibilityOfMenuOptionsAndLiveReadings menuLiveVisibility = VisibilityOfMenuOptionsAndLiveReadings.getInstance();
        public LiveAndCostViewRefs liveAndCostViewRefs = LiveAndCostViewRefs.getInstance();
        public DayChartUtils dayChartUtils = DayChartUtils.GetInstance(MainActivity.appContext);
        public GlobalState appState = GlobalState.GetInstance();
        /// <summary>
        /// Formats a scaled number for display; the consumption texts pass every phase value
        /// through it.
        /// </summary>
        public LimitDigits unitScaling = new LimitDigits();
        public float? ownConsumption;
        public double basePrice;
        public DecimalFormat decimalFormat;
        public float live;
        public int costSignificantDigits;
        /// <summary>
        /// Power-of-ten exponent applied to live values; SetLiveUnitsAndScaleFactor sets it to 0
        /// for W or -3 for kW.
        /// </summary>
        public int liveScaleFactor = 0;
        /// <summary>
        /// Same idea for energy: 0 for kWh, -3 for MWh, set by SetConsumptionUnitsAndScaleFactor.
        /// </summary>
        public int consumptionScaleFactor = 0;
        public string liveUnits;
        public string consumptionUnits;
        /// <summary>
        /// tv1–tv3 point at the total views and tv4–tv6 at the range views once SetThreePhaseTVs
        /// has run; until then they are null.
        /// </summary>
        private TextView tv1;
        private TextView tv2;
        private TextView tv3;
        private TextView tv4;
        private TextView tv5;
        private TextView tv6;

        /// <summary>
        /// Hooks each container type implements to show its own live readings, consumption and
        /// cost.
        /// </summary>
        public abstract void SetMenuOptionsAndLiveReadingsVisibility(bool threePhaseChecked);
        public abstract void CalculateLiveReadings(IList<List<DataPoint>> dataPointsPerSeries,
            IList<ConsumptionSeries> consumptionSeries);
        public abstract void UpdateLiveReadings();
        public abstract void SetCostViewsVisibility();

        public abstract void UpdateCostInfo(Dictionary<string, double> totalEnergiesAndCosts);
        public abstract void UpdateConsumptionInfo(Dictionary<string, double> totalEnergiesAndCosts);
        public abstract Dictionary<string, double> CalculateTotalEnergyAndCost(
            ref IList<ConsumptionSeries> consumptionSeries);

        /// <summary>
        /// Marks the units button as selected: it is filled with the theme colour and white text,
        /// while the cost button gets theme-colour text on a fixed grey. ActivateCostButton is the
        /// mirror image.
        /// </summary>
        public void ActivateUnitsButton()
        {
            liveAndCostViewRefs.unitsButton.SetBackgroundColor(Color.ParseColor(liveAndCostViewRefs.colorString));
            liveAndCostViewRefs.unitsButton.SetTextColor(Color.White);
            liveAndCostViewRefs.costButton.SetTextColor(Color.ParseColor(liveAndCostViewRefs.colorString));
            liveAndCostViewRefs.costButton.SetBackgroundColor(Color.ParseColor("#b0b0b0"));
        }

        public void ActivateCostButton()
        {
            liveAndCostViewRefs.costButton.SetBackgroundColor(Color.ParseColor(liveAndCostViewRefs.colorString));
            liveAndCostViewRefs.costButton.SetTextColor(Color.White);
            liveAndCostViewRefs.unitsButton.SetTextColor(Color.ParseColor(liveAndCostViewRefs.colorString));
            liveAndCostViewRefs.unitsButton.SetBackgroundColor(Color.ParseColor("#b0b0b0"));
        }

        /// <summary>
        /// Returns true when a flag key has replaced the totals with an update prompt, so the
        /// caller should not write normal cost text. The range views are handled first when the
        /// tooltip is shown. basePrice is captured before any early return.
        /// </summary>
        public bool ChangeVisibilityIfCostDataNull(Dictionary<string, double> totalEnergiesAndCosts)
        {
            if (dayChartUtils.IsTooltipShown())
            {
                ChangeRangeTextVisibility(totalEnergiesAndCosts);
            }

            if (totalEnergiesAndCosts.ContainsKey("basePrice"))
            {
                this.basePrice = totalEnergiesAndCosts["basePrice"];
            }

            // A production container with a feed reward shows costs normally, so false is returned
            // here even if flag keys are also present.
            if (totalEnergiesAndCosts.ContainsKey("feedReward") &&
                appState.GetSelectedContainer().solution.Equals("PRODUCTION"))
            {
                return false;
            }

            // The checks are ordered: tariffIsNull wins over microGridTariffIsNull, which wins
            // over pvInfoIsNull. For example, keys {tariffIsNull, pvInfoIsNull} show the PV-tariff
            // prompt in the first view, hide the other two, and return true.
            if (totalEnergiesAndCosts.ContainsKey("tariffIsNull"))
            {
                liveAndCostViewRefs.totalTV3.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.totalTV2.Visibility = ViewStates.Gone;
                if (totalEnergiesAndCosts.ContainsKey("pvInfoIsNull"))
                {
                    liveAndCostViewRefs.totalTV1.Text = liveAndCostViewRefs.update_pvTariffString;
                    liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.update_pvTariffString;
                }
                else
                {
                    liveAndCostViewRefs.totalTV1.Text = liveAndCostViewRefs.update_tariffString;
                    liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.update_tariffString;
                }

                return true;
            }
            if (totalEnergiesAndCosts.ContainsKey("microGridTariffIsNull"))
            {
                liveAndCostViewRefs.totalTV3.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.totalTV2.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.totalTV1.Text = liveAndCostViewRefs.update_grid_tariffString;
                liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.update_grid_tariffString;
                return true;
            }
            // A missing PV info only triggers the prompt when there is no feed reward.
            if (totalEnergiesAndCosts.ContainsKey("pvInfoIsNull") &&
                !totalEnergiesAndCosts.ContainsKey("feedReward"))
            {
                liveAndCostViewRefs.totalTV3.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.totalTV2.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.totalTV1.Text = liveAndCostViewRefs.update_PVInfoString;
                liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.update_PVInfoString;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors the total-view checks for the range views, but checks "notAvailable" first and
        /// then shows the no-info text. Callers shown here ignore the returned flag.
        /// </summary>
        private bool ChangeRangeTextVisibility(Dictionary<string, double> totalEnergiesAndCosts)
        {
            if (totalEnergiesAndCosts.ContainsKey("notAvailable"))
            {
                liveAndCostViewRefs.rSTV3.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.rSTV2.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.rSTV1.Text = liveAndCostViewRefs.noInfoString;
                return true;
            }
            if (totalEnergiesAndCosts.ContainsKey("feedReward") &&
                appState.GetSelectedContainer().solution.Equals("PRODUCTION"))
            {
                return false;
            }
            if (totalEnergiesAndCosts.ContainsKey("tariffIsNull"))
            {
                liveAndCostViewRefs.rSTV3.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.rSTV2.Visibility = ViewStates.Gone;
                if (totalEnergiesAndCosts.ContainsKey("pvInfoIsNull"))
                {
                    liveAndCostViewRefs.rSTV1.Text = liveAndCostViewRefs.update_pvTariffString;
                    liveAndCostViewRefs.rSTV1.Hint = liveAndCostViewRefs.update_pvTariffString;
                }
                else
                {
                    liveAndCostViewRefs.rSTV1.Text = liveAndCostViewRefs.update_tariffString;
                    liveAndCostViewRefs.rSTV1.Hint = liveAndCostViewRefs.update_tariffString;
                }
                return true;
            }
            if (totalEnergiesAndCosts.ContainsKey("microGridTariffIsNull"))
            {
                liveAndCostViewRefs.rSTV3.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.rSTV2.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.rSTV1.Text = liveAndCostViewRefs.update_grid_tariffString;
                liveAndCostViewRefs.rSTV1.Hint = liveAndCostViewRefs.update_grid_tariffString;
                return true;
            }
            if (totalEnergiesAndCosts.ContainsKey("pvInfoIsNull") &&
                !totalEnergiesAndCosts.ContainsKey("feedReward"))
            {
                liveAndCostViewRefs.rSTV3.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.rSTV2.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.rSTV1.Text = liveAndCostViewRefs.update_PVInfoString;
                liveAndCostViewRefs.rSTV1.Hint = liveAndCostViewRefs.update_PVInfoString;
                return true;
            }

            return false;
        }

        public void HideRangeSelectionTextViews()
        {
            liveAndCostViewRefs.timeTV.Visibility = ViewStates.Gone;
            liveAndCostViewRefs.rSTV1.Visibility = ViewStates.Gone;
            liveAndCostViewRefs.rSTV2.Visibility = ViewStates.Gone;
            liveAndCostViewRefs.rSTV3.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Copies the Y value of the last point of each series into phase[i], so series order
        /// decides the phase. Every series must be non-empty, and the series count must fit the
        /// phase array.
        /// </summary>
        public void CalculateLiveThreePhase(IList<List<DataPoint>> dataPointsPerSeries,
            IList<ConsumptionSeries> consumptionSeries)
        {
            for (int i = 0; i < dataPointsPerSeries.Count; i++)
            {
                containerLiveData.phase[i] = (float)dataPointsPerSeries[i][dataPointsPerSeries[i].Count - 1].Y;
            }
        }

        public void UpdateLiveThreePhase()
        {
            // Reads phase[0..2], so CalculateLiveThreePhase must already have filled all three.
            live = containerLiveData.phase[0] + containerLiveData.phase[1] + containerLiveData.phase[2];

            liveAndCostViewRefs.productionTV.Text = Math.Round(live) + " W";

            liveAndCostViewRefs.productionTV.SetTextColor(Color.Black);
            liveAndCostViewRefs.productionDirectionTV.Text = " (";
            liveAndCostViewRefs.houseTV.Text = Math.Round(containerLiveData.phase[0]).ToString();
            liveAndCostViewRefs.houseTV.SetTextColor(Color.ParseColor(appState.userGroup.GetPhase1Color()));
            // Negative phases carry their own minus sign and non-negative ones get "+". For
            // example, phases 230.4, 12.6 and 7.2 show "230 (" followed by "+ 13" and "+ 7", and a
            // phase of -12.6 shows " -13".
            liveAndCostViewRefs.gridOrFeedTV.Text =
                (containerLiveData.phase[1] < 0 ? "" : "+") + " " + Math.Round(containerLiveData.phase[1]);
            liveAndCostViewRefs.gridOrFeedTV.SetTextColor(Color.ParseColor(appState.userGroup.GetPhase2Color()));
            liveAndCostViewRefs.livePhaseTV.Text = " " + (containerLiveData.phase[2] < 0 ? "" : "+") +
                                                   " " + Math.Round(containerLiveData.phase[2]);
            liveAndCostViewRefs.livePhaseTV.SetTextColor(Color.ParseColor(appState.userGroup.GetPhase3Color()));
            liveAndCostViewRefs.closingBraceTV.Text = ")";

            // When no live price is known, the price view keeps whatever text it had.
            if (containerLiveData.livePrice != null)
            {
                liveAndCostViewRefs.livePriceTV.Text =
                    DataProcessing.FormatDecimal(containerLiveData.livePrice.Value) + " ¢/kWh";
                liveAndCostViewRefs.livePriceTV.SetTextColor(Color.Black);
            }
        }

        /// <summary>
        /// For each key in series.extras, finds the consumption series of the matching phase and
        /// stores its energy from DataProcessing.RectangleEnergyAndCost under that key. It also
        /// adds a cost or flag entry based on the tariff. Keys with no matching series add nothing.
        /// SetConsumptionText and SetCostText index all three phase keys, so they expect all three
        /// to be present.
        /// </summary>
        public Dictionary<string, double> GetThreePhaseEnergyAndCost(ConsumptionSeries series,
            IList<ConsumptionSeries> consumptionSeries)
        {
            Dictionary<string, double> totalEnergiesAndCosts = new Dictionary<string, double>();

            // Holds the dictionary key for the current phase's cost. It is overwritten on each
            // match and keeps its last value between iterations.
            string cost = "notAvailable";
            double totalEnergy = 0;
            double totalCost = 0;
            bool dataPresent;

            foreach (var seriesFromExtras in series.extras)
            {
                dataPresent = false;
                // Placeholder only; it is used just when a match sets dataPresent.
                ConsumptionSeries phaseSeries = new ConsumptionSeries();
                foreach (var consumptionSeriesItem in consumptionSeries)
                {
                    if (seriesFromExtras.Key.Equals("totalConsumptionPhase1") &&
                        consumptionSeriesItem.seriesType.Equals("CONSUMPTION_PHASE1"))
                    {
                        phaseSeries = consumptionSeriesItem;
                        cost = "totalCostPhase1";
                        dataPresent = true;
                        break;
                    }
                    else if (seriesFromExtras.Key.Equals("totalConsumptionPhase2") &&
                             consumptionSeriesItem.seriesType.Equals("CONSUMPTION_PHASE2"))
                    {
                        phaseSeries = consumptionSeriesItem;
                        cost = "totalCostPhase2";
                        dataPresent = true;
                        break;
                    }
                    else if (seriesFromExtras.Key.Equals("totalConsumptionPhase3") &&
                             consumptionSeriesItem.seriesType.Equals("CONSUMPTION_PHASE3"))
                    {
                        phaseSeries = consumptionSeriesItem;
                        cost = "totalCostPhase3";
                        dataPresent = true;
                        break;
                    }
                }

                if (dataPresent)
                {
                    totalEnergy = DataProcessing.RectangleEnergyAndCost(phaseSeries, -1);
                    totalEnergiesAndCosts.Add(seriesFromExtras.Key, totalEnergy);
                    // With a tariff, cost is energy times pricePerKWh; for example, 4.5 kWh at
                    // 0.30 per kWh stores 1.35 under the phase's cost key. Without a tariff on a
                    // non-production container, one "tariffIsNull" entry with value 0 is added.
                    // The ContainsKey check keeps later phases from adding it again, since
                    // Dictionary.Add throws on a duplicate key.
                    if (appState.GetSelectedContainer().tariff != null)
                    {
                        totalCost = totalEnergy * appState.GetSelectedContainer().tariff.pricePerKWh.Value;
                        totalEnergiesAndCosts.Add(cost, totalCost);
                    }
                    else if (!totalEnergiesAndCosts.ContainsKey("tariffIsNull") &&
                             !appState.GetSelectedContainer().solution.Equals("PRODUCTION"))
                    {
                        cost = "tariffIsNull";
                        totalEnergiesAndCosts.Add(cost, totalCost);
                    }
                    else if (appState.GetSelectedContainer().solution.Equals("PRODUCTION"))
                    {
                        totalEnergiesAndCosts.Add(cost, totalCost);
                    }
                }
            }

            return totalEnergiesAndCosts;
        }

        /// <summary>
        /// SetThreePhaseTVs binds the fields before any text is written. The hint is then built
        /// from the total views. HideRangeSelectionTextViews hides the range views that
        /// SetThreePhaseTVs made visible, and the second SetThreePhaseTVs shows them again only
        /// while the range tooltip is open.
        /// </summary>
        public void UpdateThreePhaseConsumption(Dictionary<string, double> totalEnergiesAndCosts)
        {
            SetThreePhaseTVs();
            SetConsumptionText(tv1, tv2, tv3, totalEnergiesAndCosts);
            SetHintText();
            HideRangeSelectionTextViews();
            if (appState.rangeToolTipShown)
            {
                SetThreePhaseTVs();
                SetConsumptionText(tv4, tv5, tv6, dayChartUtils.totalEnergiesAndCosts);
            }
        }

        /// <summary>
        /// Makes all six views and the time view visible and colours each pair by phase, using the
        /// user group's phase colours. Callers that must not show the range views hide them
        /// afterwards.
        /// </summary>
        public void SetThreePhaseTVs()
        {
            tv1 = liveAndCostViewRefs.totalTV1;
            tv2 = liveAndCostViewRefs.totalTV2;
            tv3 = liveAndCostViewRefs.totalTV3;

            liveAndCostViewRefs.timeTV.Visibility = ViewStates.Visible;

            //For RangeSpecificViews
            tv4 = liveAndCostViewRefs.rSTV1;
            tv5 = liveAndCostViewRefs.rSTV2;
            tv6 = liveAndCostViewRefs.rSTV3;

            tv1.Visibility = tv2.Visibility = tv3.Visibility = tv4.Visibility = tv5.Visibility =
                tv6.Visibility = ViewStates.Visible;

            tv1.SetTextColor(Color.ParseColor(appState.userGroup.GetPhase1Color()));
            tv2.SetTextColor(Color.ParseColor(appState.userGroup.GetPhase2Color()));
            tv3.SetTextColor(Color.ParseColor(appState.userGroup.GetPhase3Color()));

            tv4.SetTextColor(Color.ParseColor(appState.userGroup.GetPhase1Color()));
            tv5.SetTextColor(Color.ParseColor(appState.userGroup.GetPhase2Color()));
            tv6.SetTextColor(Color.ParseColor(appState.userGroup.GetPhase3Color()));
        }

        /// <summary>
        /// These parameters shadow the fields of the same names. The unit is chosen from the sum of
        /// the rounded phase energies, and that one scale is applied to every phase so all three
        /// share a unit. For example, 6000 + 3000 + 2000 = 11000 kWh is at least 10^4, which gives
        /// MWh and factor -3, so phase 1 shows "6 MWh ".
        /// </summary>
        private void SetConsumptionText(TextView tv1, TextView tv2, TextView tv3,
            Dictionary<string, double> totalEnergiesAndCosts)
        {
            var totalConsumption = Math.Round(totalEnergiesAndCosts["totalConsumptionPhase1"], 2) +
                                   Math.Round(totalEnergiesAndCosts["totalConsumptionPhase2"], 2) +
                                   Math.Round(totalEnergiesAndCosts["totalConsumptionPhase3"], 2);

            SetConsumptionUnitsAndScaleFactor(totalConsumption, null, null);
            
            double totalEnergyPhase1 = Math.Round(
                totalEnergiesAndCosts["totalConsumptionPhase1"] * Math.Pow(10, consumptionScaleFactor), 2);
            double totalEnergyPhase2 = Math.Round(
                totalEnergiesAndCosts["totalConsumptionPhase2"] * Math.Pow(10, consumptionScaleFactor), 2);
            double totalEnergyPhase3 = Math.Round(
                totalEnergiesAndCosts["totalConsumptionPhase3"] * Math.Pow(10, consumptionScaleFactor), 2);
            
            tv1.Text = unitScaling.LimitToFourDigits(totalEnergyPhase1) + " " + consumptionUnits +" ";
            tv2.Text = unitScaling.LimitToFourDigits(totalEnergyPhase2) + " " +
                       consumptionUnits + " ";
            tv3.Text = unitScaling.LimitToFourDigits(totalEnergyPhase3) + " " +
                       consumptionUnits + " ";
        }

        /// <summary>
        /// When cost is "notAvailable", only the first total view shows the no-info text and the
        /// other two are hidden; otherwise the costs are written and the hint is refreshed. The
        /// range views follow the same rule using the chart's range dictionary.
        /// </summary>
        public void UpdateThreePhaseCost(Dictionary<string, double> totalEnergiesAndCosts)
        {
            SetThreePhaseTVs();
            if (totalEnergiesAndCosts.ContainsKey("notAvailable"))
            {
                liveAndCostViewRefs.totalTV1.Text = liveAndCostViewRefs.noInfoString;
                liveAndCostViewRefs.totalTV3.Visibility = ViewStates.Gone;
                liveAndCostViewRefs.totalTV2.Visibility = ViewStates.Gone;
            }
            else
            {
                SetCostText(tv1, tv2, tv3, totalEnergiesAndCosts);
                SetHintText();
            }

            HideRangeSelectionTextViews();
            if (appState.rangeToolTipShown)
            {
                SetThreePhaseTVs();
                if (dayChartUtils.totalEnergiesAndCosts.ContainsKey("notAvailable"))
                {
                    ChangeRangeTextVisibility(dayChartUtils.totalEnergiesAndCosts);
                    // The range views take the no-info text in the first of them.
                    tv6.Visibility = ViewStates.Gone;
                    tv5.Visibility = ViewStates.Gone;
                }
                else
                {
                    SetCostText(tv4, tv5, tv6, dayChartUtils.totalEnergiesAndCosts);
                }
            }
        }

        /// <summary>
        /// Always reads the tv1–tv3 fields, which are the total views, so it must run after
        /// SetThreePhaseTVs and after their text is set. All three views get the same combined
        /// hint.
        /// </summary>
        private void SetHintText()
        {
            string hint = "Phase1: " + tv1.Text + "  Phase2: " + tv2.Text + "  Phase3: " +
                          tv3.Text;
            tv1.Hint = tv2.Hint = tv3.Hint = hint;
        }

        /// <summary>
        /// The parameters shadow the fields. Each phase cost is rounded to two decimals and
        /// followed by the currency string, and each of the three cost keys must exist.
        /// </summary>
        private void SetCostText(TextView tv1, TextView tv2, TextView tv3,
            Dictionary<string, double> totalEnergiesAndCosts)
        {
            tv1.Text = Math.Round(totalEnergiesAndCosts["totalCostPhase1"], 2) + " " + liveAndCostViewRefs.currencyString;
            tv2.Text = Math.Round(totalEnergiesAndCosts["totalCostPhase2"], 2) + " " + liveAndCostViewRefs.currencyString;
            tv3.Text = Math.Round(totalEnergiesAndCosts["totalCostPhase3"], 2) + " " + liveAndCostViewRefs.currencyString;
        }

        /// <summary>
        /// Returns 3 for values below 0.1, which includes zero and all negatives, and 2 otherwise.
        /// For example, 0.05 gives 3 and 0.5 gives 2.
        /// </summary>
        public int NumberOfSignificantDigits(double value)
        {
            int sd = 2;
            if (value < 0.1)
            {
                sd = 3;
            }

            return sd;
        }

        /// <summary>
        /// Resets to W and factor 0 first, so each call starts fresh. It switches to kW and factor
        /// -3 when the largest magnitude reaches 100000; for example, 150000 W becomes 150 kW once
        /// scaled.
        /// </summary>
        public void SetLiveUnitsAndScaleFactor(double? value1, double? value2 = null, double? value3 = null)
        {
            liveUnits = "W";
            liveScaleFactor = 0;

            var maxValue = GetMax(value1, value2, value3);

            if (Math.Abs(maxValue) >= Math.Pow(10, 5))
            {
                liveUnits = "kW";
                liveScaleFactor = -3;
            }
        }

        /// <summary>
        /// Same pattern with a threshold of 10^4 kWh. At or above it, values are shown in MWh with
        /// factor -3.
        /// </summary>
        public void SetConsumptionUnitsAndScaleFactor(double? value1, double? value2 = null, double? value3 = null)
        {
            consumptionUnits = "kWh";
            consumptionScaleFactor = 0;

            var maxValue = GetMax(value1, value2, value3);

            if (Math.Abs(maxValue) >= Math.Pow(10, 4))
            {
                consumptionUnits = "MWh";
                consumptionScaleFactor = -3;
            }
        }

        /// <summary>
        /// Returns the argument with the largest magnitude, keeping its sign, and skips nulls. If
        /// all three are null it returns 0. Ties keep the earlier value. For example, (-5, 3, null)
        /// gives -5, which is why callers compare with Math.Abs.
        /// </summary>
        public double GetMax(double? value1, double? value2, double? value3)
        {
            var maxValue = 0.0;
            if (value1 != null && Math.Abs(value1.Value) > maxValue)
            {
                maxValue = value1.Value;
            }
            if (value2 != null && Math.Abs(value2.Value) > Math.Abs(maxValue))
            {
                maxValue = value2.Value;
            }
            if (value3 != null && Math.Abs(value3.Value) > Math.Abs(maxValue))
            {
                maxValue = value3.Value;
            }

            return maxValue;
        }

        /// <summary>
        /// Clears the total views unless only range text is requested. The range views are cleared
        /// only while the range tooltip is open, whatever the flag says.
        /// </summary>
        public void ResetAllTextViews(bool clearOnlyRangeText)
        {
            if (!clearOnlyRangeText)
            {
                liveAndCostViewRefs.totalTV1 = ResetTextView(liveAndCostViewRefs.totalTV1);
                liveAndCostViewRefs.totalTV2 = ResetTextView(liveAndCostViewRefs.totalTV2);
                liveAndCostViewRefs.totalTV3 = ResetTextView(liveAndCostViewRefs.totalTV3);
            }

            if (appState.rangeToolTipShown)
            {
                liveAndCostViewRefs.rSTV1 = ResetTextView(liveAndCostViewRefs.rSTV1);
                liveAndCostViewRefs.rSTV2 = ResetTextView(liveAndCostViewRefs.rSTV2);
                liveAndCostViewRefs.rSTV3 = ResetTextView(liveAndCostViewRefs.rSTV3);
            }
        }

        /// <summary>
        /// Only visible views lose their text; hidden views and all hints are left as they are. It
        /// returns the same view it was given, so the reassignments in ResetAllTextViews leave the
        /// references unchanged.
        /// </summary>
        public TextView ResetTextView(TextView tv)
        {
            if (tv.Visibility.Equals(ViewStates.Visible))
            {
                tv.Text = "";
            }

            return tv;
        }
    }
}
