/*
 * Launcher screen that decides where the app starts and signs the user in before handing over to
 * MainActivity. OnCreate loads stored credentials and the feedback counter, then shows the tour,
 * the login form or the feedback popup, or runs VersionCheck. VersionCheck may offer an update and
 * then calls GetContainersList, which stores the containers in GlobalState, starts MainActivity
 * with the launch extras and saves preferences. Credentials are held twice: raw in userID and
 * password, and escaped in appState for MainActivity. Network failures open numbered managed
 * dialogs whose buttons rebuild the form or retry the matching request.
 */
using Android.App;
using Android.OS;
using System;
using Android.Content;
using Android.Widget;
using Android.Net;

using System.Net;
using com.synonix.shared;
using Android.Content.PM;

using Firebase.Analytics;
using Firebase.Iid;

namespace Synonix.Droid
{
    [Activity(Label = "Synonix", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class LogIn : Activity
    {
        /// <summary>
        /// Raw credentials. An empty userID means nothing was stored, which sends OnCreate to the
        /// login form.
        /// </summary>
        private string userID = "";
        private string password = "";
        private GlobalState appState = GlobalState.GetInstance();
        /// <summary>
        /// Static and true by default. A stored Tour value overrides it, and SavePreferences writes
        /// it back.
        /// </summary>
        public static bool showTour = true;
        public static string registrationId;

        private FirebaseAnalytics firebaseAnalytics;
        /// <summary>
        /// While this is true, starts are not counted, so the feedback popup cannot come up.
        /// </summary>
        private bool feedbackFrozen;
        /// <summary>
        /// Counts starts made with stored credentials; the popup buttons set it to -1 or 0.
        /// </summary>
        private int launchCounter;

        /// <summary>
        /// These are the ids passed to ShowDialog, and OnCreateDialog builds the matching dialog
        /// for each.
        /// </summary>
        private const int DIALOG_INVALID_CREDENTIALS = 0;
        private const int DIALOG_NO_NETWORK = 1;
        private const int DIALOG_GET_CONTAINER_WEB = 2;
        private const int DIALOG_VERSION_WEB = 3;

        /// <summary>
        /// The popup shows on the start where the counter reaches exactly this value. For example,
        /// a stored 14 that is not frozen becomes 15 on the next start.
        /// </summary>
        private const int POPUP_FREQUENCY = 15;

        private string url;
        private AlertDialog alertDialog;

        /// <summary>
        /// Built in OnCreate and started only after the container list loads successfully.
        /// </summary>
        Intent intent;



        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set on every start, so every analytics branch guarded by release runs.
            appState.release = true;

            firebaseAnalytics = FirebaseAnalytics.GetInstance(this.ApplicationContext);

            ActionBar.Hide();
            ActionBar.SetDisplayShowHomeEnabled(false);

            // Chosen first because the demo credentials, store URLs and app id all come from the
            // user group.
            appState.userGroup = GetUserGroup();

            intent = new Intent(this, typeof(MainActivity));
            // Copies the extras of the intent that opened this screen onto the MainActivity
            // intent, so they reach MainActivity.
            intent.ReplaceExtras(Intent);

            // Must run before the userID test below, which depends on the stored values.
            LoadPreferences();

            /* Check and activate Feedback feature */
            if (!userID.Equals(""))
            {
                // Only users with stored credentials are counted. The count is saved at once, so
                // it survives even when this start goes elsewhere.
                LoadFeedbackData();
                if (!feedbackFrozen)
                {
                    launchCounter += 1;
                }

                SaveFeedbackData();
            }

            if (showTour)
            {
                StartActivity(new Intent(this, typeof(TourActivity)));
                Finish();
            }

            // The order matters. With no stored user the form wins; next comes the popup on
            // exactly the fifteenth counted start; only otherwise does the version check run. A
            // start that shows the popup does not run VersionCheck itself.
            if (userID.Equals(""))
            {
                SetCredentials();
            }

            else if (launchCounter == POPUP_FREQUENCY)
            {
                ShowFeedbackPopup();
            }
            else
            {
                VersionCheck();
            }
        }

        /* Set the active UserGroup depending on the currently used application */
        private IUserGroup GetUserGroup()
        {
            // Chooses branding and endpoints by package name; any unknown package falls back to
            // SynonixUserGroup.
            switch (ApplicationContext.PackageName)
            {
                case "de.GarviTro.SmartEView":
                    return new BrariNorUserGroup();
                case "de.dratafen.energiecockpit":
                    return new DRATAFENEnergieCockpitUserGroup();
                case "de.zalterio.mobile":
                    return new ZalteRioUserGroup();
                case "de.vellario.jalmefen":
                    return new JalmefenUserGroup();
                case "de.ralbelia.mobile":
                    return new RalbeliaUserGroup();
                case "de.ixnenix.SWS-SmartMeter":
                    return new IxneNix();
                case "de.pribetec.praegstromcheckapp":
                    return new Pribetec();
                default:
                    return new SynonixUserGroup();
            }
        }

        /// <summary>
        /// Asks the server whether this version needs an update, then goes on to GetContainersList
        /// unless a major update is offered. Without a connected network it only shows the
        /// no-network dialog.
        /// </summary>
        private void VersionCheck()
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;

            if (activeConnection != null && activeConnection.IsConnected)
            {
                //get current version
                SetContentView(Resource.Layout.LogIn_ProgressBar);

                //hock in credentials to hand over them to Main Activity
                appState.userId = System.Uri.EscapeDataString(userID);
                // EscapeDataString percent-encodes reserved characters, so "a b@c" becomes
                // "a%20b%40c".
                appState.password = System.Uri.EscapeDataString(password);
                Context context = ApplicationContext;
                // The installed versionName goes into the query together with the user group's
                // Android app id and platform ANDROID.
                string versionName = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
                System.Console.WriteLine("CurrentVersion:" + versionName);

                FetchData.GetAsync(SynonixConstants.URL + SynonixConstants.API_PATH +
                    "getAvailableUpdate?applicationId=" + appState.userGroup.GetAndroidAppId() + "&platform=ANDROID&version=" + versionName, (response) =>
                {
                    try
                    {
                        // The callback runs once the request returns. The reply is parsed into
                        // UpdateMode, and its result string picks the branch below.
                        UpdateMode updateMode = Newtonsoft.Json.JsonConvert.DeserializeObject<UpdateMode>(response);
                        updateMode.Validate();
                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        builder.SetTitle(GetString(Resource.String.version_check_title));
                        // Yes opens the rate-app URL. When no activity can open it, the update URL
                        // is tried instead; any other error is only written to the console.
                        builder.SetPositiveButton(GetString(Resource.String.version_check_yes), delegate (object senderAlert, DialogClickEventArgs args)
                        {
                            try
                            {
                                /* Reset feedback data to prevent updates from triggering the feedback popup */
                                feedbackFrozen = false;
                                SaveFeedbackData();

                                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(appState.userGroup.GetAndroidRateAppUrl())));
                            }
                            catch (ActivityNotFoundException ex)
                            {
                                System.Console.WriteLine(ex);
                                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(appState.userGroup.GetAndroidUpdateUrl())));
                            }
                            catch (Exception ex)
                            {
                                System.Console.WriteLine("Cannot open url: {0}, Error: {1}", appState.userGroup.GetAndroidRateAppUrl()
                                        + "\"", ex.Message);
                            }
                        });

                        Bundle analyticBundle = new Bundle();
                        // A minor update adds an OK button that goes on to the container list, so
                        // the user can skip the update.
                        if (updateMode.result.Equals("MINOR"))
                        {
                            if (appState.release)
                            {
                                analyticBundle.PutString(AnalyticsKeysAndValues.UPDATE_TYPE, AnalyticsKeysAndValues.UPDATE_MINOR);
                                firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.UPDATE_AVAILABLE, analyticBundle);
                            }

                            builder.SetNeutralButton(GetString(Resource.String.dialog_okay), delegate (object senderAlert, DialogClickEventArgs args)
                            {
                                if (appState.userId != null && appState.password != null)
                                {
                                    GetContainersList();
                                }
                            });
                        }

                        // A major update adds no OK button, so the only button offered leads to
                        // the store.
                        if (updateMode.result.Equals("MAJOR"))
                        {
                            if (appState.release)
                            {
                                analyticBundle.PutString(AnalyticsKeysAndValues.UPDATE_TYPE, AnalyticsKeysAndValues.UPDATE_MAJOR);
                                firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.UPDATE_AVAILABLE, analyticBundle);
                            }
                        }

