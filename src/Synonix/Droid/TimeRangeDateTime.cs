/*
 * Holds a minimum and maximum DateTime pair as public fields.
 */
using System;

namespace Synonix.Droid
{
	public class TimeRangeDateTime
	{
		public DateTime minTime, maxTime;

		public TimeRangeDateTime ()
		{

		}
	}
}
