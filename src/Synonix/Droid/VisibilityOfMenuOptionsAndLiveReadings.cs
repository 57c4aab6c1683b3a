/*
 * Holds one shared set of flags for hiding the live production, sale, price and closing-brace
 * readings. getInstance creates the set lazily on first use.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;

namespace Synonix.Droid
{
    public class VisibilityOfMenuOptionsAndLiveReadings
    {
        //visibility variables: sorting the options in the menu
        public static VisibilityOfMenuOptionsAndLiveReadings liveViewStates;
        /// <summary>
        /// Every flag starts false, so each reading is shown until code sets its flag.
        /// </summary>
        public bool hideLiveProduction = false;
        public bool hideLiveSale = false;
        public bool hideLivePrice = false;
        public bool hideClosingBrace = false;

        public static VisibilityOfMenuOptionsAndLiveReadings getInstance()
        {
            if (liveViewStates == null)
            {
                liveViewStates = new VisibilityOfMenuOptionsAndLiveReadings();
            }
            return liveViewStates;
        }
    }
}
