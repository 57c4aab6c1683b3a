// Stand-in for the app's backend: serves GET /json/AppsJSONv3.<endpoint> computed from data.json (--data PATH or SYNONIX_SERVER_DATA).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var store = new Store(builder.Configuration["data"] ?? Environment.GetEnvironmentVariable("SYNONIX_SERVER_DATA")
                      ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
app.MapGet("/json/AppsJSONv3.{endpoint}", (string endpoint, HttpRequest req) =>
    Results.Content(JsonConvert.SerializeObject(store.Handle(endpoint, req.Query)), "application/json"));
app.MapGet("/state", () => Results.Content(store.State(), "application/json"));
app.Run();

class Data
{
    public List<string> apiKeys = new();
    public Dictionary<string, string> versions = new();
    public Dictionary<string, string> footer = new();
    public List<User> users = new();
    public List<Ctr> containers = new();
}

class User
{
    public string username, password;
    public bool analyticsEnabledAtUserGroupLevel = true, analyticsEnabledAtUserLevel = true;
    public List<string> containers = new();
    public JArray alerts = new();
}

record Reg(string platform, string deviceToken, string deviceId, string applicationId);

class Store(string path)
{
    Data data;
    DateTime stamp;
    readonly Dictionary<string, string> tokens = new();
    readonly Dictionary<string, List<Reg>> registrations = new();
    readonly Dictionary<string, bool> analytics = new();

    // The data file is read again whenever it changes, so tests can edit versions or containers.
    Data D
    {
        get
        {
            lock (this)
            {
                var t = File.GetLastWriteTimeUtc(path);
                if (data == null || t != stamp)
                    try { data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(path)); stamp = t; }
                    catch (Exception) when (data != null) { } // half-written: keep the last good data
                return data;
            }
        }
    }

    public string State() { lock (this) return JsonConvert.SerializeObject(new { registrations, analytics }); }

    static object Err(string reason) => new { status = "error", reason };
    static object Ok(object result = null) => new { status = "ok", result };

    public object Handle(string ep, IQueryCollection q)
    {
        string Q(string k) => q.TryGetValue(k, out var v) ? v.ToString() : null;
        long L(string k, long def) => long.TryParse(Q(k), out var x) ? x : def;
        var d = D;
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        if (ep == "login")
        {
            var u = d.users.FirstOrDefault(x => x.username == Q("username") && x.password == Q("password"));
            if (u == null || !d.apiKeys.Contains(Q("apiKey"))) return Err("Invalid credentials");
            var token = Guid.NewGuid().ToString("N");
            lock (this)
            {
                tokens[token] = u.username;
                return Ok(new { apiToken = token, u.analyticsEnabledAtUserGroupLevel,
                    analyticsEnabledAtUserLevel = analytics.GetValueOrDefault(u.username, u.analyticsEnabledAtUserLevel) });
            }
        }
        // Asked before login (with an empty token), so it needs none.
        if (ep == "getAvailableUpdate") return Ok(UpdateMode(d.versions.GetValueOrDefault(Q("applicationId") ?? ""), Q("version")));
        string name;
        lock (this) tokens.TryGetValue(Q("apiToken") ?? "", out name);
        var user = d.users.FirstOrDefault(x => x.username == name);
        if (user == null) return Err("Invalid api token");
        switch (ep)
        {
            case "getContainers": return Ok(user.containers.Select(id => d.containers.First(c => c.id == id).Json(now)));
            case "getAlerts": return Ok(user.alerts);
            case "getFooterElements": return Ok(d.footer);
            case "setAnalyticsPreference":
                if (!bool.TryParse(Q("enableTracking"), out var on)) return Err("Missing enableTracking");
                lock (this) analytics[name] = on;
                return Ok();
            case "registerDevice":
            case "deregisterDevice":
                lock (this)
                {
                    var regs = registrations.TryGetValue(name, out var l) ? l : registrations[name] = new();
                    regs.RemoveAll(r => r.deviceId == Q("deviceId"));
                    if (ep == "registerDevice") regs.Add(new Reg(Q("platform"), Q("deviceToken"), Q("deviceId"), Q("applicationId")));
                }
                return Ok();
        }
        var c = user.containers.Contains(Q("containerId") ?? "") ? d.containers.FirstOrDefault(x => x.id == Q("containerId")) : null;
        string mode = ep.Contains("ThreePhase") ? "three" : ep.Contains("Disaggregated") ? "disagg" : "normal";
        if (!new[] { "getContainer", "getPower", "getThreePhasePower", "getDisaggregatedPower", "getLast", "getThreePhaseLast", "getConsumption",
                     "getThreePhaseConsumption", "getDisaggregatedEnergy", "getActivities" }.Contains(ep)) return Err("Unknown endpoint " + ep);
        if (c == null) return Err("Invalid permissions");
        return ep switch
        {
            "getContainer" => Ok(c.Json(now)),
            "getLast" or "getThreePhaseLast" => Ok(c.Power(mode, Math.Max(L("since", now), now - 86400000) + 1, now + 1, c.measurementInterval, now, last: true)),
            "getConsumption" or "getThreePhaseConsumption" or "getDisaggregatedEnergy" =>
                Ok(c.Energy(mode, L("from", 0), L("to", 0), Q("frequency") == "MONTHLY", now)),
            "getActivities" => Ok(c.Activities(L("from", 0), L("to", 0), now)),
            _ => Ok(c.Power(mode, L("from", 0), L("to", 0), L("interval", c.measurementInterval), now)),
        };
    }

    static string UpdateMode(string current, string version)
    {
        if (current == null || version == null) return "NONE";
        int[] P(string v) => v.Split('.').Select(x => int.TryParse(x, out var n) ? n : 0).Concat(new[] { 0, 0 }).Take(2).ToArray();
        int[] c = P(current), a = P(version);
        return a[0] < c[0] ? "MAJOR" : a[0] == c[0] && a[1] < c[1] ? "MINOR" : "NONE";
    }
}

