/*
 * Small dialog that shows the newest push alert with two buttons. OK just closes it, while Show
 * closes it and opens NotificationsFragment with the full alert list. The message text is read
 * once, from MyFirebaseMessagingService.alert, when the view is created.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Firebase.Analytics;
using System;
using com.synonix.shared;
namespace Synonix.Droid
{
    [Obsolete]
    public class NotificationPopUpFragment : DialogFragment
    {
        private FirebaseAnalytics firebaseAnalytics;

        public override void OnCreate(Bundle savedInstanceState){
            base.OnCreate(savedInstanceState);
            // The Show button handler below needs this analytics instance.
            firebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(this.Activity.ApplicationContext);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The no-title feature must be requested before the dialog's content is set, so this
            // step comes first.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.PushNotificationsFragment, container, false);

            TextView message = view.FindViewById<TextView>(Resource.Id.notificationMessage);
            Button showButton = view.FindViewById<Button>(Resource.Id.show_button);
            Button okButton = view.FindViewById<Button>(Resource.Id.ok_button);

            message.Text = MyFirebaseMessagingService.alert;

            showButton.Text = GetString(Resource.String.show);
            okButton.Text = GetString(Resource.String.ok);

            showButton.Click += (sender, e) =>
            {
                Dismiss();

                // The new dialog is opened through the static MainActivity.mainFragmentManager,
                // the same one the push service uses, not through this fragment's own manager.
                FragmentTransaction transaction = MainActivity.mainFragmentManager.BeginTransaction();
                NotificationsFragment notificationsDialog = new NotificationsFragment();
                notificationsDialog.Show(transaction, "Dialog Fragment");
                // Screen views are logged only when GlobalState's release flag is set.
                if(GlobalState.GetInstance().release){
                    firebaseAnalytics.SetCurrentScreen(this.Activity, AnalyticsKeysAndValues.SCREEN, AnalyticsKeysAndValues.NOTIFICATIONS);
                }
            };

            okButton.Click += (sender, e) =>
            {
                Dismiss();
            };
            return view;
        }
    }
}
