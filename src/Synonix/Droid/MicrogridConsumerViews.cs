/*
 * Fills the live readout, energy totals and cost text for a microgrid consumer, whose house draws
 * partly from producers and partly from the grid. CalculateLiveReadings and
 * CalculateTotalEnergyAndCost turn series data into containerLiveData and a keyed dictionary.
 * UpdateLiveReadings, UpdateConsumptionInfo and UpdateCostInfo then write these into the shared
 * text views in liveAndCostViewRefs. The dictionary keys link the methods:
 * totalConsumptionFromProducers and totalConsumptionFromGrid for energy, consumptionCost and
 * consumptionCostFromProducers for cost. Three-phase electricity is handed to separate three-phase
 * helpers at each stage.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using com.synonix.shared;
using Synonix.Droid;
using OxyPlot;
using OxyPlot.Axes;
using System.Linq;
using OxyPlot.Xamarin.Android;



namespace Synonix.Droid
{
    public class MicrogridConsumerViews : AbstractContainerSpecificViews
    {

        /// <summary>
        /// Clears all four hide flags on menuLiveVisibility whether or not threePhaseChecked is
        /// set.
        /// </summary>
        public override void SetMenuOptionsAndLiveReadingsVisibility(bool threePhaseChecked)
        {
            menuLiveVisibility.hideLivePrice = false;
            menuLiveVisibility.hideLiveProduction = false;
            menuLiveVisibility.hideLiveSale = false;
            menuLiveVisibility.hideClosingBrace = false;
        }

        /// <summary>
        /// Does nothing when the first series has no points, so containerLiveData keeps its earlier
        /// values. Otherwise it needs the last consumption series, or the fourth from last in
        /// three-phase mode, to hold at least one value. In single view it also needs
        /// producersCostPerKWh to reach as far as valuesDecompressed, or the indexing throws.
        /// </summary>
        public override void CalculateLiveReadings(IList<List<DataPoint>> dataPointsPerSeries, IList<ConsumptionSeries> consumptionSeries)
        {
            if (dataPointsPerSeries[0].Count > 0)
            {
                containerLiveData.ResetDefaults();
            
                // The newest point of the first series is the live house draw.
                DataPoint liveHouseDataPoint = dataPointsPerSeries[0][dataPointsPerSeries[0].Count - 1];
                SetLiveUnitsAndScaleFactor(liveHouseDataPoint.Y);
                // Scaled by the power of ten that SetLiveUnitsAndScaleFactor chose, then rounded
                // to a whole number; with a factor of 3, a Y of 1.2346 gives 1235.
                containerLiveData.house = (float?)(System.Math.Round(liveHouseDataPoint.Y * System.Math.Pow(10, liveScaleFactor)));

                double productionCostRate = 0;
                double greenEnergyProduced;
                
                if (appState.showThreePhase)
                {
                    // In three-phase mode the production value comes from the fourth series from
                    // the end, divided by 1000, and productionCostRate stays 0.
                    greenEnergyProduced= consumptionSeries[consumptionSeries.Count - 4].valuesDecompressed[consumptionSeries[consumptionSeries.Count - 4].valuesDecompressed.Count - 1].y / System.Math.Pow(10, 3);
                }
                else
                {
                    // The rate is read at the index of the last production value, so the price
                    // matches that same sample.
                    productionCostRate = consumptionSeries[consumptionSeries.Count - 1].producersCostPerKWh[consumptionSeries[consumptionSeries.Count - 1].valuesDecompressed.Count - 1];
                    greenEnergyProduced = consumptionSeries[consumptionSeries.Count - 1].valuesDecompressed[consumptionSeries[consumptionSeries.Count - 1].valuesDecompressed.Count - 1].y / System.Math.Pow(10, 3);
                }

                
                // Producer share of the live draw in percent. For example, 0.6 produced against
                // 1.2 used gives 50. A house value of zero gives 100 while anything is produced, else 0.
                int production = containerLiveData.house.Value == 0 ? (greenEnergyProduced > 0 ? 100 : 0) : (int)System.Math.Round(greenEnergyProduced / containerLiveData.house.Value * 100);
                // Production above the house draw is capped: 2.4 against 1.2 gives 200, which is
                // stored as 100 with a grid share of 0.
                production = System.Math.Min(production, 100);
                containerLiveData.production = production;
                containerLiveData.gridConsumption = 100 - production;

                // Without a tariff, or in three-phase mode, livePrice is not written here and
                // keeps what ResetDefaults left.
                if (appState.GetSelectedContainer().tariff != null && !appState.showThreePhase)
                {
                    // The producer rate is added in full and the grid price is weighted by the
                    // grid share, then the sum is multiplied by 100 for the ¢/kWh display. With
                    // rate 0.20, grid share 50 and price 0.30 this gives (0.20 + 50 × 0.30 / 100)
                    // × 100 = 35.
                    containerLiveData.livePrice = (productionCostRate + (((double)containerLiveData.gridConsumption * appState.GetSelectedContainer().tariff.pricePerKWh) / 100)) *100;
                }
                // Feed is written as 0 on every reading.
                containerLiveData.feed = 0;
            } 
        }

        /// <summary>
        /// Builds the totals dictionary; the ref parameter is only read. In single view, the
        /// collective series gives the overall energy and the from-producer series gives the
        /// producer part, both via RectangleEnergyAndCost with -1. With no series at all the
        /// dictionary has no notAvailable key.
        /// </summary>
        public override Dictionary<string,double> CalculateTotalEnergyAndCost(ref IList<ConsumptionSeries> consumptionSeries)
        {
            Dictionary<string, double> totalEnergiesAndCosts = new Dictionary<string, double>();
            double entireConsumptionFromProducers = 0;
            double totalEnergyConsumed = 0;
            foreach (ConsumptionSeries c in consumptionSeries)
            {
                if (!appState.showThreePhase)
                {
                    if (c.seriesType.Equals(SeriesTypes.CONSUMPTION_COLLECTIVE))
                    {
                        // This is an assignment, not a sum, so with several collective series only
                        // the last one counts.
                        totalEnergyConsumed = DataProcessing.RectangleEnergyAndCost(c, -1);

                    }

                    else if (c.seriesType.Equals(SeriesTypes.CONSUMPTION_FROM_PRODUCER))
                    {
                        entireConsumptionFromProducers =  DataProcessing.RectangleEnergyAndCost(c, -1);
                        // Dictionary.Add throws on a repeated key, so a second from-producer
                        // series raises an exception.
                        totalEnergiesAndCosts.Add("totalConsumptionFromProducers", entireConsumptionFromProducers);
                    }

                    // Added once, with value 0, on the first series seen.
                    if (!totalEnergiesAndCosts.ContainsKey("notAvailable")) {
                        totalEnergiesAndCosts.Add("notAvailable", 0);
                    }
                }

                else
                {
                    if (c.seriesType.Equals(SeriesTypes.CONSUMPTION_PHASE1) || c.seriesType.Equals(SeriesTypes.CONSUMPTION_PHASE2) || c.seriesType.Equals(SeriesTypes.CONSUMPTION_PHASE3))
                    {
                        if (c.type.Equals("POWER") && c.extras.Count > 0)
                        {
                            // The first phase series of type POWER with extras decides the whole
                            // result. The dictionary is replaced and returned at once, so no grid
                            // total is added in three-phase mode.
                            totalEnergiesAndCosts = GetThreePhaseEnergyAndCost(c, consumptionSeries);
                            if (!totalEnergiesAndCosts.ContainsKey("notAvailable"))
                            {
                                totalEnergiesAndCosts.Add("notAvailable", 0);
                            }
                            return totalEnergiesAndCosts;
                        }
                    }
                }
            }

            // Grid use is the collective total minus the producer part, so 10 and 4 give 6. For
            // any other solution this key is not added.
            if (appState.GetSelectedContainer().solution.Equals(SolutionTypes.MICROGRID_CONSUMER))
            {
                totalEnergiesAndCosts.Add("totalConsumptionFromGrid", totalEnergyConsumed - entireConsumptionFromProducers);
            }
         

            return totalEnergiesAndCosts;
        }
        
         /// <summary>
         /// Shows the first two total views and hides the third. The range views change only while
         /// the range tooltip is shown.
         /// </summary>
         public override void SetCostViewsVisibility()
         {
            
            liveAndCostViewRefs.totalTV1.Visibility = ViewStates.Visible;
            liveAndCostViewRefs.totalTV2.Visibility = ViewStates.Visible;
            liveAndCostViewRefs.totalTV3.Visibility = ViewStates.Gone;
            
            if (appState.rangeToolTipShown)
            {
                liveAndCostViewRefs.timeTV.Visibility = ViewStates.Visible;
                liveAndCostViewRefs.rSTV1.Visibility = ViewStates.Visible;
                liveAndCostViewRefs.rSTV2.Visibility = ViewStates.Visible;
                liveAndCostViewRefs.rSTV3.Visibility = ViewStates.Gone;
            }
        }
         
         public override void UpdateConsumptionInfo(Dictionary<string, double> totalEnergiesAndCosts)
         {
             // A null dictionary leaves every view as it was.
             if (totalEnergiesAndCosts == null)
             {
                 return;
             }

             ActivateUnitsButton();
             
             if (appState.showThreePhase && appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
             {
                 // Three-phase electricity uses its own layout and skips the collective text and
                 // the hints below.
                 UpdateThreePhaseConsumption(totalEnergiesAndCosts);
                 return;
             }
             
             SetCostViewsVisibility();
             
            string producerKey = appState.GetSelectedContainer().producerKey;

            SetCollectiveConsumptionText(liveAndCostViewRefs.totalTV1, liveAndCostViewRefs.totalTV2, totalEnergiesAndCosts);
            // Hints are built after the text is set, so they carry the new values under their
            // labels: the producer key for the first view, the grid label for the second.
            liveAndCostViewRefs.totalTV1.Hint = producerKey + "\n" + liveAndCostViewRefs.totalTV1.Text;
            liveAndCostViewRefs.totalTV2.Hint = liveAndCostViewRefs.gridString + "\n" + liveAndCostViewRefs.totalTV2.Text;

            if (dayChartUtils.IsTooltipShown())
            {
                // The range views use the tooltip's own totals, not the dictionary passed in.
                SetCollectiveConsumptionText(liveAndCostViewRefs.rSTV1, liveAndCostViewRefs.rSTV2, dayChartUtils.totalEnergiesAndCosts);
            }
         }
        
        public override void UpdateCostInfo(Dictionary<string,double> totalEnergiesAndCosts)
        {
            // A null dictionary changes nothing; ChangeVisibilityIfCostDataNull can also end the
            // method early.
            if (totalEnergiesAndCosts == null)
            {
                return;
            }

            ActivateCostButton();

            SetCostViewsVisibility();
            
            bool changeVisibility;
            if (dayChartUtils.IsTooltipShown())
            {
                changeVisibility = ChangeVisibilityIfCostDataNull(dayChartUtils.totalEnergiesAndCosts);
            }
            changeVisibility = ChangeVisibilityIfCostDataNull(totalEnergiesAndCosts);
            if (changeVisibility)
            {
                return;
            }
                
            if (appState.showThreePhase&& appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY")){
                UpdateThreePhaseCost(totalEnergiesAndCosts);
                return;
            }

            // Must run before the hint, because SetCollectiveCostText sets costSignificantDigits,
            // which the hint rounds with.
            SetCollectiveCostText(liveAndCostViewRefs.totalTV1, liveAndCostViewRefs.totalTV2, totalEnergiesAndCosts, false);

            string producerKey = appState.GetSelectedContainer().producerKey;
            // Lists base price, producer cost and grid cost, one per line, each rounded to
            // costSignificantDigits. This indexing has no try block, so a missing cost key throws
            // here.
            liveAndCostViewRefs.totalTV1.Hint = liveAndCostViewRefs.base_priceString + " = " + System.Math.Round(basePrice, costSignificantDigits).ToString()
                    + " " + liveAndCostViewRefs.currencyString + "\n" + producerKey + " = " + System.Math.Round(totalEnergiesAndCosts["consumptionCostFromProducers"], costSignificantDigits).ToString()
                    + " " + liveAndCostViewRefs.currencyString + "\n" + liveAndCostViewRefs.gridString + " = " + System.Math.Round(totalEnergiesAndCosts["consumptionCost"], costSignificantDigits).ToString()
                    + " " + liveAndCostViewRefs.currencyString;

            if (dayChartUtils.IsTooltipShown())
            {
                if (changeVisibility)
                {
                    return;
                }
                // The range text uses the split form, producers and grid apart, from the tooltip's
                // totals.
                SetCollectiveCostText(liveAndCostViewRefs.rSTV1, liveAndCostViewRefs.rSTV2, dayChartUtils.totalEnergiesAndCosts, true);
            }
        }

        /// <summary>
        /// Shows the values CalculateLiveReadings left in containerLiveData. The house text is
        /// written only when house is set, while the production and grid shares are written every
        /// time.
        /// </summary>
        public override void UpdateLiveReadings()
        {
            if (containerLiveData.house != null)
            {
                live = (float)containerLiveData.house;
                // Only single-view values that are not electricity are shown in full; all others
                // are shortened by LimitToFourDigits first. Both branches format with the culture
                // named by MainActivity.cultureInfo.
                if (!appState.showThreePhase && !appState.GetSelectedContainer().measurementType.Equals("ELECTRICITY"))
                {
                    liveAndCostViewRefs.houseTV.Text = live.ToString("G", System.Globalization.CultureInfo.CreateSpecificCulture(MainActivity.cultureInfo)) + " " + liveUnits;
                }
                else
                {
                    liveAndCostViewRefs.houseTV.Text = System.Convert.ToDouble(unitScaling.LimitToFourDigits(live)).ToString("G", System.Globalization.CultureInfo.CreateSpecificCulture(MainActivity.cultureInfo)) + " " + liveUnits;
                }

                liveAndCostViewRefs.houseTV.SetTextColor(Color.ParseColor(appState.userGroup.GetConsumptionFromProducerColor()));
            }

            liveAndCostViewRefs.productionTV.Text = containerLiveData.production + "%";
            liveAndCostViewRefs.productionTV.SetTextColor(Color.Black);
            liveAndCostViewRefs.productionDirectionTV.Text= "→ " ;

            liveAndCostViewRefs.gridOrFeedTV.Text = containerLiveData.gridConsumption + "%";
            liveAndCostViewRefs.gridOrFeedDirectionTV.Text = " ←";
            liveAndCostViewRefs.gridOrFeedTV.SetTextColor(Color.Black);

            // When livePrice is null the price view keeps its earlier text.
            if (containerLiveData.livePrice != null)
            {
                liveAndCostViewRefs.livePriceTV.Text = DataProcessing.FormatDecimal(containerLiveData.livePrice.Value) + " ¢/kWh";              
                liveAndCostViewRefs.livePriceTV.SetTextColor(Color.Black);
               
            }           
        }

        /// <summary>
        /// Writes cost text into the given pair of views and stores costSignificantDigits, taken
        /// from consumptionCost, which UpdateCostInfo's hint reuses. Any exception, such as a
        /// missing key, is written to the console and can leave the views partly updated.
        /// </summary>
        void SetCollectiveCostText(TextView tv1, TextView tv2, Dictionary<string, double> totalEnergiesAndCosts, bool isRange)
        {
            try
            {
                tv1.SetTextColor(Color.ParseColor(appState.userGroup.GetConsumptionFromProducerColor()));
                costSignificantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["consumptionCost"]);
           
                if (!isRange)
                {
                    // The single total uses only tv1. With 2 digits, a base of 1.234 and costs of
                    // 2.1 + 0.4 give 1.23 + 2.5 = 3.73.
                    tv2.Visibility = ViewStates.Gone;
                    // The single total is base price plus grid and producer cost, each rounded
                    // first, and the sum to the same digits.
                    tv1.Text = System.Math.Round(System.Math.Round(basePrice, costSignificantDigits) + System.Math.Round((totalEnergiesAndCosts["consumptionCost"] + totalEnergiesAndCosts["consumptionCostFromProducers"]), costSignificantDigits), costSignificantDigits)
                            + " " + liveAndCostViewRefs.currencyString + " ";
                }
                else
                {
                    // In range form the producer cost goes to tv1 and the grid cost to tv2, each
                    // in its own series color.
                    tv1.SetTextColor(Color.ParseColor(appState.userGroup.GetConsumptionFromProducerColor()));
                    tv2.SetTextColor(Color.ParseColor(appState.userGroup.GetConsumptionCollectiveColor()));
                    tv2.Text = System.Math.Round(totalEnergiesAndCosts["consumptionCost"], costSignificantDigits).ToString() + " " + liveAndCostViewRefs.currencyString + " ";
                    tv1.Text = System.Math.Round(totalEnergiesAndCosts["consumptionCostFromProducers"], costSignificantDigits).ToString() + " " + liveAndCostViewRefs.currencyString + " ";
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);

            }
        }
        
        /// <summary>
        /// Writes producer and grid energy into the given pair of views. The digit count comes from
        /// the producer total alone and is applied to both values. Errors are caught and written to
        /// the console.
        /// </summary>
        void SetCollectiveConsumptionText(TextView tv1, TextView tv2, Dictionary<string, double> totalEnergiesAndCosts)
        {
            try
            {
                tv2.Visibility = ViewStates.Visible;
                tv1.SetTextColor(Color.ParseColor(appState.userGroup.GetConsumptionFromProducerColor()));
                tv2.SetTextColor(Color.ParseColor(appState.userGroup.GetConsumptionCollectiveColor()));

                int significantDigits = NumberOfSignificantDigits(totalEnergiesAndCosts["totalConsumptionFromProducers"]);
                // Sets consumptionScaleFactor and consumptionUnits from both totals, so the two
                // values share one unit.
                SetConsumptionUnitsAndScaleFactor(totalEnergiesAndCosts["totalConsumptionFromProducers"], totalEnergiesAndCosts["totalConsumptionFromGrid"]);

                // Scaled, then rounded; with a factor of 3, 0.0125 becomes 12.5 before rounding
                // and LimitToFourDigits.
                var producersEnergy = System.Math.Round(totalEnergiesAndCosts["totalConsumptionFromProducers"] * System.Math.Pow(10, consumptionScaleFactor), significantDigits);
                var gridEnergy = System.Math.Round(totalEnergiesAndCosts["totalConsumptionFromGrid"] * System.Math.Pow(10, consumptionScaleFactor), significantDigits);

                tv1.Text = unitScaling.LimitToFourDigits(producersEnergy) + " " + consumptionUnits + " ";
                tv2.Text = unitScaling.LimitToFourDigits(gridEnergy) + " " + consumptionUnits + " ";
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
            }
        }
    }
}
