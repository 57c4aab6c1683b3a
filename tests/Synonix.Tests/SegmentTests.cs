/*
 * Checks the main screen's three-phase and disaggregation segments of container 1001 by asking the
 * test server for the same data and recomputing what the app should show. Api logs in and calls
 * the server, Values turns its delta-coded series into readings, and Text, Number and Rows pull
 * view texts and list rows out of the dump. Range turns the shown date into the from and to of the
 * query, so the app and the test ask for the same period. One test starts a second server with
 * scaled-up data and points the app at it through SYNONIX_URL, restoring the variable afterwards.
 * Another calls the year chart code directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using OxyPlot.Axes;
using Synonix.Droid;
using Xunit;

namespace Synonix.Tests
{
    /// <summary>Jobs 10-11: the three-phase and disaggregation segments of container 1001, checked against the server's answers.</summary>
    public class SegmentTests : DeviceTest
    {
        /// <summary>
        /// One client is shared by every Api call.
        /// </summary>
        static readonly HttpClient http = new HttpClient();

        // The server's result for a call, after a login as the demo user.
        static JToken Api(string call, string url = null)
        {
            // Logs in again on every call and appends the returned token to the call's query; url
            // defaults to the shared test server, and only the reply's result field is returned.
            url = (url ?? TestServer.Url) + "/json/AppsJSONv3.";
            var token = JObject.Parse(http.GetStringAsync(url + "login?username=demo%40demo.example&password=demo&apiKey=YOUR_API_KEY").Result)["result"]["apiToken"];
            return JObject.Parse(http.GetStringAsync(url + call + "&apiToken=" + token).Result)["result"];
        }

        // A series' values, decoded from the server's deltas.
        static List<long> Values(JToken series) { long v = 0; return series["values"].Select(p => v += (long?)p["value"] ?? 0).ToList(); }

        /// <summary>
        /// Takes the quoted text from a dump line made of id, view type and quoted text; an id
        /// missing from the dump gives an empty string.
        /// </summary>
        static string Text(string screen, string id) => Regex.Match(screen, "\n *" + id + " \\w+ \"([^\"]*)\"").Groups[1].Value;
        /// <summary>
        /// Parses the first word of that text, so "12.5 kWh" gives 12.5; double.Parse here uses the
        /// current culture.
        /// </summary>
        static double Number(string screen, string id) => double.Parse(Text(screen, id).Trim().Split(' ')[0]);
        /// <summary>
        /// Returns the quoted entries listed under a ListView id, one per row; a missing or empty
        /// list gives an empty list.
        /// </summary>
        static List<string> Rows(string screen, string id) =>
            Regex.Match(screen, "\n *" + id + " ListView\n((?: *\\d+: \"[^\"]*\"\n)*)").Groups[1].Value.Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(r => Regex.Match(r, "\"(.*)\"").Groups[1].Value).ToList();
        /// <summary>
        /// Converts a local time to Unix milliseconds, written with the invariant culture.
        /// </summary>
        static string Ms(DateTime local) => new DateTimeOffset(local).ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// Turns Unix milliseconds back into local hours and minutes, the form the activity rows
        /// show.
        /// </summary>
        static string Hm(long ms) => DateTimeOffset.FromUnixTimeMilliseconds(ms).LocalDateTime.ToString("HH:mm", CultureInfo.InvariantCulture);

        // The period shown (day "dd.MM.yyyy" or year "yyyy") as the query's from and to.
        static string Range(string screen)
        {
            var t = Text(screen, "dateTextView");
            // A 4-character text is a year, so "2026" spans 1 Jan 2026 to 1 Jan 2027; any other
            // text is read as a day and spans to the next midnight.
            var from = t.Length == 4 ? new DateTime(int.Parse(t), 1, 1) : DateTime.ParseExact(t, "dd.MM.yyyy", CultureInfo.InvariantCulture);
            return "&from=" + Ms(from) + "&to=" + Ms(t.Length == 4 ? from.AddYears(1) : from.AddDays(1));
        }

        string DisaggregationDay()
        {
            // Passes the tour and the demo login, then selects the third segment button and
            // returns its dump.
            Phone.Do("tap nextButton");
            Phone.Do("tap buttonDemo");
            return Phone.Do("tap awesomeRadioButton3");
        }

        [Fact]
        public void ThreePhaseSegmentShowsLivePhasesChartAndPhaseTotals()
        {
            Phone.Do("tap nextButton");
            Phone.Do("tap buttonDemo");
            // t0 and t1 bracket the tap, so the query covers the moment the screen was read plus
            // the 30 seconds before it.
            long t0 = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            string screen = Phone.Do("tap awesomeRadioButton2");
            long t1 = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            // Σ ( p1 + p2 + p3 ): the reading of one of the server's last points (mW), as the app rounds them.
            var recent = Api($"getThreePhasePower?containerId=1001&from={t0 - 30000}&to={t1 + 1}&interval=5000");
            // Server values are summed and scaled from mW to W as float, matching the rounding the
            // app applies.
            var phases = recent.Select(s => Values(s).Select(v => (float)(v * Math.Pow(10, -3))).ToList()).ToList();
            // Joins with | the six views that show the live total and its three phases, so one
            // string holds the whole reading.
            string shown = string.Join("|", new[] { "tv_live_production", "tv_live_production_direction", "tv_live_consumption", "tv_live_gridorFeed", "tv_live_phases", "tv_closing_brace" }.Select(id => Text(screen, id)));
            // The shown reading must equal the one built from some point k of the queried window,
            // because the test cannot tell which point the app read.
            Assert.Contains(shown, Enumerable.Range(0, phases[0].Count).Select(k =>
                Math.Round(phases[0][k] + phases[1][k] + phases[2][k]) + " W| (|" + Math.Round(phases[0][k]) + "|+ " + Math.Round(phases[1][k]) + "| + " + Math.Round(phases[2][k]) + "|)"));
            // Each phase series returned must be plotted as an area series.
            foreach (var s in recent) Assert.Contains("AreaSeries \"" + s["seriesKey"] + "\" ", screen);

            // Tab 1 leaves the live view at tab 0 for the day view.
            Phone.Do("tab 1");
            screen = Phone.Do("tap pastButton"); // yesterday: totals that no longer move
            var extras = Api("getThreePhasePower?containerId=1001&interval=300000" + Range(screen))[0]["extras"];
            var views = new[] { "tv_first_reading", "tv_second_reading", "tv_third_reading" };
            // Each phase's consumption total from the server's extras must match its view to 2
            // decimals.
            for (int i = 0; i < 3; i++) Assert.Equal((double)extras["totalConsumptionPhase" + (i + 1)], Number(screen, views[i]), 2);
            // Tapping the first reading switches all three views to costs.
            screen = Phone.Do("tap tv_first_reading_cost");
            for (int i = 0; i < 3; i++) Assert.Equal((double)extras["totalCostPhase" + (i + 1)], Number(screen, views[i]), 2);

            // A gas meter's energy segment reads the power it plots, in W.
            Phone.Do("tab 0");
            // Picks container 1 on the live tab; after 5.5 seconds of polling, the live figure
            // should match the chart.
            Phone.Do("pick Container 1");
            screen = Phone.Do("wait 5500");
            // The greedy match takes the y of the last point written after ".." in the Consumption
            // line, so (x, 812.4) must show as 812 W.
            var plotted = Regex.Match(screen, "AreaSeries \"Consumption\" .* \\.\\. \\([^,]+, ([\\d.]+)\\)").Groups[1].Value;
            Assert.Equal(Math.Round(double.Parse(plotted, CultureInfo.InvariantCulture)) + " W", Text(screen, "tv_live_consumption"));
        }

        [Fact]
        public void DisaggregationDayListsAppliancesHidesSeriesAndOpensActivitiesAndFeedback()
        {
            string screen = DisaggregationDay();

            Assert.Contains("\ntabs: 0:Day* 1:Month 2:Year\n", screen); // the live tab is gone
            // Only series with a nonzero total are listed, in the server's order, so row i matches
            // series i.
            var series = Api("getDisaggregatedPower?containerId=1001&interval=300000" + Range(screen)).Where(s => (double)s["total"] != 0).ToList();
            var rows = Rows(screen, "chart_disaggregation_loadings");
            Assert.Equal(series.Count, rows.Count);
            // Each row holds the total rounded to 1 decimal in kWh and the cost rounded to 2
            // decimals in €, set off by spaces.
            for (int i = 0; i < rows.Count; i++)
                Assert.Contains(" " + Math.Round((double)series[i]["total"], 1) + " kWh " + Math.Round((double)series[i]["cost"], 2) + " € ", rows[i]);

            var first = "AreaSeries \"" + series[0]["seriesKey"] + "\" ";
            // Without an index, a first tap on the device button hides the first series and a
            // second tap shows it again.
            Assert.DoesNotContain(first, (string)Phone.Do("tap deviceRadioButton"));
            Assert.Contains(first, (string)Phone.Do("tap deviceRadioButton"));

            // The first appliance with activities comes after one without (the base load), whose missing entry must not stop the rest.
            var activities = Api("getActivities?containerId=1001" + Range(screen));
            // A series type is CONSUMPTION_DEVICE_ followed by the activity's device type; the
            // first series that matches must not be row 0.
            int row = series.FindIndex(s => activities.Any(a => "CONSUMPTION_DEVICE_" + a["deviceType"] == (string)s["seriesType"]));
            Assert.True(row > 0);
            var own = activities.Where(a => "CONSUMPTION_DEVICE_" + a["deviceType"] == (string)series[row]["seriesType"]).ToList();
            // Picking the row shows that appliance's key as the status text and lists its
            // activities in the server's order.
            screen = Phone.Do("pick chart_disaggregation_loadings " + row);
            Assert.Equal((string)series[row]["seriesKey"], Text(screen, "fragment_TextView_Device_Status"));
            var listed = Rows(screen, "ActivityList");
            Assert.Equal(own.Count, listed.Count);
            // Each row starts with the begin and end times and the energy scaled by 1e-10 to kWh,
            // so 25000000000 gives 2.5 kWh.
            for (int i = 0; i < own.Count; i++)
                Assert.StartsWith(Hm((long)own[i]["beginTime"]) + " - " + Hm((long)own[i]["endTime"]) + " \t" + Math.Round((long)own[i]["energy"] * 1e-10, 2) + " kWh", listed[i]);

            // Picking the first activity opens a prompt with its begin time in the post-tag field
            // and its end time in the pre-tag field.
            screen = Phone.Do("pick ActivityList 0");
            Assert.Equal(Hm((long)own[0]["beginTime"]), Text(screen, "ClipBoard_postTagEditText"));
            Assert.Equal(Hm((long)own[0]["endTime"]), Text(screen, "ClipBoard_preTagEditText"));
            Assert.DoesNotContain("feedbackLabelLL", screen);
            // The feedback label appears after no and hides again after yes.
            Assert.Contains("feedbackLabelLL", (string)Phone.Do("tap noButton"));
            Assert.DoesNotContain("feedbackLabelLL", (string)Phone.Do("tap yesButton"));
            Assert.Contains("ProceedToNext Button", (string)Phone.Do("tap ProceedToNext")); // no handler: the dialog stays
            // Cancel closes the prompt and returns to the activity list.
            screen = Phone.Do("tap CancelButton");
            Assert.DoesNotContain("ClipBoard_promptLL", screen);
            Assert.Contains("ActivityList ListView", screen);
        }

        [Fact]
        public void TheLastShownApplianceCannotBeHidden()
        {
            string screen = DisaggregationDay();
            // Builds the area-series markers of every listed appliance, in row order.
            var keys = Api("getDisaggregatedPower?containerId=1001&interval=300000" + Range(screen)).Where(s => (double)s["total"] != 0).Select(s => "AreaSeries \"" + s["seriesKey"] + "\" ").ToList();

            // Taps each device button in turn, trying to hide every appliance.
            for (int i = 0; i < keys.Count; i++) screen = Phone.Do("tap deviceRadioButton " + i);

            // Only the last marker may remain plotted, because the last shown appliance cannot be
            // hidden.
            Assert.Equal(keys.Select((k, i) => i == keys.Count - 1), keys.Select(k => screen.Contains(k)));
        }

        [Fact]
        public void YearActivitiesOfAMegawattHourMeterShowMWhAndTheirFullPrice()
        {
            // Only a large meter's year reaches the MWh scale: container 1001 with a hundredfold load, on a server of its own.
            var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            // Scales the container's consumption and each appliance's watts and run watts by 100.
            // The tokens are collected into a list first because Replace changes the tree being
            // enumerated.
            var c = data["containers"].First(x => (string)x["id"] == "1001");
            foreach (var w in c["consumption"].Concat(c.SelectTokens("appliances[*].watts")).Concat(c.SelectTokens("appliances[*].runs[*].watts")).ToList())
                w.Replace((double)w * 100);
            // Writes the scaled data to a file beside the test data directory; the finally block
            // deletes it.
            var file = Path.Combine(DataDir + "-server.json");
            File.WriteAllText(file, data.ToString());
            // Binding port 0 lets the OS choose a free port, which is then released for the server
            // to take.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // Runs Server.dll on that url and data file, using the dotnet host of the running test
            // or dotnet from the path, with logging cut to warnings.
            var psi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { UseShellExecute = false };
            foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Server.dll"), "--urls", url, "--data", file }) psi.ArgumentList.Add(a);
            psi.Environment["Logging__LogLevel__Default"] = "Warning";
            using var server = Process.Start(psi);
            try
            {
                // Waits up to 300 × 100 ms = 30 s until the server accepts a connection; each
                // refused attempt throws SocketException and the loop retries.
                for (int i = 0; i < 300; i++, Thread.Sleep(100)) try { using (new TcpClient("127.0.0.1", new Uri(url).Port)) break; } catch (SocketException) { }
                // The app reads the server address from SYNONIX_URL, so the variable is set before
                // Restart.
                Environment.SetEnvironmentVariable("SYNONIX_URL", url);
                Restart();
                DisaggregationDay();
                // Tab 2 is the year view.
                string screen = Phone.Do("tab 2");

                // Asks the second server for the shown year's monthly energy and picks the water
                // heater among the nonzero series.
                var series = Api("getDisaggregatedEnergy?containerId=1001&frequency=MONTHLY" + Range(screen), url).Where(s => (double)s["total"] != 0).ToList();
                int row = series.FindIndex(s => (string)s["seriesType"] == "CONSUMPTION_DEVICE_WATER_HEATER");
                // Rounds each month's kWh to 2 decimals and drops zero months, matching the rows
                // the app lists.
                var kWh = Values(series[row]).Select(v => Math.Round(v * 1e-10, 2)).Where(v => v > 0).ToList();
                var listed = Rows(Phone.Do("pick chart_disaggregation_loadings " + row), "ActivityList");
                Assert.Equal(kWh.Count, listed.Count);
                for (int i = 0; i < kWh.Count - 1; i++) // the current month still grows
                {
                    // A row splits into five words, where word 2 is the unit and word 4 the
                    // currency.
                    var parts = listed[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    Assert.Equal(new[] { "MWh", "€" }, new[] { parts[2], parts[4] });
                    // Energy is shown as kWh / 1000 in MWh, so 1234.56 kWh appears as about 1.23;
                    // the price is the full kWh times pricePerkWh.
                    Assert.Equal(kWh[i] / 1000, double.Parse(parts[1]), 2);
                    Assert.Equal(kWh[i] * (double)c["pricePerkWh"], double.Parse(parts[3]), 1);
                }
            }
            finally
            {
                // Restores the shared server address and ends the server with its child processes,
                // even when an assertion fails.
                Environment.SetEnvironmentVariable("SYNONIX_URL", TestServer.Url);
                server.Kill(true);
                File.Delete(file);
            }
        }

        [Fact]
        public void YearActivityStartsOnTheFirstOfItsMonth()
        {
            // GetActivityStartTime reads the year from the static date view, so the test sets that
            // view directly. Index 2 is the third label, March, so local midnight on 1 March 2026
            // is expected.
            MainActivity.dateTV = new Android.Widget.TextView(null) { Text = "2026" };
            var chart = new YearChart { xAxis = new CategoryAxis() };
            ((CategoryAxis)chart.xAxis).Labels.AddRange(new[] { "January", "February", "March" });

            Assert.Equal(new DateTimeOffset(new DateTime(2026, 3, 1)).ToUnixTimeMilliseconds(), chart.GetActivityStartTime(2));
        }
    }
}
