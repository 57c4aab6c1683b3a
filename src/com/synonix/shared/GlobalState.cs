using System.Collections.Generic;
using static com.synonix.shared.SynonixConstants;

namespace com.synonix.shared
{
    /// <summary>
    /// Shared mutable app state. GetInstance has no locking, so access is expected from one thread.
    /// </summary>
    public sealed class GlobalState 
    {
        // Access this class through the singleton pattern
        static GlobalState globalState = null;
    
        public SelectedTimeSpan selectedTimeSpan;
        public SelectedTab selectedTab;
        public IList<ConsumptionSeries> liveSeries;
        public IList<ConsumptionSeries> rawDaySeries;
        public IList<Container> containers;
        public IList<Appliance> appliances;
        public IUserGroup userGroup;
        public string userId;
        public string password;
        public string apiKey = "YOUR_API_KEY";
        public string apiToken = "";
        public string deviceToken;
        
        public SynonixPushNotification lastReceivedNotification;
        
        public bool appInitialization = false;
        public bool showUsage = true;
        public bool showThreePhase = false;
        public bool absoluteChart = false;
        public bool rangeToolTipShown = false;
        public bool dayPanOrZoom = false;
        public bool renderingChart = false;
        public bool showDisaggregation = false;
        public bool showDisaggregationTab = true;
        public bool showPhaseTab = true;
        public bool onTabChange = false;
        public bool release = false;
        public bool disaggregationDataAvailable = false;
        public bool collectAnalytics = true;
        public bool analyticsEnabledAtUserGroupLevel = false;
        
        public int selectedContainerIndex = 0;
        public int maxWaitingTimeToDisplayAlert = 30000;
        public int noDataDuration;
        public int androidActivityCount;
        
        public long sleepTime = 2000; // ~2seconds
        public long timeWindowFrom;
        public long timeWindowTo;
        public long containerToAtSelection;
        public long containerFromAtSelection;
        public long lastDataTS;
        public long dayMeasurementInterval;
        public long liveCycleStartTime;

        public double valueWindowFrom;
        public double valueWindowTo;
        public double yMax;
        /// <summary>
        /// Infinity is the starting minimum, so the first value replaces it.
        /// </summary>
        public double yMin = double.PositiveInfinity;

        private GlobalState() { }

        public static GlobalState GetInstance()
        {
            return globalState ?? (globalState = new GlobalState());
        }
        
        /// <summary>
        /// Clears the session and data. Display flags, apiKey and userGroup are kept.
        /// </summary>
        public void Reset()
        {
            userId = null;
            password = null;
            containers = null;
            apiToken = null;
            selectedContainerIndex = 0;
            selectedTimeSpan = SelectedTimeSpan.LIVE;
            yMax = 0;
            yMin = double.PositiveInfinity;
            rawDaySeries = null;
            liveSeries =  null;
            androidActivityCount = 0;
            lastReceivedNotification = null;
        }

        public Container GetSelectedContainer()
        {
            // Null when containers are not loaded. An index past the end throws.
            return containers?[selectedContainerIndex];
        }

        public void UpdateWaitingTimes(ref Container container)
        {
            noDataDuration = 0;
            // 86400000 ms is one day. For an offline container the elapsed no-data time is set to
            // that limit at once, so the alert shows straight away.
            maxWaitingTimeToDisplayAlert = 86400000; // in live mode: not no data alert after 1 day, offline: no data from start
            lastDataTS = container.liveCycleStartTime;
            sleepTime = container.measurementInterval;
            if (container.offline)
            {
                noDataDuration = maxWaitingTimeToDisplayAlert;
            }
        }

        public void ResetYLimits()
        {
            // we need to call these method because the y limits do not get changed if you insert a new value
            // if the current value is lower than the current minimum or higher than the current maximum but not both.
            yMin = double.PositiveInfinity;
            yMax = 0;
        }

        /// <summary>
        /// One value can move both limits: the first value after a reset sets yMin, and yMax too
        /// when it is above 0.
        /// </summary>
        public void UpdateYLimits(double value)
        {
            if (value < yMin)
            {
                yMin = value;
            }
            if (value > yMax)
            {
                yMax = value;
            }
        }
        
    }
}