class Appl
{
    public string label, name;
    public double watts;
    public int[] days;
    public List<Run> runs;
}

record Run(string at, int minutes, double watts) { public readonly double start = TimeSpan.Parse(at).TotalMinutes; }

record Def(string seriesType, string seriesKey, string type, Func<long, double> val, Func<long, double> cost,
           Func<long, double> reward = null, Func<long, double> rate = null);

class V
{
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public long time, value, reading;
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] public double cost, selfConsumptionReward;
}

class Ctr
{
    public string id, description, solution, measurementType = "ELECTRICITY", producerType = "NONE", loadProfileType = "SLP";
    public double monthlyBasePrice, feedInPerkWh, producerPricePerkWh, selfConsumptionRewardPerkWh, energyPerUnit;
    public double? pricePerkWh, secondaryPricePerkWh;
    public long measurementInterval = 5000;
    public int firstMeasurementDaysAgo = 120;
    public bool offline, hasThreePhase, disaggregationEnabled;
    public double[] phases = { 0.4, 0.35, 0.25 }, consumption, production;
    public int[] tariff2Hours = { 22, 6 };
    public List<Appl> appliances = new();

    static readonly Dictionary<string, string> Colors = new()
    {
        ["CONSUMPTION"] = "#008739", ["OWN_CONSUMPTION"] = "#FFD700", ["FEED"] = "#FF8C00", ["PRODUCTION"] = "#FF8C00",
        ["CONSUMPTION_PHASE1"] = "#C0392B", ["CONSUMPTION_PHASE2"] = "#27AE60", ["CONSUMPTION_PHASE3"] = "#2980B9",
        ["CONSUMPTION_COLLECTIVE"] = "#CC232A", ["CONSUMPTION_FROM_PRODUCER"] = "#008739", ["CONSUMPTION_TARIFF2"] = "#086FA7",
        ["CONSUMPTION_DEVICE_BASE_LOAD"] = "#757575", ["CONSUMPTION_DEVICE_DISHWASHER"] = "#EF9FFD", ["CONSUMPTION_DEVICE_OVEN"] = "#E91E63",
        ["CONSUMPTION_DEVICE_REFRIGERATOR"] = "#0288D1", ["CONSUMPTION_DEVICE_UNKNOWN"] = "#000000",
        ["CONSUMPTION_DEVICE_WATER_HEATER"] = "#F57F17", ["CONSUMPTION_DEVICE_WASHING_MACHINE"] = "#4DD0E1",
    };

