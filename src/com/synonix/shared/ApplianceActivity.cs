/*
 * One recorded device activity with begin and end times and energy, sortable by begin time.
 */
using System;

namespace com.synonix.shared
{
    public class ApplianceActivity : IComparable<ApplianceActivity>
    {
        public long activityId;
        public long beginTime;
        public long deviceId;
        public String deviceName;
        public String deviceType;
        public long endTime;
        public long energy;

        /// <summary>
        /// Orders by beginTime alone, and equal starts compare as 0.
        /// </summary>
        public int CompareTo(ApplianceActivity other)
        {
            return this.beginTime.CompareTo(other.beginTime);
        }
    }
}
