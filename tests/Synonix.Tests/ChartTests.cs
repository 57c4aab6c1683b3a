/*
 * Drives a simulated phone through Phone.Do commands and checks what its screen shows against what
 * the test server returns for the same query. Helpers log in over HTTP before each query, turn
 * local dates into Unix milliseconds, and read values out of the screen dump with regular
 * expressions: a view's text, or a series' last plotted point. Each test first enters demo mode or
 * logs in as a named user. It then switches tabs, containers or periods and compares labels, axes
 * and series with the server's totals, costs and timestamps.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using com.synonix.shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Synonix.Tests
{
    public class ChartTests : DeviceTest
    {
        static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// Gb formats numbers and month names the way the screen is expected to show them; Inv
        /// parses the screen dump's times and numbers.
        /// </summary>
        static readonly CultureInfo Gb = CultureInfo.GetCultureInfo("en-GB"), Inv = CultureInfo.InvariantCulture;

        // The server's answer to a query, after a login over HTTP.
        static string Api(string query, string user = "demo@demo.example", string password = "demo")
        {
            string Get(string q) => Http.GetStringAsync(TestServer.Url + "/json/AppsJSONv3." + q).Result;
            // Each call logs in again and uses the result's apiToken for the one query that
            // follows; only the user name is escaped.
            var token = JObject.Parse(Get($"login?&username={Uri.EscapeDataString(user)}&password={password}&apiKey=YOUR_API_KEY"))["result"]["apiToken"];
            return Get(query + "&apiToken=" + token);
        }

        static JToken Result(string query, string user = "demo@demo.example", string password = "demo") => JObject.Parse(Api(query, user, password))["result"];
        /// <summary>
        /// Reads a key from the extras of the first element of the result array; the cast throws if
        /// the key is absent.
        /// </summary>
        static double Extra(string query, string key) => (double)Result(query)[0]["extras"][key];
        static long Ms(DateTime local) => new DateTimeOffset(local).ToUnixTimeMilliseconds();
        static string Span(DateTime from, DateTime to) => $"&from={Ms(from)}&to={Ms(to)}";
        /// <summary>
        /// With n = 0 this gives the first of this month, and with n = 1 the first of last month,
        /// so MonthsBack(1)..MonthsBack(0) spans all of last month.
        /// </summary>
        static DateTime MonthsBack(int n) => new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-n);
        /// <summary>
        /// Matches a line with the id, a view type and quoted text, and returns that text. If no
        /// line matches, Groups[1].Value is "", which the offline test relies on.
        /// </summary>
        static string Text(string screen, string id) => Regex.Match(screen, "(?m)^ *" + id + " \\w+ \"(.*?)\"").Groups[1].Value;
        /// <summary>
        /// Math.Round rounds half to even, so 1234.5 gives "1234 W" and 1235.5 gives "1236 W".
        /// </summary>
        static string W(double v) => Math.Round(v).ToString(Gb) + " W";

        // The last point of a plotted series: its local time (to the minute) and value.
        static (DateTime t, double y) Last(string screen, string title)
        {
            // The greedy .* keeps the match on one line and takes its last "(time, value)" pair.
            // With no match, the empty groups make ParseExact throw.
            var g = Regex.Match(screen, "\"" + title + "\" \\d+ points .* \\.\\. \\(([^,]+), ([-\\d.]+)\\)").Groups;
            return (DateTime.ParseExact(g[1].Value, "yyyy-MM-dd HH:mm", Inv), double.Parse(g[2].Value, Inv));
        }

        string Demo() { Phone.Do("tap nextButton"); return Phone.Do("tap buttonDemo"); }

        [Fact]
        public void LiveTabShowsEachSolutionsReadingsAsTheServersDataMovesOn()
        {
            // Waiting six seconds must change the last consumption point; otherwise the live data
            // has not moved on.
            string first = Demo(), moved = Phone.Do("wait 6000");
            Assert.NotEqual(Last(first, "Consumption"), Last(moved, "Consumption"));

            // Per spinner index (containers 1001-1008): the reading's view, its format and the series it shows.
            const string C = "tv_live_consumption", G = "tv_live_gridorFeed";
            Func<double, string> M3 = v => Math.Round(v, 1).ToString(Gb) + " m³/h", N = v => Math.Round(v).ToString(Gb);
            // Entry i is spinner item "Container i", which queries container 1001 + i.
            var cases = new (string view, Func<double, string> format, string[] series)[]
            {
                (C, W, new[] { "Consumption" }), (C, M3, new[] { "Consumption" }), (C, M3, new[] { "Consumption" }), ("tv_live_production", N, new[] { "Sun" }),
                (G, W, new[] { "Consumption", "Feed-in" }), (C, W, new[] { "Consumption cost", "Secondary consumption cost" }),
                (G, W, new[] { "Hydro power" }), (C, W, new[] { "Consumption" }),
            };
            for (int i = 0; i < cases.Length; i++)
            {
                // One poll after the pick, so that a reading of the last container still in flight is not the last one.
                if (i > 0) Phone.Do("pick Container " + i);
                // Case 0 reuses the screen already waited on, since the demo opens on the first
                // container.
                string s = i == 0 ? moved : Phone.Do("wait 5500");
                // With several series, the view shows the one whose last value is largest in
                // magnitude. For example, Consumption -0.3 and Feed-in 1.2 sort Feed-in first, and
                // the expected label is W(1.2) = "1 W".
                var last = cases[i].series.Select(t => Last(s, t)).OrderBy(p => -Math.Abs(p.y)).ToList();
                Assert.Equal(cases[i].format(Math.Abs(last[0].y)), Text(s, cases[i].view));

                // The plotted point is one of the server's readings in that minute (or at the next full minute, which the
                // screen's time, truncated from the plot's floating-point time, may show as the minute before).
                var from = Ms(last[0].t);
                var server = JsonConvert.DeserializeObject<JsonResponseMeasurements>(Api($"getPower?containerId={1001 + i}&from={from}&to={from + 60001}&interval=5000"));
                // Server values are in thousandths of the plotted unit and compared by magnitude.
                // A server reading of -1234 matches a plotted 1.2345, since 1.234 is within
                // 0.0006.
                Assert.Contains(server.result.SelectMany(x => DataProcessing.ProcessSeries(x).valuesDecompressed), v => Math.Abs(Math.Abs(v.y / 1000.0) - Math.Abs(last[0].y)) < 0.0006);
            }
        }

        [Fact]
        public void OfflineContainerShowsTheNoDataBarWithRefreshAndExit()
        {
            // Logs in with a user's own credentials, so the spinner lists that user's containers
            // instead of the demo's.
            foreach (var c in new[] { "tap nextButton", "type etUserID anna.berg@example.org", "type etPasswort Sonne2024", "tap buttonLogIn" }) Phone.Do(c);

            string s = Phone.Do("pick Container 1");
            Assert.Equal("", Text(s, "tv_live_consumption")); // no reading of its own, none left from the last container

            // This user's "Container 1" is queried as container 2002.
            var last = (long)Result("getContainer?containerId=2002", "anna.berg@example.org", "Sonne2024")["lastMeasurementTime"];
            // The date is the last measurement's local time in the current culture's short date
            // format.
            Assert.Contains("noDataTV TextView \"No data received since\\n" + DateTimeOffset.FromUnixTimeMilliseconds(last).LocalDateTime.ToString("d"), s);
            Assert.Contains("layoutNoData", (string)Phone.Do("tap noDataRefresh"));
            Assert.DoesNotContain("layoutNoData", (string)Phone.Do("tap noDataExit"));
        }

        [Fact]
        public void DayMonthAndYearTabsShowTheServersTotalsAndCosts()
        {
            Demo();
            Phone.Do("tab 1");
            // Tab 1 is the day chart, and one tap back shows yesterday, midnight to midnight.
            string s = Phone.Do("tap pastButton");
            var day = DateTime.Today.AddDays(-1);
            var q = "getPower?containerId=1001&interval=60000" + Span(day, day.AddDays(1));
            Assert.Contains($"DateTimeAxis Bottom {day:yyyy-MM-dd} 00:00:00 .. {day.AddDays(1):yyyy-MM-dd} 00:00:00", s);
            // The total is rounded to two decimals and formatted in the current culture, with a
            // trailing space after the unit.
            Assert.Equal(Math.Round(Extra(q, "totalConsumption"), 2) + " kWh ", Text(s, "tv_first_reading"));

            s = Phone.Do("tap tv_first_reading_cost");
            // The day's share of the monthly base price: 30.00 over a 30-day month is 1.00.
            var basePrice = (double)Result("getContainer?containerId=1001")["tariff_monthlyBasePrice"] / DateTime.DaysInMonth(day.Year, day.Month);
            // Both parts are rounded to cents before they are summed: 1.004 + 2.334 gives 1.00 +
            // 2.33 = 3.33 €.
            var cost = Math.Round(Math.Round(basePrice, 2) + Math.Round(Extra(q, "consumptionCost"), 2), 2) + " € ";
            Assert.Equal(cost, Text(s, "tv_first_reading"));
            Assert.Contains("tv_tool_tip TextView \"From grid\\n" + cost, (string)Phone.Do("tap tv_first_reading"));
            Assert.EndsWith(" kWh ", Text(Phone.Do("tap tv_first_reading_unit"), "tv_first_reading"));

            Phone.Do("tab 2");
            s = Phone.Do("tap pastButton");
            // Last month has one column per day, for example 31 in a 31-day month.
            Assert.Contains($"ColumnSeries \"Consumption\" {(MonthsBack(0) - MonthsBack(1)).Days} points", s);
            q = "getConsumption?containerId=1001&frequency=DAILY" + Span(MonthsBack(1), MonthsBack(0));
            Assert.Equal(Math.Round(Extra(q, "totalConsumption"), 2) + " kWh ", Text(s, "tv_first_reading"));

            s = Phone.Do("tab 3");
            var year = new DateTime(DateTime.Today.Year, 1, 1);
            Assert.Contains("ColumnSeries \"Consumption\"", s);
            // The year runs on while the test asks, so its total differs a little by then.
            var total = Extra("getConsumption?containerId=1001&frequency=MONTHLY" + Span(year, year.AddYears(1)), "totalConsumption");
            // The label is parsed in the current culture and must fall within 1% of the server's
            // yearly total.
            Assert.InRange(double.Parse(Text(s, "tv_first_reading").Replace(" kWh ", "")), total * 0.99, total * 1.01);

            // A water meter's total is in m³ as the server sums it.
            Phone.Do("pick Container 2");
            Phone.Do("tab 2");
            s = Phone.Do("tap pastButton");
            q = "getConsumption?containerId=1003&frequency=DAILY" + Span(MonthsBack(1), MonthsBack(0));
            Assert.Equal(Math.Round(Extra(q, "totalWaterConsumption"), 2) + " m³ ", Text(s, "tv_first_reading"));
        }

        [Fact]
        public void PastFutureAndDatePickerMoveThePeriodWithinTheMeasurements()
        {
            Demo();
            var today = DateTime.Today;
            string Date(string command) => Text(Phone.Do(command), "dateTextView");

            Assert.Equal(today.ToString("dd.MM.yyyy"), Date("tab 1"));
            Assert.Equal(today.AddDays(-1).ToString("dd.MM.yyyy"), Date("tap pastButton"));
            // A second tap forward stays on today, so the period never passes the current day.
            Assert.Equal(today.ToString("dd.MM.yyyy"), Date("tap futureButton"));
            Assert.Equal(today.ToString("dd.MM.yyyy"), Date("tap futureButton"));
            Phone.Do("tap dateTextView");
            Assert.Equal(today.AddDays(-3).ToString("dd.MM.yyyy"), Date($"date {today.AddDays(-3):yyyy-MM-dd}"));

            // The date bar comes back after a tab change; the picker shows the chosen date's month.
            string Month(int back) => MonthsBack(back).ToString("MMMM yyyy", Gb);
            Assert.Equal(Month(0), Date("tab 2"));
            Assert.Equal(Month(1), Date("tap pastButton"));
            Phone.Do("tap dateTextView");
            // Picking the 15th or the 1st of a month shows the same month label.
            Assert.Equal(Month(2), Date($"date {MonthsBack(2):yyyy-MM}-15"));
            Phone.Do("tap dateTextView");
            Assert.Equal(Month(2), Date($"date {MonthsBack(2):yyyy-MM-dd}"));

            var first = DateTimeOffset.FromUnixTimeMilliseconds((long)Result("getContainer?containerId=1001")["firstMeasurementTime"]).LocalDateTime;
            Assert.Equal(today.Year.ToString(), Date("tab 3"));
            // On the year tab, one step back shows the year of the container's first measurement.
            Assert.Equal(first.Year.ToString(), Date("tap pastButton"));
        }

        [Fact]
        public void PickedContainerShowsItsOwnChartAndTotals()
        {
            Demo();
            Phone.Do("tab 2");
            // Spinner item 6 is the hydro plant, container 1007.
            string s = Phone.Do("pick Container 6");
            Assert.Contains("ColumnSeries \"Hydro power\"", s);

            s = Phone.Do("tap pastButton");
            var feed = Extra("getConsumption?containerId=1007&frequency=DAILY" + Span(MonthsBack(1), MonthsBack(0)), "totalFeed");
            // The server's totalFeed is scaled down by a thousand for MWh: 23456 is shown as
            // "23.46 MWh ".
            Assert.Equal(Math.Round(feed * Math.Pow(10, -3), 2) + " MWh ", Text(s, "tv_first_reading"));

            // Three-phase: the cost switch works again after a switch back to usage.
            Assert.Contains("ColumnSeries \"Phase 3\"", (string)Phone.Do("tap awesomeRadioButton2"));
            // Switching to cost and then back to usage comes before the final cost tap, whose
            // reading must then say no information is available.
            foreach (var c in new[] { "tap tv_first_reading_cost", "tap tv_first_reading_unit" }) Phone.Do(c);
            Assert.Equal("No information available", Text(Phone.Do("tap tv_first_reading_cost"), "tv_first_reading"));
        }
    }
}