    static readonly System.Collections.Concurrent.ConcurrentDictionary<long, long> Offsets = new();
    // Local wall time in ms since 1970, with the zone's offset looked up once per hour.
    static long LocalMs(long t) => t + Offsets.GetOrAdd(Math.DivRem(t, 3600000, out _), h =>
        (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.UnixEpoch.AddMilliseconds(h * 3600000)).TotalMilliseconds);
    static DateTime Loc(long t) => DateTime.UnixEpoch.AddMilliseconds(LocalMs(t));
    static long Ms(DateTime local) =>
        (long)(TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), TimeZoneInfo.Local) - DateTime.UnixEpoch).TotalMilliseconds;
    // An offline meter stopped sending two days ago: no data after that.
    long Upto(long now) => offline ? now - 2 * 86400000 : now;
    long First(long now) => Ms(Loc(now).Date.AddDays(-firstMeasurementDaysAgo));

    public object Json(long now)
    {
        now = Upto(now);
        long last = now / measurementInterval * measurementInterval;
        return new
        {
            id, description, firstMeasurementTime = First(now), lastMeasurementTime = last, liveCycleStartTime = last - measurementInterval,
            measurementInterval, loadProfileType, producerType, measurementType, offline, solution, hasThreePhase, disaggregationEnabled,
            disaggregationDataAvailable = disaggregationEnabled && appliances.Count > 0, tariff_monthlyBasePrice = monthlyBasePrice,
            tariff_pricePerkWh = pricePerkWh, tariff_secondaryPricePerkWh = secondaryPricePerkWh,
        };
    }

    // Daily load profile (W, or l/h for gas and water) at the local time of day, interpolated, with a deterministic
    // day-to-day and minute-to-minute wiggle; the result is in kW (or m³/h).
    static double Prof(double[] p, long t, int seed)
    {
        if (p == null || p.Length == 0) return 0;
        long l = LocalMs(t), day = Math.DivRem(l, 86400000, out long ms);
        double h = ms / 86400000.0 * p.Length, f = h - Math.Floor(h);
        int i = (int)h;
        double v = p[i % p.Length] * (1 - f) + p[(i + 1) % p.Length] * f;
        return v * (1 + 0.12 * Math.Sin(day * 2.1 + seed)) * (1 + 0.05 * Math.Sin(t / 47000.0 + seed) + 0.03 * Math.Sin(t / 331000.0 + 2 * seed)) / 1000;
    }

    static double RunPower(Appl a, long t)
    {
        if (a.runs == null) return 0;
        long day = Math.DivRem(LocalMs(t), 86400000, out long ms);
        if (a.days != null && !a.days.Contains((int)((day + 4) % 7))) return 0;
        double m = ms / 60000.0, w = 0;
        foreach (var r in a.runs) if (m >= r.start && m < r.start + r.minutes) w += r.watts;
        return w / 1000;
    }

    double Base(long t) => Prof(consumption, t, 1);
    double House(long t) => Base(t) + appliances.Sum(a => RunPower(a, t));
    double Pv(long t) => Prof(production, t, 2);

    // An appliance's power: its runs, or its constant watts taken from the base load in list order; UNKNOWN gets the rest.
    double Dev(Appl a, long t)
    {
        if (a.runs != null) return RunPower(a, t);
        double rest = Base(t);
        foreach (var b in appliances.Where(b => b.runs == null && b.label != "UNKNOWN"))
        {
            var v = Math.Min(b.watts / 1000, rest);
            if (b == a) return v;
            rest -= v;
        }
        return a.label == "UNKNOWN" ? rest : 0;
    }

    // The series of a response and the extras summed from them, per solution; "three" splits by phase, "disagg" by appliance.
    (List<Def>, List<(string, Func<long, double>)>) Model(string mode)
    {
        double p = pricePerkWh ?? 0, p2 = secondaryPricePerkWh ?? 0, e = energyPerUnit, fi = feedInPerkWh;
        var S = new List<Def>();
        var X = new List<(string, Func<long, double>)>();
        Func<long, double> H = solution == "PRODUCTION" ? Pv : House; // a producer's phases carry its production
        if (mode == "three")
            for (int i = 0; i < 3; i++)
            {
                double s = phases[i];
                S.Add(new($"CONSUMPTION_PHASE{i + 1}", $"Phase {i + 1}", "POWER", t => H(t) * s, t => H(t) * s * p));
                X.Add(($"totalConsumptionPhase{i + 1}", S[i].val));
                X.Add(($"totalCostPhase{i + 1}", S[i].cost));
            }
        else if (mode == "disagg")
        {
            foreach (var a in appliances)
                S.Add(new("CONSUMPTION_DEVICE_" + a.label, a.label == "UNKNOWN" ? "" : a.name, "POWER", t => Dev(a, t), t => Dev(a, t) * p));
            X.Add(("totalConsumption", H));
            X.Add(("consumptionCost", t => H(t) * p));
        }
        else switch (solution)
        {
            case "STANDARD_GAS":
            case "STANDARD_WATER":
                bool water = measurementType == "WATER";
                Func<long, double> cost = water ? t => H(t) * p : t => H(t) * e * p;
                S.Add(new("CONSUMPTION", "Bezug", "VOLUME_FLOW", H, cost));
                S.Add(new("CONSUMPTION", "Bezug", "POWER", t => H(t) * e, cost));
                X.Add((water ? "totalWaterConsumption" : "totalGasConsumption", H));
                X.Add(("totalConsumption", S[1].val));
                X.Add(("consumptionCost", cost));
                break;
            case "PRODUCTION_CONSUMPTION":
            {
                Func<long, double> own = t => Math.Min(H(t), Pv(t)), grid = t => H(t) - own(t), feed = t => Pv(t) - own(t);
                S.Add(new("CONSUMPTION", "Bezug", "POWER", H, t => grid(t) * p));
                S.Add(new("FEED", "Sonne", "POWER", Pv, t => feed(t) * fi, t => own(t) * selfConsumptionRewardPerkWh));
                S.Add(new("OWN_CONSUMPTION", "Eigenverbrauch", "POWER", own, t => own(t) * p));
                X.AddRange(new (string, Func<long, double>)[] { ("totalConsumption", grid), ("totalFeed", feed), ("totalSelfConsumption", own),
                    ("consumptionCost", t => grid(t) * p), ("feedReward", t => feed(t) * fi),
                    ("selfConsumptionReward", t => own(t) * selfConsumptionRewardPerkWh), ("savings", t => own(t) * p) });
                break;
            }
            case "BIDIRECTIONAL":
            {
                Func<long, double> imp = t => Math.Max(H(t) - Pv(t), 0), exp = t => Math.Max(Pv(t) - H(t), 0);
                S.Add(new("CONSUMPTION", "Bezug", "POWER", imp, t => imp(t) * p));
                S.Add(new("FEED", "Einspeisung", "POWER", t => -exp(t), t => exp(t) * fi));
                X.AddRange(new (string, Func<long, double>)[] { ("totalConsumption", imp), ("totalFeed", exp),
                    ("consumptionCost", t => imp(t) * p), ("feedReward", t => exp(t) * fi) });
                break;
            }
            case "TWO_TARIFF":
            {
                Func<long, bool> second = t => { var h = LocalMs(t) / 3600000 % 24; return tariff2Hours[0] > tariff2Hours[1] ? h >= tariff2Hours[0] || h < tariff2Hours[1] : h >= tariff2Hours[0] && h < tariff2Hours[1]; };
                Func<long, double> main = t => second(t) ? 0 : H(t), sec = t => second(t) ? H(t) : 0;
                S.Add(new("CONSUMPTION", "Haupttarif", "POWER", main, t => main(t) * p));
                S.Add(new("CONSUMPTION_TARIFF2", "Nebentarif", "POWER", sec, t => sec(t) * p2));
                X.AddRange(new (string, Func<long, double>)[] { ("totalMainConsumption", main), ("totalSecondaryConsumption", sec),
                    ("consumptionCostMain", S[0].cost), ("consumptionCostSecondary", S[1].cost) });
                break;
            }
            case "PRODUCTION":
                S.Add(new("PRODUCTION", producerType == "WATER_TURBINE" ? "Wasserkraft" : "Sonne", "POWER", Pv, t => Pv(t) * fi));
                X.Add(("totalFeed", Pv));
                X.Add(("feedReward", S[0].cost));
                break;
            case "MICROGRID_CONSUMER":
            {
                Func<long, double> prod = t => Math.Min(H(t), Pv(t)), grid = t => H(t) - prod(t), pp = t => prod(t) * producerPricePerkWh;
                S.Add(new("CONSUMPTION_COLLECTIVE", "Bezug", "POWER", H, t => grid(t) * p + pp(t)));
                // producersCostPerKWh: the producers' price weighted by their share of the draw, as the live price expects.
                S.Add(new("CONSUMPTION_FROM_PRODUCER", "Sonne", "POWER", prod, pp, null, t => H(t) > 0 ? prod(t) / H(t) * producerPricePerkWh : 0));
                X.AddRange(new (string, Func<long, double>)[] { ("totalConsumptionFromProducers", prod), ("totalConsumptionFromGrid", grid),
                    ("consumptionCost", t => grid(t) * p), ("consumptionCostFromProducers", pp) });
                break;
            }
            default:
                S.Add(new("CONSUMPTION", "Bezug", "POWER", H, t => H(t) * p));
                X.Add(("totalConsumption", H));
                X.Add(("consumptionCost", S[0].cost));
                break;
        }
        return (S, X);
    }

    // Midpoint sum over [a, b) on the fixed grid of 2-minute cells, finer than the profiles' wiggle (a cell cut by a or b
    // taken at its part's midpoint), so a total only grows as b moves on and matches the readings: kW gives kWh, €/h gives €, m³/h gives m³.
    static double Integrate(Func<long, double> f, long a, long b)
    {
        if (f == null) return 0;
        const long step = 120000;
        double s = 0;
        for (long c = a, e; c < b; c = e)
        {
            e = Math.Min((c / step + 1) * step, b);
            s += f((c + e) / 2) * (e - c);
        }
        return s / 3.6e6;
    }

    // Delta encoding as DataProcessing.ProcessSeries decodes it: the first entry absolute, each later one the difference
    // from the running sum of the entries before it.
    static List<V> Encode(IEnumerable<(long t, long v, long r, double c, double s)> pts)
    {
        var res = new List<V>();
        var acc = new V();
        foreach (var p in pts)
        {
            var d = new V { time = p.t - acc.time, value = p.v - acc.value, reading = p.r - acc.reading, cost = p.c - acc.cost, selfConsumptionReward = p.s - acc.selfConsumptionReward };
            acc.time += d.time; acc.value += d.value; acc.reading += d.reading; acc.cost += d.cost; acc.selfConsumptionReward += d.selfConsumptionReward;
            res.Add(d);
        }
        return res;
    }

    static object Series(Def d, string type, List<V> values, double total, double cost, Dictionary<string, double> extras, double[] rates) => new
    {
        d.seriesKey, d.seriesType, type, color = Colors.GetValueOrDefault(d.seriesType, "#008739"), values, total, cost, extras, producersCostPerKWh = rates,
    };

    // Readings at the interval's multiples in [from, to), none before the first measurement or after now; POWER in mW, VOLUME_FLOW in l/h.
    // last: a window without readings (none new yet, or an offline meter) gives no result at all, as the app expects of getLast.
    public List<object> Power(string mode, long from, long to, long interval, long now, bool last = false)
    {
        now = Upto(now);
        var (defs, extras) = Model(mode);
        long a = Math.Max(from, First(now)), b = Math.Min(to, now + 1);
        interval = Math.Max(Math.Max(interval, 1), (b - a) / 20000 + 1);
        var ts = new List<long>();
        for (long t = (a + interval - 1) / interval * interval; t < b; t += interval) ts.Add(t);
        if (last && ts.Count == 0) return null;
        var ex = extras.ToDictionary(x => x.Item1, x => Integrate(x.Item2, a, Math.Min(to, now)));
        return defs.Select(d => Series(d, d.type, Encode(ts.Select(t => (t, (long)Math.Round(d.val(t) * (d.type == "POWER" ? 1e6 : 1e3)), 0L, 0.0, 0.0))),
            Integrate(d.val, a, Math.Min(to, now)), Integrate(d.cost, a, Math.Min(to, now)), ex, d.rate == null ? null : ts.Select(d.rate).ToArray())).ToList();
    }

    // Energy per local day or month in [from, to), summed from the profiles: ENERGY in 1e-10 kWh, VOLUME in l, reading in Wh or l.
    public List<object> Energy(string mode, long from, long to, bool monthly, long now)
    {
        now = Upto(now);
        var (defs, extras) = Model(mode);
        long first = First(now);
        var buckets = new List<(long s, long a, long b)>();
        // Every day or month from the range's start (zero before the first measurement): the charts take item i as category i.
        var l = Loc(to > first ? from : first);
        for (var cur = monthly ? new DateTime(l.Year, l.Month, 1) : l.Date; Ms(cur) < to && Ms(cur) < now; cur = monthly ? cur.AddMonths(1) : cur.AddDays(1))
        {
            long s = Ms(cur), a = Math.Max(Math.Max(s, from), first), b = Math.Min(Math.Min(Ms(monthly ? cur.AddMonths(1) : cur.AddDays(1)), to), now);
            buckets.Add((s, a, Math.Max(a, b)));
        }
        var ex = extras.ToDictionary(x => x.Item1, x => buckets.Sum(k => Integrate(x.Item2, k.a, k.b)));
        return defs.Select(d =>
        {
            bool vol = d.type == "VOLUME_FLOW";
            double reading = buckets.Count == 0 ? 0 : Integrate(d.val, first, buckets[0].a);
            var pts = buckets.Select(k =>
            {
                double e = Integrate(d.val, k.a, k.b);
                reading += e;
                return (k.s, (long)Math.Round(e * (vol ? 1e3 : 1e10)), (long)Math.Round(reading * 1e3), Integrate(d.cost, k.a, k.b), Integrate(d.reward, k.a, k.b));
            }).ToList();
            return Series(d, vol ? "VOLUME" : "ENERGY", Encode(pts), buckets.Sum(k => Integrate(d.val, k.a, k.b)), pts.Sum(x => x.Item4), ex,
                d.rate == null ? null : buckets.Select(k => d.rate(k.s)).ToArray());
        }).ToList();
    }

    // Appliance runs that began in [from, to) and ended by now.
    public List<object> Activities(long from, long to, long now)
    {
        now = Upto(now);
        var res = new List<(long begin, object act)>();
        long first = First(now);
        for (var day = Loc(Math.Max(from, first)).Date; Ms(day) < to && Ms(day) < now; day = day.AddDays(1))
            for (int i = 0; i < appliances.Count; i++)
            {
                var ap = appliances[i];
                var spans = ap.runs == null || ap.days != null && !ap.days.Contains((int)day.DayOfWeek) ? new()
                    : ap.runs.Select(r => (Ms(day.AddMinutes(r.start)), Ms(day.AddMinutes(r.start + r.minutes))))
                        .Where(s => s.Item1 >= Math.Max(from, first) && s.Item1 < to && s.Item2 <= now).ToList();
                int n = 0;
                foreach (var (b, e) in spans.Where(s => s.Item2 > s.Item1))
                    res.Add((b, new
                    {
                        activityId = Ms(day) / 1000 * 100 + i * 10 + n++, beginTime = b, deviceId = (long)i + 1, deviceName = ap.name, deviceType = ap.label,
                        endTime = e, energy = (long)Math.Round(Integrate(t => Dev(ap, t), b, e) * 1e10),
                    }));
            }
        return res.OrderBy(x => x.begin).Select(x => x.act).ToList();
    }
}
