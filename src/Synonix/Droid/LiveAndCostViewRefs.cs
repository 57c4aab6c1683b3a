/*
 * Keeps one shared set of references to the main screen's live-reading and cost views, plus the
 * localized labels and the user group's colour used with them. getInstance creates the instance on
 * first use and returns it afterwards. GetViewReferences and GetStringReferences fill the fields,
 * and until they run the fields stay null. They don't depend on each other. Both store the context
 * they are given in ctxt, so the later call decides which context is kept.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using com.synonix.shared;
using System;

namespace Synonix.Droid
{
    public class LiveAndCostViewRefs
    {
        /// <summary>
        /// Read when the instance is built; GetStringReferences calls userGroup on it, so userGroup
        /// must be set before that call or it throws a NullReferenceException.
        /// </summary>
        private GlobalState appState = GlobalState.GetInstance();

        /// <summary>
        /// The public static holder behind getInstance; setting it back to null makes the next
        /// getInstance call build a new instance with empty fields.
        /// </summary>
        public static LiveAndCostViewRefs liveAndCostViewRefs;

        public Context ctxt;

        /// <summary>
        /// These two are looked up as TextViews from the first reading's unit and cost ids, not as
        /// Button widgets.
        /// </summary>
        public TextView unitsButton;
        public TextView costButton;

        public TextView totalTV1;
        public TextView totalTV2;
        public TextView totalTV3;

        public TextView productionTV;
        public TextView productionLegendTV;
        public TextView productionDirectionTV;

        public TextView houseTV;
        public TextView houseLegendTV;

        public TextView gridOrFeedTV;
        public TextView gridOrFeedLegendTV;
        public TextView gridOrFeedDirectionTV;

        public TextView livePriceTV;
        public TextView livePriceLegendTV;

        public TextView livePhaseTV;
        public TextView livePhaseLegendTV;

        public TextView closingBraceTV;
        public TextView timeTV;

        /// <summary>
        /// Filled from the tv_peak_1 to tv_peak_3 ids.
        /// </summary>
        public TextView rSTV1;
        public TextView rSTV2;
        public TextView rSTV3;

        /// <summary>
        /// Each label stays null until GetStringReferences runs, so reading one earlier gives null
        /// rather than text.
        /// </summary>
        public string productionString = null;
        public string consumptionString = null;
        public string to_gridString = null;
        public string from_gridString = null;
        public string gridString = null;
        public string priceString = null;

        public string update_pvTariffString = null;
        public string update_tariffString = null;
        public string update_grid_tariffString = null;

        public string update_PVInfoString = null;

        public string costString = null;
        public string earningsString = null;
        public string savingsString = null;
        public string self_consumption_rewardString = null;

        public string main_consumptionString = null;
        public string self_consumptionString = null;
        public string secondary_consumptionString = null;

        public string base_priceString = null;
        /// <summary>
        /// The only string not read from resources; it comes from the current user group's primary
        /// colour.
        /// </summary>
        public string colorString = null;

        public string currencyString = null;
        public string unitsString = null;

        /// <summary>
        /// Filled from the level_Small resource.
        /// </summary>
        public string noInfoString = null;

        public LinearLayout costLayout;

        /// <summary>
        /// Lazily creates the single instance on the first call and hands back that same object on
        /// every later call.
        /// </summary>
        public static LiveAndCostViewRefs getInstance()
        {
            if (liveAndCostViewRefs == null)
            {
                liveAndCostViewRefs = new LiveAndCostViewRefs();
            }
            return liveAndCostViewRefs;
        }

        /// <summary>
        /// c is never reassigned, so ref only makes callers pass a variable. Every lookup casts the
        /// context to MainActivity, which throws InvalidCastException for any other context.
        /// FindViewById searches the activity's current content view, so a field gets null if its
        /// id is not in the layout that is set.
        /// </summary>
        public void GetViewReferences(ref Context c)
        {

            ctxt = c;
            totalTV1 = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_first_reading);
            totalTV2 = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_second_reading);
            totalTV3 = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_third_reading);
            timeTV = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_time);


            rSTV1 = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_peak_1);
            rSTV2 = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_peak_2);
            rSTV3 = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_peak_3);


            productionTV = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_live_production);
            houseTV = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_live_consumption);          //initializing tvHouse
            gridOrFeedTV = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_live_gridorFeed);
            livePhaseTV = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_live_phases);
            livePriceTV = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_live_price);
            closingBraceTV =((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_closing_brace);

            productionDirectionTV = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_live_production_direction);
            gridOrFeedDirectionTV = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_live_gridorfeed_direction);

            unitsButton = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_first_reading_unit);
            costButton = ((MainActivity)ctxt).FindViewById<TextView>(Resource.Id.tv_first_reading_cost);

            // Same cost_container id that ToggleViewsVisibility shows and hides.
            costLayout = ((MainActivity)ctxt).FindViewById<LinearLayout>(Resource.Id.cost_container);
            

        }

        /// <summary>
        /// Resolves each label in the language of the given context, so the texts follow the locale
        /// active when this runs.
        /// </summary>
        public void  GetStringReferences(ref Context c)
        {
            ctxt = c;
            productionString = ctxt.GetString(Resource.String.production);
            consumptionString = ctxt.GetString(Resource.String.consumption);
            to_gridString = ctxt.GetString(Resource.String.to_grid);
            from_gridString = ctxt.GetString(Resource.String.from_grid);
            gridString = ctxt.GetString(Resource.String.grid);
            priceString = ctxt.GetString(Resource.String.price);
            // Depends on appState.userGroup being set; see appState.
            colorString = appState.userGroup.GetPrimaryColor();


            update_pvTariffString = ctxt.GetString(Resource.String.update_pvTariffString);
            update_PVInfoString = ctxt.GetString(Resource.String.update_PVInfoString);
            update_tariffString = ctxt.GetString(Resource.String.update_tariffString);
            update_grid_tariffString = ctxt.GetString(Resource.String.update_grid_tariffString);

            costString = ctxt.GetString(Resource.String.cost);
            earningsString = ctxt.GetString(Resource.String.earnings);
            savingsString = ctxt.GetString(Resource.String.savings);
            self_consumption_rewardString = ctxt.GetString(Resource.String.self_consumption_reward);

            main_consumptionString = ctxt.GetString(Resource.String.main_consumption);
            self_consumptionString = ctxt.GetString(Resource.String.self_consumption);
            secondary_consumptionString = ctxt.GetString(Resource.String.secondary_consumption);

            base_priceString = ctxt.GetString(Resource.String.base_price);
            currencyString = ctxt.GetString(Resource.String.currency);
            unitsString = ctxt.GetString(Resource.String.units);

            // noInfoString takes its text from the level_Small resource.
            noInfoString = ctxt.GetString(Resource.String.level_Small);

        }

    }

}
