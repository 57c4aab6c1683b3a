/*
 * Contract for the views tied to one kind of container that turn chart series into live readings,
 * energy totals and cost text. In MicrogridConsumerViews, the Calculate methods store results that
 * the Update methods later display. CalculateTotalEnergyAndCost returns the keyed dictionary that
 * UpdateConsumptionInfo and UpdateCostInfo read.
 */
using System;
using System.Collections.Generic;
using com.synonix.shared;
using OxyPlot;

namespace Synonix.Droid
{
    public interface IContainerSpecificViews
    {
        void SetMenuOptionsAndLiveReadingsVisibility(bool threePhaseChecked);
        void CalculateLiveReadings(IList<List<DataPoint>> dataPointsPerSeries, IList<ConsumptionSeries> consumptionSeries);
        void CalculateLiveThreePhase(IList<List<DataPoint>> dataPointsPerSeries, IList<ConsumptionSeries> consumptionSeries);
        void UpdateLiveReadings();
        void UpdateLiveThreePhase();
        void SetCostViewsVisibility();
        void UpdateCostInfo(Dictionary<string, double> totalEnergiesAndCosts);
        void UpdateConsumptionInfo(Dictionary<string, double> totalEnergiesAndCosts);
        Dictionary<string, double> CalculateTotalEnergyAndCost(ref IList<ConsumptionSeries> consumptionSeries);
        void ResetAllTextViews(Boolean clearOnlyRangeText);
    }
}
