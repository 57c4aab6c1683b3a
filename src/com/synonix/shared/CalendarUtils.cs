/*
 * Converts between DateTime values and millisecond Unix timestamps, and builds day, month or year
 * TimeRanges around a timestamp in local time. GetTimeRange and AddToScope read a timestamp back
 * as local time, snap it to the start of the unit, and turn both bounds into milliseconds with
 * ToUnixTime's offset correction. AddToScope then checks the new range against the selected
 * container's measurement span in GlobalState and keeps the old range if they do not overlap.
 */
using System;
namespace com.synonix.shared
{
    public class CalendarUtils
    {
        /// <summary>
        /// The timestamp counts milliseconds from 1970-01-01 00:00. With adjustOffSet the result is
        /// marked UTC and converted to local time. Without it the Kind stays Unspecified, and a
        /// later ToLocalTime call treats such a value as UTC, which is how the methods below use
        /// it.
        /// </summary>
        public static DateTime ConvertUnixTimeStamp(long unixTimeStamp, bool adjustOffSet = false) 
        {
            if (adjustOffSet)
            {
                var dateTime = new DateTime(1970,1,1,0,0,0).AddMilliseconds(unixTimeStamp);
                dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
                return dateTime.ToLocalTime();
            }
            else
            {
                return new DateTime(1970,1,1,0,0,0).AddMilliseconds(unixTimeStamp);
            }
        }
    
        
        public static long ToUnixTime(DateTime date, bool adjustOffSet = true) 
        {
            DateTime epoch = new DateTime(1970,1,1,0,0,0);
            if (adjustOffSet)
            {
                // Treats date as local wall time, so the local UTC offset at that date is
                // subtracted. Example: 1970-01-01 01:00 at UTC+1 gives 3,600,000 - 3,600,000 = 0.
                return Convert.ToInt64((date - epoch).TotalMilliseconds - TimeZone.CurrentTimeZone.GetUtcOffset(date).TotalMilliseconds);
            }
            else
            {
                return Convert.ToInt64((date - epoch).TotalMilliseconds);
            }
        }
    
        public static TimeRange GetTimeRange(DateTime time, TimeRange.Scope scope, bool adjustOffSet = true)
        {
            return GetTimeRange(ToUnixTime(time, adjustOffSet), scope);
        }
        
        public static TimeRange GetTimeRange(long timeStamp, TimeRange.Scope scope) 
        {
            // Each bound is built from local midnight and converted with the offset for its own
            // date, so a day that crosses a daylight saving change spans 23 or 25 hours.
            DateTime datetime = ConvertUnixTimeStamp(timeStamp).ToLocalTime();
            long res_start, res_end;
                
            switch (scope) 
            {
                    
            // Example: a timestamp at 14:00 local on the 15th gives 00:00 on the 15th to 00:00 on
            // the 16th. The to bound is the start of the next unit.
            case TimeRange.Scope.Day:
                res_start = ToUnixTime(new DateTime(datetime.Year, datetime.Month, datetime.Day));
                res_end = ToUnixTime(new DateTime(datetime.Year, datetime.Month, datetime.Day).AddDays(1));
                    
                break;
                    
            case TimeRange.Scope.Month:
                res_start = ToUnixTime(new DateTime(datetime.Year, datetime.Month, 1));
                res_end = ToUnixTime(new DateTime(datetime.Year, datetime.Month, 1).AddMonths(1));
                    
                break;
                    
            case TimeRange.Scope.Year:
                res_start = ToUnixTime(new DateTime(datetime.Year, 1, 1));
                res_end = ToUnixTime(new DateTime(datetime.Year, 1, 1).AddYears(1));
                    
                break;
                    
            // Live and any other scope return null, so callers must handle a missing range.
            default:
                return null;
                    
            }
                
            return new TimeRange(res_start, res_end);
        }

        public static TimeRange AddToScope(TimeRange timeRange, TimeRange.Scope scope, int increment) 
        {
            // Only from is used, so the old range's length does not matter; the new bounds come
            // from the snapped unit start.
            DateTime datetime = ConvertUnixTimeStamp(timeRange.from).ToLocalTime();
            long res_start, res_end;

            switch (scope) 
            {
            
            case TimeRange.Scope.Day:
                datetime = new DateTime(datetime.Year, datetime.Month, datetime.Day).AddDays(increment);
            
                res_start = ToUnixTime(datetime);
                res_end = ToUnixTime(new DateTime(datetime.Year, datetime.Month, datetime.Day).AddDays(1));
            
                break;
            
            case TimeRange.Scope.Month:
                // Example: a from in January 2021 with increment -1 snaps to 1 January, moves to 1
                // December 2020, and ends at 1 January 2021.
                datetime= new DateTime(datetime.Year, datetime.Month, 1).AddMonths(increment);
            
                res_start = ToUnixTime(datetime);
                res_end = ToUnixTime(new DateTime(datetime.Year, datetime.Month, 1).AddMonths(1));
            
                break;

            case TimeRange.Scope.Year:
                datetime = new DateTime(datetime.Year, 1, 1).AddYears(increment); 
            
                res_start = ToUnixTime(datetime);
                res_end = ToUnixTime(new DateTime(datetime.Year, 1, 1).AddYears(1));
            
                break;

            default:
                return null;

            }

            var newTimeRange =  new TimeRange(res_start, res_end);
            
            // Keeps the caller at the old range when the moved one falls outside the container's
            // data, so paging stops at the first or last measurement.
            if (!IsValidRange(newTimeRange))
            {
                return timeRange;
            }
            
            return newTimeRange;
        }

        
        public static bool IsWeekEnd(long timeStamp)
        {
            // The weekday is taken in local time, not UTC.
            var date = ConvertUnixTimeStamp(timeStamp).ToLocalTime();
            
            if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
            {
                return true;
            }
            return false;
        }

        public static bool IsSunday(long timeStamp)
        {
            var date = ConvertUnixTimeStamp(timeStamp).ToLocalTime();
            if (date.DayOfWeek == DayOfWeek.Sunday)
            {
                return true;
            }
            return false;
        }

        public static bool IsValidRange(TimeRange period)
        {
            long start = period.from;
            long end = period.to;
            
            if(end < start)
            {
                return false;
            }

            // Needs loaded containers. When GlobalState.containers is null, GetSelectedContainer
            // returns null and reading its fields throws.
            var container = GlobalState.GetInstance().GetSelectedContainer();
            
            var containerStart = container.firstMeasurementTime;
            var containerEnd = container.lastMeasurementTime;
            
            // The range must overlap the container span, and touching end points do not count: a
            // range whose end equals firstMeasurementTime is rejected.
            if(end <= containerStart || start >= containerEnd)
            {
                return false;
            }

            return true;
        }

    }
}
