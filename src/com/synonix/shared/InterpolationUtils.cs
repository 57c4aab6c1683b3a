/*
 * Holds one shared, lazily created instance with the data window dataFrom to dataTo and the target
 * point count that Interpolation reads when it resamples series.
 */
namespace com.synonix.shared
{
    public class InterpolationUtils
    {
        private static InterpolationUtils interpolationUtils;
        public long dataFrom;
        public long dataTo;
        public int measurementCount;
        private InterpolationUtils() {
        }

        public static InterpolationUtils GetInstance()
        {
            if(interpolationUtils == null) 
            {
                interpolationUtils = new InterpolationUtils();
            }
            return interpolationUtils;
        }
    }
}
