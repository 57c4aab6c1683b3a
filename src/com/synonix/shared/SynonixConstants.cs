/*
 * Shared constants: the server base address, read from the SYNONIX_URL environment variable with a
 * fixed fallback, the API path that FetchData builds request URLs from, and enums for time span
 * and tab.
 */
using System;

namespace com.synonix.shared
{
    public static class SynonixConstants
    {
        public static readonly string URL = Environment.GetEnvironmentVariable("SYNONIX_URL") ?? "https://my.meterportal.example";
        
        
        public static readonly string API_PATH = "/json/AppsJSONv3.";
        
        public static readonly string API_KEY = "YOUR_API_KEY";
        
        public enum BuildingType{ COMMERCIAL , COMMERCIAL_IN_DETAIL, RESIDENTIAL}
        
        public enum SelectedTimeSpan { LIVE, DAY, MONTH, YEAR }
        
        public enum SelectedTab { CUMULATIVE, PHASES, DISAGGREGATION, OPTIONS }
        
    }
    
}