                        // Any other result string shows no dialog and loads the containers
                        // straight away.
                        if ((updateMode.result.Equals("MAJOR") || updateMode.result.Equals("MINOR")))
                        {
                            builder.Show();
                        }
                        else
                        {
                            if (appState.userId != null && appState.password != null)
                            {
                                GetContainersList();
                            }
                        }
                    }
                    catch (WebException ex)
                    {
                        // A network error during the check opens the version dialog, whose retry
                        // runs VersionCheck again. Other errors are only logged, and the progress
                        // layout stays on screen.
                        System.Console.WriteLine(ex);
                        ShowDialog(DIALOG_VERSION_WEB);
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex);
                    }
                });
            }
            else
            {
                ShowDialog(DIALOG_NO_NETWORK);
            }
        }

        /// <summary>
        /// Shows the empty login form. Login here skips VersionCheck and goes straight to
        /// GetContainersList, while the demo button runs VersionCheck first.
        /// </summary>
        private void SetCredentials()
        {
            SetContentView(Resource.Layout.LogIn);

            Button buttonLogIn = FindViewById<Button>(Resource.Id.buttonLogIn);
            EditText etUserId = FindViewById<EditText>(Resource.Id.etUserID);
            EditText etPassword = FindViewById<EditText>(Resource.Id.etPasswort);

            Button buttonDemo = FindViewById<Button>(Resource.Id.buttonDemo);
            
            buttonLogIn.Click += (c, d) =>
            {
                userID = etUserId.Text;
                password = etPassword.Text;

                // Both fields must be non-empty; otherwise the tap does nothing.
                if (userID != "" && password != "")
                {
                    //hock in credentials to hand over them to Main Activity
                    appState.userId = System.Uri.EscapeDataString(userID);
                    appState.password = System.Uri.EscapeDataString(password);

                    GetContainersList();
                }
            };
            buttonDemo.Click += (c, d) =>
            {
                if (appState.release) //Only collect data for release builds
                {
                    // The demo login is reported as successful before any request is made.
                    Bundle analyticBundle = new Bundle();
                    analyticBundle.PutString(AnalyticsKeysAndValues.LOGIN_STATUS, AnalyticsKeysAndValues.LOGIN_SUCCESSFUL);
                    analyticBundle.PutString(AnalyticsKeysAndValues.USER_TYPE, AnalyticsKeysAndValues.DEMO_USER);
                    firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.LOGIN, analyticBundle);
                }
                userID = appState.userGroup.GetDemoUserName();
                password = appState.userGroup.GetDemoPassword();

                appState.userId = System.Uri.EscapeDataString(userID);
                appState.password = System.Uri.EscapeDataString(password);

                VersionCheck();

            };
        }

        private void SaveFeedbackData()
        {
            // The launch counter and the frozen flag live in their own preferences file. Commit
            // writes them synchronously before returning.
            Android.Content.ISharedPreferences prefs = GetSharedPreferences("Feedback.preferences", FileCreationMode.Private);
            Android.Content.ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutInt("LaunchCounter", launchCounter);
            editor.PutBoolean("FeedbackFrozen", feedbackFrozen);
            editor.Commit();
        }

        private void LoadFeedbackData()
        {
            Android.Content.ISharedPreferences prefs = GetSharedPreferences("Feedback.preferences", FileCreationMode.Private);
            // Missing keys read as 0 and false, so a first start counts from zero.
            launchCounter = prefs.GetInt("LaunchCounter", 0);
            feedbackFrozen = prefs.GetBoolean("FeedbackFrozen", false);
        }

        /// <summary>
        /// Asks for feedback in a dialog that only its three buttons can close, and each button
        /// saves new feedback values.
        /// </summary>
        private void ShowFeedbackPopup()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            alertDialog = builder.Create();
            alertDialog.SetTitle(Resource.String.feedback_popup_title);
            alertDialog.SetMessage(GetString(Resource.String.feedback_popup_message));
            // Rate closes this screen, opens the rate-app URL and freezes counting with the
            // counter at -1, so the popup does not come back.
            alertDialog.SetButton2(GetString(Resource.String.feedback_popup_negative), delegate (object s, DialogClickEventArgs ev)
            {
                alertDialog.Dismiss();
                Finish();
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(appState.userGroup.GetAndroidRateAppUrl())));
                feedbackFrozen = true;
                launchCounter = -1;
                SaveFeedbackData();
            });
            // Later sets the counter to -1 without freezing. The restarted LogIn counts it up to
            // 0, so the popup returns after sixteen more counted starts, that restart included.
            alertDialog.SetButton3(GetString(Resource.String.feedback_popup_retry), delegate (object s, DialogClickEventArgs ev)
            {
                alertDialog.Dismiss();
                StartActivity(typeof(LogIn));
                launchCounter = -1;
                SaveFeedbackData();
            });
            // Neutral sets the counter to 0 and freezes it, so counting stops until the update
            // button in VersionCheck clears the flag. The restarted LogIn then goes on to
            // VersionCheck, since 0 is not 15.
            alertDialog.SetButton(GetString(Resource.String.feedback_popup_neutral), delegate (object s, DialogClickEventArgs ev)
            {
                alertDialog.Dismiss();
                launchCounter = 0;
                feedbackFrozen = true;
                SaveFeedbackData();
                StartActivity(typeof(LogIn));
            });
            alertDialog.SetCancelable(false);
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.Show();
        }

        /// <summary>
        /// Saves the credentials and the tour flag after a successful container load. Demo
        /// credentials are recognized by their password and are not stored, so the next start still
        /// shows the form.
        /// </summary>
        private void SavePreferences()
        {
            if (appState.release)
            {
                Bundle analyticBundle = new Bundle();
                analyticBundle.PutString(AnalyticsKeysAndValues.LOGIN_STATUS, AnalyticsKeysAndValues.LOGIN_SUCCESSFUL);
                analyticBundle.PutString(AnalyticsKeysAndValues.USER_TYPE, AnalyticsKeysAndValues.REGISTERED_USER);
                firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.LOGIN, analyticBundle);
            }

            Android.Content.ISharedPreferences prefs = GetSharedPreferences("LogIn.preferences", FileCreationMode.Private);
            Android.Content.ISharedPreferencesEditor editor = prefs.Edit();

            if (!password.Equals(appState.userGroup.GetDemoPassword()))
            {
                editor.PutString("UserID", userID);
                editor.PutString("Password", password);
            }

            editor.PutBoolean("Tour", showTour);
            editor.Commit();
        }

        /// <summary>
        /// Each key is read only if present, so absent keys leave the field defaults: empty
        /// credentials and the static showTour.
        /// </summary>
        private void LoadPreferences()
        {
            Android.Content.ISharedPreferences prefs = GetSharedPreferences("LogIn.preferences", FileCreationMode.Private);
            if (prefs.Contains("UserID"))
            {
                userID = prefs.GetString("UserID", "");
            }

            if (prefs.Contains("Password"))
            {
                password = prefs.GetString("Password", "");
            }

            if (prefs.Contains("Tour"))
            {
                showTour = prefs.GetBoolean("Tour", true);
            }

            // The analytics opt-in is passed to GlobalState; when no value is stored, GlobalState
            // keeps its own.
            if (prefs.Contains("CollectAnalytics"))
            {
                appState.collectAnalytics = prefs.GetBoolean("CollectAnalytics", true);
            }
        }

        /// <summary>
        /// Fetches the user's containers and, when there is at least one, moves on to MainActivity.
        /// A progress dialog covers the request and is closed in finally whatever the outcome.
        /// </summary>
        private void GetContainersList()
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            if (activeConnection != null && activeConnection.IsConnected)
            {
                ProgressDialog progressDialog = ProgressDialog.Show(this, GetString(Resource.String.login_title),
                    GetString(Resource.String.login_message), true);

                url = SynonixConstants.URL + SynonixConstants.API_PATH + "getContainers?";

                FetchData.GetAsync(url, (response) =>
                {       
                    try
                    {
                        JsonResponseContainers responseContainers = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonResponseContainers>(response);
                        responseContainers.Validate();
                        // Stored in GlobalState for MainActivity. An empty list ends here: only
                        // the progress dialog closes, and the current screen is left as it is.
                        appState.containers = responseContainers.result;
                        if(appState.containers.Count > 0)
                        {
                            // The Firebase token is sent to the server only for users who are not
                            // the demo user.
                            if (!password.Equals(appState.userGroup.GetDemoPassword()))
                            {
                                MyFirebaseIIDService iidService = new MyFirebaseIIDService();
                                iidService.SendRegistrationToServer(FirebaseInstanceId.Instance.Token, this);
                            }

                            // Preferences are written only once containers exist, so a login that
                            // fails is never remembered.
                            StartActivity(intent);
                            SavePreferences();
                            Finish();
                        }
                    }
                    catch (InvalidCredentialsException ex)
                    {
                        if (appState.release) //Only collect data for release builds
                        {
                            Bundle analyticBundle = new Bundle();
                            analyticBundle.PutString(AnalyticsKeysAndValues.LOGIN_STATUS, AnalyticsKeysAndValues.LOGIN_FAILED);
                            analyticBundle.PutString(AnalyticsKeysAndValues.USER_TYPE, AnalyticsKeysAndValues.REGISTERED_USER);
                            firebaseAnalytics.LogEvent(AnalyticsKeysAndValues.LOGIN, analyticBundle);
                        }
                        System.Console.WriteLine(ex);
                        // Wrong credentials open the invalid-credentials dialog, whose OK rebuilds
                        // an empty form.
                        ShowDialog(DIALOG_INVALID_CREDENTIALS);
                    }
                    catch (WebException ex)
                    {
                        System.Console.WriteLine(ex);
                        // A network error opens a dialog whose retry calls this method again with
                        // the current credentials.
                        ShowDialog(DIALOG_GET_CONTAINER_WEB);
                    }
                    catch (InvalidApiTokenException ex)
                    {
                        System.Console.WriteLine(ex);
                        // An API token error retries at once by calling this method again, which
                        // opens its own progress dialog. The finally below still closes this
                        // call's dialog.
                        GetContainersList();
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex);
                    }
                    finally
                    {
                        progressDialog.Dismiss();
                    }
                });
            }
            else
            {
                ShowDialog(DIALOG_NO_NETWORK);
            }
        }

        [Obsolete("use SynonixDroid.LogIn.OnCreateDialog", true)]
        protected override Dialog OnCreateDialog(int id)
        {
            // Builds the managed dialog for each ShowDialog id. The Activity keeps the built
            // dialog and shows it again for later calls with the same id, which is why the
            // handlers close it with DismissDialog. An unknown id yields an empty dialog.
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            switch (id)
            {
                case DIALOG_INVALID_CREDENTIALS:
                    builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
                    builder.SetTitle(Resource.String.dialog_invalid_credentials);
                    builder.SetPositiveButton(Resource.String.dialog_okay, OkayCredentials);
                    
                    break;

                case DIALOG_NO_NETWORK:
                    builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
                    builder.SetTitle(Resource.String.error_network);
                    builder.SetPositiveButton(Resource.String.dialog_retry, RetryConnection);
                    builder.SetNeutralButton(Resource.String.dialog_okay, OkayNoConnection);

                    break;

                case DIALOG_GET_CONTAINER_WEB:
                    builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
                    builder.SetTitle(GetString(Resource.String.dialog_check_connection_title));
                    builder.SetMessage(GetString(Resource.String.dialog_check_connection));
                    builder.SetPositiveButton(Resource.String.dialog_retry, RetryGetContainer);
                    builder.SetNeutralButton(Resource.String.dialog_okay, OkayWebException);
                    
                    break;

                // Same text as the containers error, but retry runs VersionCheck again instead.
                case DIALOG_VERSION_WEB:
                    builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
                    builder.SetTitle(GetString(Resource.String.dialog_check_connection_title));
                    builder.SetMessage(GetString(Resource.String.dialog_check_connection));
                    builder.SetPositiveButton(Resource.String.dialog_retry, RetryVersionCheck);
                    builder.SetNeutralButton(Resource.String.dialog_okay, OkayWebException);
                    
                    break;
            }

            return builder.Create();
        }

        private void OkayCredentials(object sender, DialogClickEventArgs e)
        {
            DismissDialog(DIALOG_INVALID_CREDENTIALS);
            SetCredentials();
        }

        /// <summary>
        /// Retries with the current fields, re-escaping them into GlobalState, and goes straight to
        /// GetContainersList even when the dialog came from VersionCheck.
        /// </summary>
        private void RetryConnection(object sender, DialogClickEventArgs e)
        {
            DismissDialog(DIALOG_NO_NETWORK);

            //hock in credentials to hand over them to Main Activity
            appState.userId = System.Uri.EscapeDataString(userID);
            appState.password = System.Uri.EscapeDataString(password);
            GetContainersList();
        }

        /// <summary>
        /// Rebuilds the login form and decodes the previous escaped credentials back into the
        /// fields, unless they belong to the demo user. Unlike SetCredentials, login here runs
        /// VersionCheck first, and the demo button logs no analytics.
        /// </summary>
        private void OkayNoConnection(object sender, DialogClickEventArgs e)
        {
            DismissDialog(DIALOG_NO_NETWORK);
            SetContentView(Resource.Layout.LogIn);

            Button buttonLogIn = FindViewById<Button>(Resource.Id.buttonLogIn);
            EditText etUserId = FindViewById<EditText>(Resource.Id.etUserID);
            EditText etPassword = FindViewById<EditText>(Resource.Id.etPasswort);
            if (!System.Uri.UnescapeDataString(appState.userId).Equals(appState.userGroup.GetDemoUserName()))
            {
                etUserId.Text = System.Uri.UnescapeDataString(appState.userId);
                etPassword.Text = System.Uri.UnescapeDataString(appState.password);
            }

            Button buttonDemo = FindViewById<Button>(Resource.Id.buttonDemo);
           
            buttonLogIn.Click += (c, d) =>
            {
                userID = etUserId.Text;
                password = etPassword.Text;

                if (userID != "" && password != "")
                {
                    //hock in credentials to hand over them to Main Activity
                    appState.userId = System.Uri.EscapeDataString(userID);
                    appState.password = System.Uri.EscapeDataString(password);

                    VersionCheck();
                }
            };
            buttonDemo.Click += (c, d) =>
            {
                userID = appState.userGroup.GetDemoUserName();
                password = appState.userGroup.GetDemoPassword();

                appState.userId = System.Uri.EscapeDataString(userID);
                appState.password = System.Uri.EscapeDataString(password);

                VersionCheck();
            };
        }

        /// <summary>
        /// Re-escapes the current fields and retries loading the containers.
        /// </summary>
        private void RetryGetContainer(object sender, DialogClickEventArgs e)
        {
            DismissDialog(DIALOG_GET_CONTAINER_WEB);

            appState.userId = System.Uri.EscapeDataString(userID);
            appState.password = System.Uri.EscapeDataString(password);

            if (appState.userId != null && appState.password != null)
            {
                GetContainersList();
            }
        }

        private void RetryVersionCheck(object sender, DialogClickEventArgs e)
        {
            DismissDialog(DIALOG_VERSION_WEB);
            VersionCheck();
        }

        /// <summary>
        /// Both network-error dialogs share this handler. It rebuilds the form exactly as
        /// OkayNoConnection does, with credentials prefilled for any user but the demo user and
        /// login running through VersionCheck.
        /// </summary>
        private void OkayWebException(object sender, DialogClickEventArgs e)
        {
            SetContentView(Resource.Layout.LogIn);

            Button buttonLogIn = FindViewById<Button>(Resource.Id.buttonLogIn);
            EditText etUserId = FindViewById<EditText>(Resource.Id.etUserID);
            EditText etPassword = FindViewById<EditText>(Resource.Id.etPasswort);
            if (!System.Uri.UnescapeDataString(appState.userId).Equals(appState.userGroup.GetDemoUserName()))
            {
                etUserId.Text = System.Uri.UnescapeDataString(appState.userId);
                etPassword.Text = System.Uri.UnescapeDataString(appState.password);
            }

            Button buttonDemo = FindViewById<Button>(Resource.Id.buttonDemo);
           
            buttonLogIn.Click += (c, d) =>
            {
                userID = etUserId.Text;
                password = etPassword.Text;

                if (userID != "" && password != "")
                {
                    //hock in credentials to hand over them to Main Activity
                    appState.userId = System.Uri.EscapeDataString(userID);
                    appState.password = System.Uri.EscapeDataString(password);
                    VersionCheck();
                }
            };
            buttonDemo.Click += (c, d) =>
            {
                userID = appState.userGroup.GetDemoUserName();
                password = appState.userGroup.GetDemoPassword();

                appState.userId = System.Uri.EscapeDataString(userID);
                appState.password = System.Uri.EscapeDataString(password);

                VersionCheck();
            };
        }
    }
}
