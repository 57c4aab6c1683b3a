/*
 * Adds the current chart state from GlobalState to a caller's analytics dictionary.
 */
using System.Collections.Generic;
using com.synonix.shared;

namespace com.synonix.shared
{
public class ChartAnalytics
{
    private GlobalState appState = GlobalState.GetInstance();
    
    /// <summary>
    /// Fills and returns the same dictionary that was passed in. Dictionary.Add throws
    /// ArgumentException if a key such as "ChartType" is already present, so each dictionary can go
    /// through only once.
    /// </summary>
    public Dictionary<string, string> AddChartDetails(Dictionary<string,string> chartAnalytics)
    {
        
        chartAnalytics.Add("ChartType", appState.selectedTab.ToString());
        chartAnalytics.Add("TimeSpan", appState.selectedTimeSpan.ToString());
        
        if(!appState.selectedTimeSpan.Equals(SynonixConstants.SelectedTimeSpan.LIVE) && !appState.selectedTab.Equals(SynonixConstants.SelectedTab.DISAGGREGATION))
        {
            chartAnalytics.Add("UsageSummaryType", appState.showUsage? "Units" : "Cost");
        }
        
        return chartAnalytics;
    }
}
}
