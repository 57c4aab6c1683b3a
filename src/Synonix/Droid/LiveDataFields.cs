/*
 * Holds one shared copy of the latest live readings. Null totals mean no value has been received
 * yet, and the phase array holds three values.
 */
namespace Synonix.Droid
{
    public class LiveDataFields
    {
        public static LiveDataFields containerLiveData;
               
        public float[] phase = new float[3];
        
        public float? house ;
        public float? production;
        public float? gridConsumption ;
        public float? feed;
        public double? livePrice;

        public static LiveDataFields getInstance()
        {
            if (containerLiveData == null)
            {
                containerLiveData = new LiveDataFields();
            }
            return containerLiveData;
        }

        /// <summary>
        /// Sets every total back to null and zeroes the phases in place, so code holding the same
        /// array sees the zeros. The null check covers phase being replaced with null, since the
        /// field is public.
        /// </summary>
        public void ResetDefaults()
        {
            house = null;
            production = null;
            gridConsumption = null;
            feed = null;
            livePrice = null;
            if(phase != null)
            {
                for (int i = 0; i < phase.Length; i++)
                {
                    phase[i] = 0;
                }
            }
        }
    }
}
