using System;
using System.Globalization;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Synonix.Tests
{
    /// <summary>Jobs 12-13: chart gestures (range and rectangle selection, column tooltips) and the absolute scale.</summary>
    public class GestureTests : DeviceTest
    {
        static readonly HttpClient http = new HttpClient();
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        // Long press at (x1, y1) on the chart, drag to (x2, y2) and lift (view px); the screen after the lift.
        string Drag(int x1, int y1, int x2, int y2)
        {
            Phone.Do($"touch landscape_pv_my_chart down {x1} {y1}");
            Phone.Do("wait 600");
            Phone.Do($"touch landscape_pv_my_chart move {x2} {y2}");
            return Phone.Do($"touch landscape_pv_my_chart up {x2} {y2}");
        }

        static string Find(string screen, string pattern)
        {
            var m = Regex.Match(screen, pattern);
            Assert.True(m.Success, pattern + " not in:\n" + screen);
            return m.Groups[1].Value;
        }

        static double Num(string s) => double.Parse(s, inv);
        static long Ms(DateTime local) => new DateTimeOffset(local).ToUnixTimeMilliseconds();

        // The server's result for the demo user (a login of its own, as the app does).
        static JsonNode Server(string query)
        {
            string Get(string q) => http.GetStringAsync(TestServer.Url + "/json/AppsJSONv3." + q).Result;
            var token = JsonNode.Parse(Get("login?&username=demo@demo.example&password=demo&apiKey=YOUR_API_KEY"))["result"]["apiToken"];
            return JsonNode.Parse(Get(query + "&apiToken=" + token))["result"];
        }

        // The day chart's time axis; its series starts where the axis does (the window was loaded).
        static (DateTime, DateTime) Window(string screen)
        {
            Assert.DoesNotContain("timeRangeSelected", screen);
            var m = Regex.Match(screen, "AreaSeries \"Consumption\" \\d+ points \\((\\S+ \\S+),[^\n]*\n *DateTimeAxis Bottom (\\S+ \\S+) \\.\\. (\\S+ \\S+)");
            Assert.True(m.Success, screen);
            DateTime T(int g) => DateTime.Parse(m.Groups[g].Value, inv);
            Assert.Equal(T(1), T(2).AddSeconds(-T(2).Second));
            return (T(2), T(3));
        }

        [Fact]
        public void GesturesSelectRangesWithTheServersTotalsMoveTheWindowAndShowColumnTooltips()
        {
            Phone.Do("tap nextButton");
            Phone.Do("tap buttonDemo");
            Phone.Do("tab 1");
            var day = DateTime.ParseExact(Find(Phone.Do("tap pastButton"), "dateTextView TextView \"([0-9.]+)\""), "dd.MM.yyyy", inv);

            var screen = Drag(300, 300, 700, 300);
            var range = Find(screen, "timeRangeSelected TextView \"(\\d\\d:\\d\\d - \\d\\d:\\d\\d)\"");
            var total = Num(Find(screen, "tv_peak_1 TextView \"([0-9.]+) kWh"));
            // The selection's ends lie in the minutes the label shows, and the usage grows with the span.
            DateTime from = day + TimeSpan.Parse(range.Substring(0, 5), inv), to = day + TimeSpan.Parse(range.Substring(8), inv);
            double Usage(DateTime f, DateTime t) =>
                (double)Server($"getPower?containerId=1001&from={Ms(f)}&to={Ms(t)}&interval=65321")[0]["extras"]["totalConsumption"];
            Assert.InRange(total, Usage(from.AddMinutes(1), to) - 0.005, Usage(from, to.AddMinutes(1)) + 0.005);

            // Dragged 50 units (150 px) or more down: only the values inside the rectangle count.
            screen = Drag(300, 800, 700, 1000);
            Assert.Contains("timeRangeSelected TextView \"" + range + "\"", screen);
            Assert.InRange(Num(Find(screen, "tv_peak_1 TextView \"([0-9.]+) kWh")), 0.01, total - 0.01);

            // A new touch dismisses it. Two fingers spreading zoom in, one finger pans; each lift loads the window shown.
            Phone.Do("touch landscape_pv_my_chart down 400 700 600 750");
            Phone.Do("touch landscape_pv_my_chart move 200 700 800 750");
            var (zoomFrom, zoomTo) = Window((string)Phone.Do("touch landscape_pv_my_chart up 200 700 800 750"));
            Assert.True(day < zoomFrom && zoomTo < day.AddDays(1), zoomFrom + " .. " + zoomTo);
            Phone.Do("touch landscape_pv_my_chart down 800 700");
            Phone.Do("touch landscape_pv_my_chart move 500 700");
            var (panFrom, panTo) = Window((string)Phone.Do("touch landscape_pv_my_chart up 500 700"));
            Assert.True(panFrom > zoomFrom && Math.Abs((panTo - panFrom - (zoomTo - zoomFrom)).TotalMinutes) < 1, panFrom + " .. " + panTo);

            // On last month's chart a long press and a move into another column shows its tooltip.
            Phone.Do("tab 2");
            var month = Find(Phone.Do("tap pastButton"), "dateTextView TextView \"([^\"]+)\"");
            var tip = Find(Drag(500, 1200, 560, 1200), "tv_tool_tip TextView \"(\\d+ " + month + "\\\\nConsumption: [^\"]+)\"");
            var m = Regex.Match(tip, "^(\\d+) .*: ([0-9.]+) kWh, ([0-9.]+)€$");
            Assert.True(m.Success, tip);
            var start = DateTime.ParseExact(month, "MMMM yyyy", CultureInfo.GetCultureInfo("en-US"));
            var days = DateTime.DaysInMonth(start.Year, start.Month);
            var series = Server($"getConsumption?containerId=1001&from={Ms(start)}&to={Ms(start.AddMonths(1))}&frequency=DAILY")[0];
            long at = Ms(start.AddDays(int.Parse(m.Groups[1].Value) - 1)), time = 0, energy = 0; double cost = 0;
            foreach (var v in series["values"].AsArray())
            {
                time += (long)v["time"]; energy += (long)v["value"]; cost += (double)v["cost"];
                if (time == at) break;
            }
            Assert.Equal(at, time);
            Assert.Equal(energy * 1e-10, Num(m.Groups[2].Value), 0.051);
            // The bar's cost carries its day's share of the monthly base price.
            var basePrice = (double)Server("getContainers?")[0]["tariff_monthlyBasePrice"]; // container 1001 comes first
            Assert.Equal(Math.Abs(cost) + basePrice / days, Num(m.Groups[3].Value), 0.051);
        }

        [Fact]
        public void AbsoluteScaleMovesTheYAxisMinimumToZeroAndBack()
        {
            Phone.Do("tap nextButton");
            Phone.Do("tap buttonDemo");
            Phone.Do("tab 1");
            var screen = Phone.Do("tap pastButton");
            var relative = Find(screen, "LinearAxis Left ([0-9.]+) \\.\\. ");
            // Relative: just below the data's minimum (no more than its first point), above zero.
            Assert.InRange(Num(relative), 1, Num(Find(screen, "AreaSeries \"Consumption\" \\d+ points \\([^,]+, ([0-9.]+)\\)")));

            Assert.Contains("LinearAxis Left 0 .. ", (string)Phone.Do("menu absoluteScale"));
            Assert.Contains("LinearAxis Left " + relative + " .. ", (string)Phone.Do("menu absoluteScale"));

            // The menu follows the tab; a hydro plant's readings (~40 kW) get a relative axis just below them too.
            Assert.DoesNotContain(" absoluteScale ", (string)Phone.Do("tab 2"));
            Phone.Do("pick Container 6");
            screen = Phone.Do("tab 1");
            Assert.Contains(" absoluteScale ", screen);
            var first = Num(Find(screen, "AreaSeries \"Hydro power\" \\d+ points \\([^,]+, ([0-9.]+)\\)"));
            Assert.InRange(Num(Find(screen, "LinearAxis Left ([0-9.]+) \\.\\. ")), first / 2, first);
        }
    }
}
