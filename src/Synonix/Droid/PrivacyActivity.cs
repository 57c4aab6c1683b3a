/*
 * Shows the imprint, privacy policy and terms pages as three ActionBar tabs over a WebView. On
 * creation it requests the footer elements and adds the tabs in the reply callback, whether or not
 * the request worked. Selecting a tab loads that page's markup wrapped in a font and style header,
 * or an error text when the page is missing. The options menu and its dialogs handle refresh,
 * sign-out, the tour and notifications. Sign-out clears two preference files, deregisters the
 * device with retries, resets the global state and returns to the login screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.synonix.shared;
using Android.Graphics;
using Android.Webkit;
using Android.Content.PM;
using Android.Net;
using Android.Util;
using System.Resources;
using System.IO;
using System.Threading;
using Android.Text.Style;
using Newtonsoft.Json;

using OxyPlot;




namespace Synonix.Droid
{
	/// <summary>
	/// NoHistory keeps the activity out of the back stack once left, and screen-size and
	/// orientation changes are handled without recreating it, so the loaded tabs survive rotation.
	/// </summary>
	[Activity(Label = "",ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,NoHistory = true)]
	public class PrivacyActivity : Activity
	{
		/// <summary>
		/// Ids passed to ShowDialog and DismissDialog; OnCreateDialog has cases for the first four,
		/// and the last two get a dialog with nothing set.
		/// </summary>
		private const int DIALOG_LOGOUT_MESSAGE = 1;
		private const int DIALOG_INVALID_PERMISSIONS = 2;
		private const int DIALOG_NO_NETWORK = 3;
		private const int DIALOG_REFRESH = 4;
		private const int DIALOG_WEB_CONTAINER = 5;
		private const int DIALOG_WEB_POWER = 6;

		private WebView webView;
		private Button exitBtn;
		ActionBar actionBar;
		int actionBarHeight;
		private FooterElements footerElements;
		private string htmlErrorText;
		private string impressum;
		private string privacyPolicy;
		private string termsAndConditions;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			Window.AddFlags (WindowManagerFlags.KeepScreenOn);

			// Create your application here
			SetContentView(Resource.Layout.privacy);
			actionBar = ActionBar;
			// Tab navigation mode is needed for the tabs added later to be displayed.
			actionBar.NavigationMode = ActionBarNavigationMode.Tabs;

			TypedValue tv = new TypedValue();

			actionBarHeight = 0;
			if (Theme.ResolveAttribute(Android.Resource.Attribute.ActionBarSize, tv, true))
			{
				// Converts the theme's action-bar size to pixels and takes 30 off for the back
				// button height; 56 dp at density 3 gives 168 px, so the button is 138 px.
				actionBarHeight = TypedValue.ComplexToDimensionPixelSize(tv.Data, Resources.DisplayMetrics) - 30;
			}

			webView = FindViewById<WebView>(Resource.Id.webViewPrivacy);
			exitBtn = FindViewById<Button> (Resource.Id.exitBtnPrivacy);

			webView.SetWebViewClient(new PrivacyWebViewClient (this));
			LinearLayout.LayoutParams exitBtnParams = (LinearLayout.LayoutParams) exitBtn.LayoutParameters;
			exitBtnParams.Height = actionBarHeight;
			// Weight 0 lets the fixed height govern instead of the button sharing leftover space.
			exitBtnParams.Weight = 0;
			exitBtn.LayoutParameters = exitBtnParams;

			exitBtn.Text = GetString (Resource.String.back);

			webView.Settings.SetTextSize(WebSettings.TextSize.Smaller);
			webView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;

			htmlErrorText = GetString (Resource.String.impressum_load_error);
			impressum = GetString (Resource.String.impressum);
			privacyPolicy = GetString (Resource.String.privacy_policy);
			termsAndConditions = GetString (Resource.String.terms_and_conditions);


			string url = SynonixConstants.URL + SynonixConstants.API_PATH + "getFooterElements?";
			// The tabs are not added here but when this request finishes.
			GetFooterElements (url);

			exitBtn.Click += (sender, e) => StartActivity(typeof(LogIn));
		}

		private void GetFooterElements(string url)
		{
			// Indeterminate progress dialog, closed in the finally block whether parsing succeeds
			// or fails.
			ProgressDialog progressDialog = ProgressDialog.Show(this, GetString(Resource.String.loading), GetString(Resource.String.loading_impressum), true);

			FetchData.GetAsync(url, (response) =>
				{
					try
					{
						var footerElementsResult = JsonConvert.DeserializeObject <JsonResponseFooterElements>(response);
						footerElementsResult.Validate();

						footerElements = footerElementsResult.result;
						// Added only after footerElements is set, because selecting the first tab
						// reads it.
						AddTabs();

					}
					catch (Exception e)
					{
						Console.WriteLine(e);
						// Tabs are still added on failure. footerElements is then null, and the
						// tabs show the load-error text.
						AddTabs();
					}
					finally
					{
						progressDialog.Dismiss();
					}
				});
		}

		/// <summary>
		/// Tags 0, 1 and 2 are what TabSelected compares against, so order and tags must stay
		/// matched to the three markup fields; adding the first tab to an empty ActionBar selects
		/// it, which loads the imprint page without a tap.
		/// </summary>
		private void AddTabs()
		{
			AddTabAndSetListeners(impressum, 0);
			AddTabAndSetListeners(privacyPolicy, 1);
			AddTabAndSetListeners(termsAndConditions, 2);
		}

		private void AddTabAndSetListeners(string tabText, int tag)
		{
			// The custom view set on the tab is the inner TextView, not the inflated root.
			View tabView = this.LayoutInflater.Inflate(Resource.Layout.privacy_tabs, null);
			TextView tabTextView = tabView.FindViewById<TextView>(Resource.Id.tabText);
			
			tabTextView.Text = tabText;

			Android.App.ActionBar.Tab tab = actionBar.NewTab();
			tab.SetCustomView(tabTextView);
			tab.SetTag(tag);

			tab.TabSelected += new EventHandler<ActionBar.TabEventArgs>(TabSelected);
			tab.TabUnselected += new EventHandler<ActionBar.TabEventArgs>(TabUnselected);
			ActionBar.AddTab(tab);
		}

		/// <summary>
		/// Picks the markup by the ActionBar's selected tab tag rather than the event's tab, and
		/// resets the page to the top with JavaScript enabled before loading.
		/// </summary>
		private void TabSelected(object sender, Android.App.ActionBar.TabEventArgs e)
		{	
			string html = "";
			webView.ScrollTo (0, 0);
			webView.Settings.JavaScriptEnabled = true;
			if (actionBar.SelectedTab.Tag.Equals(0))
			{
				// The null-conditional gives null when the footer request failed and
				// footerElements was never set.
				html = footerElements?.imprintPageMarkup;
			}
			else if (actionBar.SelectedTab.Tag.Equals(1))
			{
				html = footerElements?.privacyPageMarkup;
			}
			else if (actionBar.SelectedTab.Tag.Equals(2))
			{
				html = footerElements?.termsAndConditionsPageMarkup;
			}

			// A null page shows the localized error text in the style wrapper.
			if (html == null)
			{
				webView.LoadDataWithBaseURL("file:///android_asset/fonts", AddStyleToHtmlString(htmlErrorText), "text/html", "UTF-8", null);
				return;
			}

			html = AddStyleToHtmlString (html);
			// The asset fonts folder as base URL lets the file URL of the font face in the style
			// header load.
			webView.LoadDataWithBaseURL("file:///android_asset/fonts", html, "text/html", "UTF-8", null);
		}

		/// <summary>
		/// Wraps a body in a full HTML page whose style loads NotoSans from the app assets at 10pt,
		/// weight 100 and justified; for example "&lt;p&gt;Hi&lt;/p&gt;" becomes that header, then
		/// "&lt;body&gt;&lt;p&gt;Hi&lt;/p&gt;&lt;/body&gt;&lt;/html&gt;".
		/// </summary>
		private string AddStyleToHtmlString(string htmlString)
		{
			htmlString = "<html><head><style type=\"text/css\">@font-face {font-family: 'NotoSans';src: url(\"file:///android_asset/fonts/NotoSans-Regular.ttf\")}body {font-family: 'NotoSans';font-size: 10pt;font-weight: 100;text-align: justify;}</style></head><body>" + htmlString + "</body></html>";

			return htmlString;
		}

		/// <summary>
		/// Nothing is done on unselect; the next TabSelected replaces the page.
		/// </summary>
		private void TabUnselected(object sender, Android.App.ActionBar.TabEventArgs e)
		{

		}
		#region menu

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			// Cleared first so a repeated call does not stack items, then the shared settings menu
			// is inflated and its map, label, time-span and scan entries are hidden.
			menu.Clear ();

			MenuInflater.Inflate(Resource.Menu.settingsmenu, menu);
			menu.FindItem(Resource.Id.map_tiles).SetVisible(false);
			menu.FindItem(Resource.Id.none).SetVisible(false);
			menu.FindItem(Resource.Id.labelTop).SetVisible(false);
			menu.FindItem(Resource.Id.hours_1).SetVisible(false);
			menu.FindItem(Resource.Id.hours_3).SetVisible(false);
			menu.FindItem(Resource.Id.hours_6).SetVisible(false);
			menu.FindItem(Resource.Id.days_1).SetVisible(false);
			menu.FindItem(Resource.Id.weeks_1).SetVisible(false);

			menu.FindItem(Resource.Id.none).SetVisible(false);
			menu.FindItem(Resource.Id.labelTop).SetVisible(false);
			menu.FindItem(Resource.Id.hours_3).SetVisible(false);
			menu.FindItem(Resource.Id.hours_1).SetVisible(false);
			menu.FindItem(Resource.Id.weeks_1).SetVisible(false);
			menu.FindItem(Resource.Id.hours_6).SetVisible(false);
			menu.FindItem(Resource.Id.days_1).SetVisible(false);
			menu.FindItem (Resource.Id.action_scan).SetVisible (false);

			string unit = this.Resources.GetString (Resource.String.notifications_energy_unit);
			if (unit.Length > 7)
			{
				unit = unit.Remove (1, 2);
			}

			// Reloads the imprint title string; tabs already built keep the text they were given.
			impressum = this.Resources.GetString (Resource.String.impressum);

			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Handled items return true to end processing; any other item goes to the base class.
			switch (item.ItemId)
			{
				case Resource.Id.MenuRefresh:
					ShowDialog(DIALOG_REFRESH);
					return true;

				case Resource.Id.MenuSignOut:
					ShowDialog(DIALOG_LOGOUT_MESSAGE);
					return true;
				case (Resource.Id.MenuTour):
					StartActivity(typeof(TourActivity));
					return true;
				case Resource.Id.notifications:
					// The notifications list opens as a dialog fragment through a new fragment
					// transaction.
					var transaction = FragmentManager.BeginTransaction();
					NotificationsFragment notificationsFragment = new NotificationsFragment();
					notificationsFragment.Show(transaction, "Dialog Fragment");
					return true;

				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		#endregion


		[Obsolete("use Synonix.Droid.MainActivity.OnCreateDialog", true)]
		protected override Dialog OnCreateDialog(int id)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(this);

			// Each case sets a title, an optional warning icon and buttons whose handlers dismiss
			// by the same id.
			switch (id)
			{
				case DIALOG_LOGOUT_MESSAGE:
					builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
					builder.SetTitle(Resource.String.logout_title_message);
					builder.SetPositiveButton(Resource.String.dialog_yes_message, new EventHandler<DialogClickEventArgs>(LogoutConfirmed));
					builder.SetNegativeButton(Resource.String.dialog_no_message, new EventHandler<DialogClickEventArgs>(LogoutCancelled));
					break;
				case DIALOG_INVALID_PERMISSIONS:
					builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
					builder.SetTitle(Resource.String.invalid_permissions);
					builder.SetPositiveButton(Resource.String.dismiss_message, new EventHandler<DialogClickEventArgs>(InvalidPermissionsAcknowledged));
					break;
				case DIALOG_NO_NETWORK:
					builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
					builder.SetTitle(Resource.String.no_network_message);
					builder.SetPositiveButton(Resource.String.retry_message, new EventHandler<DialogClickEventArgs>(RetryConnection));
					break;
				case DIALOG_REFRESH:
					builder.SetTitle(Resource.String.refresh_title);
					builder.SetPositiveButton(Resource.String.dialog_yes_message, RefreshOk);
					builder.SetNegativeButton(Resource.String.dialog_no_message, RefreshCancelled);
					break;


			}

			return builder.Create();
		}

		/// <summary>
		/// Closes the dialog and this activity, then pauses the calling thread for 1000 ms before
		/// starting the login screen.
		/// </summary>
		private void RefreshOk(object sender, DialogClickEventArgs e)
		{
			DismissDialog(DIALOG_REFRESH);

			this.Finish();
			Thread.Sleep(1000);
			StartActivity(typeof(LogIn));
		}

		private void RefreshCancelled(object sender, DialogClickEventArgs e)
		{
			DismissDialog(DIALOG_REFRESH);

		}

		private void LogoutConfirmed(object sender, DialogClickEventArgs e)
		{
			DismissDialog(DIALOG_LOGOUT_MESSAGE);

			// Both preference files are emptied with Commit, which writes synchronously before the
			// deregistration is sent.
			ISharedPreferences sp = this.GetSharedPreferences("LogIn.preferences", FileCreationMode.Private);
			ISharedPreferencesEditor editor = sp.Edit();
			editor.Clear();
			editor.Commit();

			sp = this.GetSharedPreferences("StoreNotifications.preferences", FileCreationMode.Private);
			editor = sp.Edit();
			editor.Clear();
			editor.Commit();

			// The device is identified by its Firebase instance id; the reply is handled in a
			// callback while this method goes on to reset state and leave.
			string url = SynonixConstants.URL + SynonixConstants.API_PATH + "deregisterDevice?&platform=ANDROID&deviceId=" + Firebase.Iid.FirebaseInstanceId.Instance.Id;
			UnRegisterNotifications (url);

			GlobalState.GetInstance().Reset();
			StartActivity(typeof(LogIn));
			Finish();
		}

		private void UnRegisterNotifications(string url, int retries = 3)
		{


			// A failure, including a rejected response, re-sends the request, at most three more
			// times.
			FetchData.GetAsync(url, (response) =>
				{
					try
					{
						System.Console.WriteLine(response);
						System.Console.WriteLine(Android.OS.Build.Serial);
						var jsonResponse = JsonConvert.DeserializeObject <JsonResponse>(response);
						jsonResponse.Validate();

					}
					catch (Exception e)
					{
						Console.WriteLine(e);
						if (retries > 0)
						{
							UnRegisterNotifications(url, retries - 1);
						}
					}

				});
		}

		private void LogoutCancelled(object sender, DialogClickEventArgs e)
		{
			DismissDialog(DIALOG_LOGOUT_MESSAGE);
		}

		private void InvalidPermissionsAcknowledged(object sender, DialogClickEventArgs e)
		{
			DismissDialog(DIALOG_INVALID_PERMISSIONS);
		}

		/// <summary>
		/// After dismissing, checks connectivity again; with still no connected network it starts
		/// this activity anew, and with a connection it does nothing more.
		/// </summary>
		private void RetryConnection(object sender, DialogClickEventArgs e)
		{
			DismissDialog(DIALOG_NO_NETWORK);
			var connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
			NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
			if (activeConnection == null || !activeConnection.IsConnected)
			{
				StartActivity(typeof(PrivacyActivity));
			}
		
		}


	}
}
