/*
 * Holds the fixed strings of an event vocabulary as public static fields. There are names for what
 * happened (LOGIN, ZOOM, APP_REFRESHED), keys that label a detail of an event (LOGIN_STATUS,
 * CHART_TYPE, EXCEPTION_TYPE), and words that fill those keys (LOGIN_SUCCESSFUL, UNITS, PAN_LEFT).
 * The class has no methods and no state beyond these fields, so other code reads them by name.
 * Blank lines split the fields into groups, and in the first groups a key sits next to the values
 * it takes. The fields are static but not readonly, so an assignment anywhere changes the string
 * that every later reader gets.
 */
namespace com.synonix.shared
{
    public static class AnalyticsKeysAndValues
    {
        /// <summary>
        /// UPDATE_TYPE is the key of this group, with UPDATE_MINOR or UPDATE_MAJOR as its value;
        /// those two hold "MINOR" and "MAJOR", not their field names.
        /// </summary>
        public static string UPDATE_AVAILABLE = "UPDATE_AVAILABLE";
        public static string UPDATE_TYPE = "UPDATE_TYPE";
        public static string UPDATE_MINOR = "MINOR";
        public static string UPDATE_MAJOR = "MAJOR";

        /// <summary>
        /// LOGIN_STATUS takes LOGIN_SUCCESSFUL or LOGIN_FAILED as its value.
        /// </summary>
        public static string LOGIN = "LOGIN";
        public static string LOGIN_STATUS = "LOGIN_STATUS";
        public static string LOGIN_SUCCESSFUL = "LOGIN_SUCCESSFUL";
        public static string LOGIN_FAILED = "LOGIN_FAILED";
        

        public static string LOGGED_OUT = "LOGGED_OUT";
        

        /// <summary>
        /// USER_TYPE takes DEMO_USER or REGISTERED_USER as its value.
        /// </summary>
        public static string USER_TYPE = "USER_TYPE";
        public static string DEMO_USER = "DEMO_USER";
        public static string REGISTERED_USER = "REGISTERED_USER";

        public static string APP_REFRESHED = "APP_REFRESHED";

        /// <summary>
        /// These two opt values pair with the ANALYTICS_OPT_TYPE key declared just below.
        /// </summary>
        public static string ANALYTICS_OPTOUT = "ANALYTICS_OPTOUT";
        public static string ANALYTICS_OPTIN = "ANALYTICS_OPTIN";

        public static string ANALYTICS_OPT_TYPE = "ANALYTICS_OPT_TYPE";

        /// <summary>
        /// Screen, control and action names, mixed with keys such as CHART_TYPE, NAVIGATION_TYPE
        /// and SUMMARY_TYPE.
        /// </summary>
        public static string ANALYTICS = "ANALYTICS";
        public static string SCREEN = "SCREEN";
        public static string TOUR = "TOUR";
        public static string CHART = "CHART";
        public static string CHART_TYPE = "CHART_TYPE";
        public static string TIMESPAN = "TIMESPAN";
        public static string NAVIGATION = "NAVIGATION";
        public static string NAVIGATION_TYPE = "NAVIGATION_TYPE";
        public static string Y_AXIS_LOWER_LIMIT = "Y_AXIS_LOWER_LIMIT";
        public static string ZOOM = "ZOOM";
        public static string PAN = "PAN";
        public static string REGION_SELECTED = "REGION_SELECTED";
        public static string UNITS_AND_COSTS = "UNITS_AND_COSTS";
        public static string SUMMARY_TYPE = "SUMMARY_TYPE";
        public static string SUMMARY_TOOLTIP = "SUMMARY_TOOLTIP";
        public static string APPLIANCE_ACTIVITIES = "APPLIANE_ACTIVITIES";
        public static string APPLIANCE_VISIBLE = "APPLIANCE_VISIBLE";
        public static string APPLIANCE_HIDDEN = "APPLIANCE_HIDDEN";
        public static string CHART_TOOLTIP = "CHART_TOOLTIP";
        public static string ABSOLUTE_OR_RELATIVE = "ABSOLUTE_OR_RELATIVE";
        public static string NOTIFICATIONS = "NOTIFICATIONS";
        public static string DISPLAYED_NOTIFICATION = "DISPLAYED_NOTIFICATION";
        public static string PROFILE = "PROFILE";
        public static string DISPLAYED_PROFILE = "DISPLAYED_PROFILE";
        public static string APPLIANCE_EDITED = "APPLIANCE_EDITED";
        public static string FACILITY_EDITED = "FACILITY_EDITED";
        public static string IMPRINT = "IMPRINT";
        public static string SELECTED_OPTION = "SELECTED_OPTION";
        public static string TRAINING = "TRAINING";
        public static string ACTIVITY_EDITED = "ACTIVITY_EDITED"; 
        public static string TYPE = "TYPE";

        /// <summary>
        /// The first four fields here hold their name plus an "_EXCEPTION" suffix, while
        /// WEB_EXCEPTION and EXCEPTION hold their own names. Code that matches received strings
        /// must compare the values, not the field names.
        /// </summary>
        public static string INVALID_API_TOKEN = "INVALID_API_TOKEN_EXCEPTION";
        public static string INVALID_CREDENTIALS = "INVALID_CREDENTIALS_EXCEPTION";
        public static string INVALID_PERMISSION = "INVALID_PERMISSION_EXCEPTION";
        public static string NO_DATA = "NO_DATA_EXCEPTION";
        public static string WEB_EXCEPTION = "WEB_EXCEPTION";
        public static string EXCEPTION = "EXCEPTION";
        public static string EXCEPTION_TYPE = "ECEPTION_TYPE";
        public static string PRESENT = "PRESENT";
        public static string PREVIOUS = "PREVIOUS";
        public static string NEXT = "NEXT";
        public static string DATE_PICKER = "DATE_PICKER";
        public static string CONTAINER_PICKER = "CONTAINER_PICKER";
        public static string ABSOLUTE = "ABSOLUTE";
        public static string RELATIVE = "RELATIVE";
        public static string ZOOMED_IN = "ZOOMEN_IN";
        public static string ZOOMED_OUT = "ZOOMED_OUT";
        public static string PAN_LEFT = "PAN_LEFT";
        public static string PAN_RIGHT = "PAN_RIGHT";
        public static string RANGE = "RANGE";
        public static string RECTANGLE = "RECTANGLE";
        public static string UNITS = "UNITS";
        public static string COST = "COST";
        public static string DETAILS = "DETAILS";
        public static string DISPLAYED = "DISPLAYED";
        public static string DISMISSED = "DISMISSED";
        public static string SELECTED = "SELECTED";
        /// <summary>
        /// The value is "DEFAULT", shorter than the field name.
        /// </summary>
        public static string DEFAULT_DISPLAY = "DEFAULT";
        public static string EDITED = "EDITED";
        public static string PRIVACY_POLICY = "PRIVACY_POLICY";
        public static string TERMS_AND_CONDITIONS = "TERMS_AND_CONDITIONS";
        public static string APPLIANCE_TRAINING = "APPLIANCE_TRAINING";
        public static string ACTIVITY_FEEDBACK = "ACTIVITY_FEEDBACK";
        public static string ADDED = "ADDED";
    }
}
