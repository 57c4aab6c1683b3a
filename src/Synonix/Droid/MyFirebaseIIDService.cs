/*
 * Registers the device for push notifications whenever Firebase reports a refreshed instance id
 * token. OnTokenRefresh reads the logged-in user id from the LogIn preferences and, for a real
 * user, takes the current token under a static lock and passes it to SendRegistrationToServer.
 * That method records the token in GlobalState and in the Registration preferences. It then builds
 * the registerDevice URL in the static url field before RegisterDevice sends it, and reloads the
 * stored alerts into the shared receivedAlerts list.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Firebase.Iid;
using Android.Util;
using Newtonsoft.Json;
using com.synonix.shared;
using Android.Content;
using Android.OS;

namespace Synonix.Droid
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT"})]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        private static readonly object locker = new object();
        // This field is static, so a value read by an earlier call stays in place if the
        // preferences later lack UserID.
        private static string userID = "";
        public static IList<DNotification> receivedAlerts;
        static string url;

        // override called when the instance id is refreshed, e.g. when user logs out and in again
        public override void OnTokenRefresh()
        {
            ISharedPreferences prefs = GetSharedPreferences("LogIn.preferences", FileCreationMode.Private);
            if (prefs.Contains("UserID"))
            {
                userID = prefs.GetString("UserID", "");
            }

            // No registration happens without a logged-in user, or for the user group's demo
            // account.
            if (!userID.Equals("") && !userID.Equals(GlobalState.GetInstance().userGroup.GetDemoUserName()))
            {
                try
                {
                    Log.Info("RegistrationIntentService", "Calling InstanceID.GetToken");
                    // The lock keeps concurrent refreshes from interleaving the token fetch and
                    // the registration that follows it.
                    lock (locker)
                    {
                        string token = FirebaseInstanceId.Instance.Token;
                        if (!token.Equals(""))
                        {
                            SendRegistrationToServer(token, this);
                        }
                        else
                        {
                            Console.WriteLine("Error while registering device for push notifications");
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any exception from fetching or sending the token is only logged, so the
                    // method simply returns.
                    Log.Debug("RegistrationIntentService", "Failed to get a registration token" + ex);
                }
            }
        }

        /*
        * Send the registration token to the server
        */
        public void SendRegistrationToServer(string token, Context ctxt)
        {
            // The token goes into GlobalState before the preferences are written, so other code
            // can read it at once.
            GlobalState.GetInstance().deviceToken = token;
            ISharedPreferences sharedPrefRegistration = ctxt.GetSharedPreferences("Registration.preferences", FileCreationMode.Private);
            ISharedPreferencesEditor editor = sharedPrefRegistration.Edit();

            string lastRegisteredToken = "";
            string lastRegisteredInstanceId = "";
            if (sharedPrefRegistration.Contains("RegistrationID"))
            {
                lastRegisteredToken = sharedPrefRegistration.GetString("RegistrationID", "");
                lastRegisteredInstanceId = sharedPrefRegistration.GetString("InstanceId", "");
            }
            else
            {
                editor.PutString("RegistrationID", token);
                editor.PutString("InstanceId", FirebaseInstanceId.Instance.Id);
                editor.Commit();
            }

            // update in sharedPref
            editor.PutString("RegistrationID", token);
            editor.PutString("InstanceId", FirebaseInstanceId.Instance.Id);
            editor.Commit();

            // handle Registering Device for push notifications
            url = SynonixConstants.URL + SynonixConstants.API_PATH + "registerDevice?platform=ANDROID&deviceToken=" + token +
                                "&deviceId=" + FirebaseInstanceId.Instance.Id + "&applicationId=" + GlobalState.GetInstance().userGroup.GetAndroidAppId();
            this.RegisterDevice();

            ISharedPreferences prefs = ctxt.GetSharedPreferences("StoreNotifications.preferences", FileCreationMode.Private);
            // Alerts are stored as a JSON list under SynonixAlerts. A missing or empty entry
            // yields a new empty list instead of being parsed.
            if (prefs.GetString("SynonixAlerts", "").Equals(""))
            {
                receivedAlerts = new List<DNotification>();
            }
            else
            {
                receivedAlerts = JsonConvert.DeserializeObject<List<DNotification>>(prefs.GetString("SynonixAlerts", ""));
            }           
        }

        private void RegisterDevice()
        {
            // The request is asynchronous, so this method returns before the callback runs. The
            // callback then parses the reply as a JsonResponse and validates it, and any exception
            // raised there is only written to the console.
            FetchData.GetAsync(url, (response) =>
            {
                try
                {
                    Console.WriteLine(response);
                    Console.WriteLine(Android.OS.Build.Serial);
                    JsonResponse jsonResponse = JsonConvert.DeserializeObject<JsonResponse>(response);
                    jsonResponse.Validate();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            });
        }
    }
}
