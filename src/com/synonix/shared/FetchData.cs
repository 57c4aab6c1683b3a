/*
 * Sends a GET with the stored API token appended and hands either the response text or an error
 * JSON string to the callback. When the server says the token is invalid, it logs in again with
 * the credentials in GlobalState, stores the new token and analytics flags, and repeats the
 * original request.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Android.Net;
using System.Net.Http;
using System.Net;
using Android.Content;
using Newtonsoft.Json;

namespace com.synonix.shared
{
    public static class FetchData
    {
        public static async Task GetAsync(string url, Action<string> callback)
        {
            // The url is saved before the token is appended, so the retry adds the fresh token
            // once rather than adding a second apiToken parameter.
            var currentURL = url;
            
            try
            {
                var appState = GlobalState.GetInstance();

                // The token is appended with &, so url must already carry a query string.
                url += "&apiToken=" + appState.apiToken;

                var httpClient = new HttpClient(new AndroidClientHandler());

                var responseString = await httpClient.GetStringAsync(url);
                if (responseString.Contains("Invalid api token")) {
                    // userId and password are already escaped by LogIn.
                    var loginUrl = SynonixConstants.URL + SynonixConstants.API_PATH + "login?&username=" + (appState.userId ?? "") + "&password=" + (appState.password ?? "") + "&apiKey=" + Uri.EscapeDataString(appState.apiKey ?? "");
                
                    var apiTokenResult = await httpClient.GetStringAsync(loginUrl);
                    var apiTokenResponse = JsonConvert.DeserializeObject<JsonResponseApiToken>(apiTokenResult);
                    // Validate throws on an error status or a missing result, and the general
                    // catch below passes that message to the callback.
                    apiTokenResponse.Validate();
                    appState.apiToken = apiTokenResponse.result.apiToken;
                    appState.analyticsEnabledAtUserGroupLevel = apiTokenResponse.result.analyticsEnabledAtUserGroupLevel;
                    appState.collectAnalytics = apiTokenResponse.result.analyticsEnabledAtUserLevel &&
                                                apiTokenResponse.result.analyticsEnabledAtUserGroupLevel;

                    await GetAsync(currentURL, callback); // after generating a new api token, the previous request can be sent again
                } else {
                    callback(responseString);
                }
            } catch (WebException e) {
                Console.WriteLine(e.StackTrace);
                // JsonResponse.Validate matches this reason and turns it back into a WebException
                // for the caller.
                callback("{status:\"error\", reason:\"Web Exception\"}");
            } catch (HttpRequestException e) {
                Console.WriteLine(e.StackTrace);
                callback("{status:\"error\", reason:\"Web Exception\"}");
            } catch (Exception e) {
                // JsonConvert.ToString quotes and escapes the message, so the result stays
                // parseable JSON.
                callback("{status:\"error\", reason:" + JsonConvert.ToString(e.Message) + "}");
            }
        }
    }
}
