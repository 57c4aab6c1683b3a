/*
 * Tests the app's chart, cost and live-data logic directly, without the device. They set up the
 * process-wide singletons `GlobalState`, `InterpolationUtils`, `LiveDataFields`,
 * `LiveAndCostViewRefs` and `DayChartUtils`, then call one processing class and read its result or
 * the singleton fields it changed. Because that state outlives each test, every test sets just the
 * fields its code reads, mostly through `State`. The live-loop test also runs the loop against the
 * test server under a thread-pool synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.Widget;
using com.synonix.shared;
using Synonix.Droid;
using Xunit;
using static com.synonix.shared.SynonixConstants;

namespace Synonix.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// A `DateTime` built from a bare date converts at the local offset, so this yields the
        /// epoch milliseconds of local midnight.
        /// </summary>
        static long Ms(DateTime local) => new DateTimeOffset(local).ToUnixTimeMilliseconds();

        /// <summary>
        /// Installs a single electricity container with a 10000 ms meter interval as the selected
        /// one; the default bounds, 0 to `long.MaxValue`, put no limit on its measurements.
        /// </summary>
        static GlobalState State(long first = 0, long last = long.MaxValue, Tariff tariff = null)
        {
            var state = GlobalState.GetInstance();
            state.containers = new[] { new Container { id = "1001", measurementType = "ELECTRICITY", measurementInterval = 10000,
                firstMeasurementTime = first, lastMeasurementTime = last, tariff = tariff } };
            state.selectedContainerIndex = 0;
            return state;
        }

        [Fact]
        public void PowerSeriesAreResampledOntoAGridNoFinerThanTheMeterInterval()
        {
            var state = State();
            // Turns absolute (time, value) points into deltas from the previous point, the first
            // from zero: (0,0) following (-10000,999) becomes (10000,-999).
            ConsumptionSeries Series(string type, params (long t, long v)[] p) => new ConsumptionSeries { type = type,
                values = p.Select((x, i) => new Value { time = x.t - (i > 0 ? p[i - 1].t : 0), value = x.v - (i > 0 ? p[i - 1].v : 0) }).ToList() };
            state.rawDaySeries = DataProcessing.ProcessAllSeries(new[]
                { Series("POWER", (-10000, 999), (0, 0), (20000, 400), (40000, 0), (60000, 999)), Series("ENERGY", (0, 5)) }, true);
            state.dayPanOrZoom = false;
            var utils = InterpolationUtils.GetInstance();
            (utils.dataFrom, utils.dataTo, utils.measurementCount) = (0, 40000, 100);

            var grid = new Interpolation().InterpolateConsumptionSeries(new List<ConsumptionSeries>(), 40, utils);

            // Only one series comes back, from a single POWER input series and a single ENERGY
            // input series.
            var points = Assert.Single(grid).valuesDecompressed;
            Assert.Equal(new long[] { 0, 10000, 20000, 30000, 40000 }, points.Select(v => v.x));
            // The grid steps by the 10000 ms meter interval, and points between measurements are
            // interpolated linearly: halfway from 0 to 400 gives 200.
            Assert.Equal(new long[] { 0, 200, 400, 200, 0 }, points.Select(v => v.y));
            Assert.Equal(10000, state.dayMeasurementInterval);

            // Panned or zoomed under a minute: the list is filled anew with the raw points inside the window.
            state.dayPanOrZoom = true;
            (utils.dataFrom, utils.dataTo) = (0, 20000);
            var raw = new Interpolation().InterpolateConsumptionSeries(grid, 20, utils);
            // In pan or zoom mode the window 0–20000 keeps only its raw points at 0 and 20000,
            // replacing the grid passed in.
            Assert.Equal(new long[] { 0, 20000 }, Assert.Single(raw).valuesDecompressed.Select(v => v.x));
        }

        [Fact]
        public void YLimitsTakeTheFirstValueAsMinimumAndMaximum()
        {
            var state = GlobalState.GetInstance();
            state.ResetYLimits();

            // The first value after the reset sets both limits to 5, and then 3 lowers only the
            // minimum.
            state.UpdateYLimits(5);
            state.UpdateYLimits(3);

            Assert.Equal((3.0, 5.0), (state.yMin, state.yMax));
        }

        [Fact]
        public void ChartAnalyticsNameTheSummaryShown()
        {
            var state = State();
            (state.selectedTab, state.selectedTimeSpan, state.showUsage) = (SelectedTab.CUMULATIVE, SelectedTimeSpan.DAY, true);

            Assert.Equal("Units", new ChartAnalytics().AddChartDetails(new Dictionary<string, string>())["UsageSummaryType"]);
        }

        // A PV range without an own-consumption series, and a gas meter's poll without new points of its first series.
        [Fact]
        public void TotalsAndLiveReadingsHoldWhenASeriesIsMissing()
        {
            var state = State();
            state.showThreePhase = false;
            // Builds a `DayChartUtils` without running its constructor, so every field has its
            // default value, and installs it as the shared instance.
            DayChartUtils.dayChartUtils = (DayChartUtils)RuntimeHelpers.GetUninitializedObject(typeof(DayChartUtils));
            IList<ConsumptionSeries> series = new List<ConsumptionSeries> { new ConsumptionSeries { seriesType = "CONSUMPTION", valuesDecompressed = new List<Value>() },
                new ConsumptionSeries { seriesType = "FEED", valuesDecompressed = new List<Value>() } };

            // With both series empty, own consumption totals 0 instead of failing.
            Assert.Equal(0, new PhotoVoltaicContainerViews().CalculateTotalEnergyAndCost(ref series)["totalSelfConsumption"]);

            state.containers[0].measurementType = "GAS";
            LiveDataFields.getInstance().house = 1.5f;
            // The gas meter's poll brings one empty point list, so the preset house reading of 1.5
            // must survive unchanged.
            new StandardContainerViews().CalculateLiveReadings(new List<List<OxyPlot.DataPoint>> { new List<OxyPlot.DataPoint>() }, series);
            Assert.Equal(1.5f, LiveDataFields.getInstance().house);
        }

        /// <summary>
        /// A monthly price of 8.7 is expected as 8.7 for a month, 8.7 × 12 = 104.4 for a year, and
        /// 8.7 / 29 days of the reference date's month = 0.3 for a day; with no tariff the base
        /// price is 8.0.
        /// </summary>
        [Theory]
        [InlineData(SelectedTimeSpan.DAY, 8.7, 0.3)] // over February 2024's 29 days
        [InlineData(SelectedTimeSpan.MONTH, 8.7, 8.7)]
        [InlineData(SelectedTimeSpan.YEAR, 8.7, 104.4)]
        [InlineData(SelectedTimeSpan.MONTH, null, 8.0)]
        public void TotalsGetTheBasePriceOfTheirPeriodAndThePhasesSum(SelectedTimeSpan span, double? monthly, double basePrice)
        {
            State(tariff: monthly == null ? null : new Tariff(monthly, 0.3, null)).selectedTimeSpan = span;
            // The three phase totals sit only in the second series' extras, and they sum to 1 + 2
            // + 4 = 7.
            IList<ConsumptionSeries> series = new List<ConsumptionSeries> { new ConsumptionSeries(), new ConsumptionSeries { extras =
                new Dictionary<string, double> { ["totalConsumptionPhase1"] = 1, ["totalConsumptionPhase2"] = 2, ["totalConsumptionPhase3"] = 4 } } };

            var totals = DataProcessing.GetTotalEnergyAndCost(ref series, new DateTime(2024, 2, 10));

            Assert.Equal(basePrice, totals["basePrice"], 9);
            Assert.Equal(7, totals["totalConsumption"]);
            // The `tariffIsNull` key is present exactly when no tariff was given.
            Assert.Equal(monthly == null, totals.ContainsKey("tariffIsNull"));
        }

        // The container measured from 10 January to 20 March 2024 (local midnights); a period only touching an end is outside.
        [Theory]
        [InlineData(TimeRange.Scope.Day, "2024-03-18", 1, "2024-03-19")]
        [InlineData(TimeRange.Scope.Day, "2024-03-19", 1, "2024-03-19")]
        [InlineData(TimeRange.Scope.Day, "2024-01-10", -1, "2024-01-10")]
        [InlineData(TimeRange.Scope.Month, "2024-01-01", 2, "2024-03-01")]
        [InlineData(TimeRange.Scope.Month, "2024-01-01", -1, "2024-01-01")]
        [InlineData(TimeRange.Scope.Year, "2024-01-01", 1, "2024-01-01")]
        public void StepsStayWithinTheMeasurements(TimeRange.Scope scope, string from, int step, string expected)
        {
            // Sets the container's first and last measurements to those local midnights, which
            // become the bounds a step must respect.
            State(Ms(new DateTime(2024, 1, 10)), Ms(new DateTime(2024, 3, 20)));
            // Parses a day invariantly and returns the scope's whole period that contains its
            // local midnight.
            TimeRange Range(string day) => CalendarUtils.GetTimeRange(Ms(DateTime.Parse(day, CultureInfo.InvariantCulture)), scope);

            // A step that would leave the measured span returns the range it started from, as the
            // rows with the same start and result show.
            var moved = CalendarUtils.AddToScope(Range(from), scope, step);

            Assert.Equal((Range(expected).from, Range(expected).to), (moved.from, moved.to));
        }

        // The day's cost adds the base price and the consumption cost, each rounded, and prints the sum to their digits.
        [Fact]
        public void CostTotalIsPrintedToItsPartsDigits()
        {
            var state = State();
            (state.userGroup, state.showThreePhase) = (new SynonixUserGroup(), false);
            DayChartUtils.dayChartUtils = (DayChartUtils)RuntimeHelpers.GetUninitializedObject(typeof(DayChartUtils)); // no range tooltip
            var refs = LiveAndCostViewRefs.getInstance();
            // All nine refs point at one `TextView`, so `totalTV1.Text` holds whatever was set
            // last on any of them.
            refs.unitsButton = refs.costButton = refs.totalTV1 = refs.totalTV2 = refs.totalTV3 = refs.timeTV = refs.rSTV1 = refs.rSTV2 = refs.rSTV3 = new TextView(null);
            (refs.colorString, refs.currencyString) = ("#008739", "€");

            new StandardContainerViews().UpdateCostInfo(new Dictionary<string, double> { ["basePrice"] = 0.32, ["consumptionCost"] = 5.24 });

            // 0.32 + 5.24 prints as 5.56 with the two digits of its parts, followed by the
            // currency sign and a space.
            Assert.Equal("5.56 € ", refs.totalTV1.Text);
        }

        [Fact]
        public void LiveLoopPollsUntilPausedAndStartsAfreshAfterInvalidation()
        {
            TestServer.EnsureStarted();
            var state = State();
            (state.userId, state.password, state.apiToken, state.sleepTime) = (Uri.EscapeDataString("demo@demo.example"), "demo", "", 300);
            state.lastDataTS = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 60000;
            var url = URL + API_PATH + "getLast?containerId=1001";
            FetchData.GetAsync(url, _ => { }).Wait(); // logs in, so that each poll is quick
            int calls = 0;
            // Waits the given time, then returns the callback count.
            int After(int ms) { Thread.Sleep(ms); return Volatile.Read(ref calls); }
            // Waits up to 200 × 50 ms = 10 s for the count to reach `n`, then returns it whether
            // or not it did.
            int Until(int n) { for (int i = 0; i < 200 && Volatile.Read(ref calls) < n; i++) Thread.Sleep(50); return Volatile.Read(ref calls); }
            Action<JsonResponseMeasurements> count = _ => Interlocked.Increment(ref calls);
            var old = SynchronizationContext.Current;
            // The loop posts its work to the current context, so a pool-backed context is
            // installed here and restored in `finally`.
            SynchronizationContext.SetSynchronizationContext(new PoolContext());
            try
            {
                var loop = LiveCycleLoop.createNewCycle(url);
                loop.registerCallBack(count);
                Assert.True(Until(3) >= 3);
                Assert.Same(loop, LiveCycleLoop.createNewCycle(url)); // the same URL keeps the running loop, without its callbacks
                loop.registerCallBack(count);

                loop.pause();
                // The first 800 ms lets any poll already running finish; the count must then stay
                // the same across the next 800 ms.
                var paused = After(800);
                Assert.Equal(paused, After(800));
                loop.resume();
                Assert.True(Until(paused + 3) >= paused + 3);

                loop.invalidateLiveCycle();
                Assert.Null(LiveCycleLoop.getCurrentCycle());
                // `wait(-1)` must complete within 2 s after invalidation.
                Assert.True(loop.wait(-1).Wait(2000)); // a response later than the sleep time: no wait, not an endless one
                Assert.NotSame(loop, LiveCycleLoop.createNewCycle(url));
            }
            finally
            {
                // Stops any loop still running, so later tests do not inherit it.
                LiveCycleLoop.getCurrentCycle()?.invalidateLiveCycle();
                SynchronizationContext.SetSynchronizationContext(old);
            }
        }

        // Runs posted work on the thread pool with itself as the current context, as the UI thread's context does for the loop.
        sealed class PoolContext : SynchronizationContext
        {
            /// <summary>
            /// Sets itself as the pool thread's context while the callback runs, so work the
            /// callback posts comes back here, then clears it for the next user of the thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) =>
                ThreadPool.QueueUserWorkItem(_ => { SetSynchronizationContext(this); d(state); SetSynchronizationContext(null); });
        }
    }
}
