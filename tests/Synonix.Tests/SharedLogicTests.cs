/*
 * Unit tests of the shared logic that need no device: delta decoding of a series, mapping of
 * server error reasons to exceptions, and the local day, month and year ranges around a time
 * stamp.
 */
using System;
using System.Collections.Generic;
using System.Net;
using com.synonix.shared;
using Xunit;

namespace Synonix.Tests
{
    public class SharedLogicTests
    {
        [Fact]
        public void ProcessSeriesSumsTheDeltas()
        {
            var series = new ConsumptionSeries
            {
                seriesKey = "k", type = "POWER",
                values = new List<Value>
                {
                    new Value { time = 1000, value = 500, reading = 7, cost = 0.5 },
                    new Value { time = 60000, value = -100, reading = 2, cost = 0.25 },
                    new Value { time = 60000, value = 300, reading = 1, cost = 0.25 },
                }
            };

            // Times and values are deltas: x runs 1000, 1000 + 60000 = 61000, 121000 and y runs
            // 500, 500 − 100 = 400, 400 + 300 = 700. Reading 7 + 2 + 1 = 10 and cost 0.5 + 0.25 +
            // 0.25 = 1.0 are summed the same way.
            var points = DataProcessing.ProcessSeries(series).valuesDecompressed;

            Assert.Equal(new long[] { 1000, 61000, 121000 }, new[] { points[0].x, points[1].x, points[2].x });
            Assert.Equal(new long[] { 500, 400, 700 }, new[] { points[0].y, points[1].y, points[2].y });
            Assert.Equal(10, points[2].reading);
            Assert.Equal(1.0, points[2].cost, 6);
        }

        [Theory]
        [InlineData("Invalid credentials", typeof(InvalidCredentialsException))]
        [InlineData("Invalid api token", typeof(InvalidApiTokenException))]
        [InlineData("Invalid permissions", typeof(InvalidPermissionsException))]
        [InlineData("Web Exception", typeof(WebException))]
        [InlineData("Something else", typeof(Exception))]
        public void ValidateMapsEachErrorReasonToItsException(string reason, Type expected)
        {
            var response = new JsonResponse { status = "error", reason = reason };

            // Record.Exception catches what Validate throws so its type can be checked; an unknown
            // reason yields the base Exception.
            var thrown = Record.Exception(() => response.Validate());

            // IsType demands the exact type, so a subclass of the expected exception would fail
            // here.
            Assert.IsType(expected, thrown);
            // A status of ok throws nothing.
            Assert.Null(Record.Exception(() => new JsonResponse { status = "ok" }.Validate()));
        }

        [Fact]
        public void TimeRangesAreLocalDayMonthAndYear()
        {
            var time = new DateTime(2024, 3, 17, 15, 30, 0, DateTimeKind.Local);
            long stamp = new DateTimeOffset(time).ToUnixTimeMilliseconds();
            // Gives local midnight of a date in Unix milliseconds, used to build the expected
            // bounds.
            long Local(int y, int m, int d) => new DateTimeOffset(new DateTime(y, m, d, 0, 0, 0, DateTimeKind.Local)).ToUnixTimeMilliseconds();

            var day = CalendarUtils.GetTimeRange(stamp, TimeRange.Scope.Day);
            var month = CalendarUtils.GetTimeRange(stamp, TimeRange.Scope.Month);
            var year = CalendarUtils.GetTimeRange(stamp, TimeRange.Scope.Year);

            // Each range starts at local midnight and ends at the start of the next day, month or
            // year; the Live scope has no range and gives null.
            Assert.Equal((Local(2024, 3, 17), Local(2024, 3, 18)), (day.from, day.to));
            Assert.Equal((Local(2024, 3, 1), Local(2024, 4, 1)), (month.from, month.to));
            Assert.Equal((Local(2024, 1, 1), Local(2025, 1, 1)), (year.from, year.to));
            Assert.Null(CalendarUtils.GetTimeRange(stamp, TimeRange.Scope.Live));
        }
    }
}
