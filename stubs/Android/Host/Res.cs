// Stand-in for Android's resource system and layout inflater: the app's Resource ids, Resources/values, layout and menu XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Host
{
    internal static class ResTable
    {
        static readonly Dictionary<string, string> kinds = new Dictionary<string, string> {
            ["id"] = "Id", ["layout"] = "Layout", ["string"] = "String", ["color"] = "Color", ["dimen"] = "Dimension",
            ["menu"] = "Menu", ["drawable"] = "Drawable", ["attr"] = "Attribute", ["styleable"] = "Styleable",
            ["integer"] = "Integer", ["bool"] = "Boolean", ["array"] = "Array", ["style"] = "Style", ["mipmap"] = "Mipmap", ["font"] = "Font", ["raw"] = "Raw" };
        static Dictionary<(string, string), int> byName = new Dictionary<(string, string), int>();
        static Dictionary<(string, int), string> byId = new Dictionary<(string, int), string>();
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        /// <summary>
        /// Ids for "@+id/x" names that the app's Resource class lacks are handed out from here on
        /// first sight at run time, whereas aapt fixes every id at build time.
        /// </summary>
        static int nextId = 0x7f0f0000;
        public static string Dir;

        public static void Load(Assembly app, string resDir)
        {
            Dir = resDir;
            byName = new Dictionary<(string, string), int>(); byId = new Dictionary<(string, int), string>();
            values.Clear();
            var res = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            if (res != null) AddTable(res, "");
            AddTable(typeof(Android.Resource), "android:");
            // Only the unqualified values folder is read, so qualified folders such as
            // values-night or values-de never apply here, unlike Android, which picks them by
            // configuration.
            var vdir = Path.Combine(resDir, "values");
            if (Directory.Exists(vdir))
                foreach (var f in Directory.GetFiles(vdir, "*.xml"))
                    foreach (var e in XDocument.Load(f).Root.Elements())
                    {
                        var name = (string)e.Attribute("name"); if (name == null) continue;
                        var kind = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                        if (kind != null) values[kind + "/" + name] = Text(e);
                    }
        }

        static string Text(XElement e)
        {
            var s = string.Concat(e.Nodes().Select(n => n is XText t ? t.Value : n.ToString()));
            s = s.Trim();
            // Child markup such as <b> stays in the value as literal XML text, and runs of
            // whitespace are not collapsed, unlike Android, which turns tags into styling and
            // collapses whitespace outside quotes.
            if (s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\t", "\t");
        }

        static void AddTable(Type res, string prefix)
        {
            foreach (var kv in kinds)
            {
                var nt = res.GetNestedType(kv.Value); if (nt == null) continue;
                foreach (var f in nt.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (f.FieldType != typeof(int)) continue;
                    var v = (int)f.GetValue(null);
                    var name = prefix + (prefix == "" ? f.Name : Snake(f.Name));
                    byName[(kv.Key, name)] = v;
                    byName.TryAdd((kv.Key, name.ToLowerInvariant()), v);
                    byId.TryAdd((kv.Key, v), name);
                }
            }
        }

        // Xamarin's Android.Resource names are PascalCase (SimpleSpinnerItem); the XML names are snake_case.
        static string Snake(string n) => string.Concat(n.Select((c, i) => i > 0 && char.IsUpper(c) ? "_" + char.ToLowerInvariant(c) : char.ToLowerInvariant(c).ToString()));

        public static int Id(string kind, string name)
        {
            if (name == null) return 0;
            if (byName.TryGetValue((kind, name), out var v) || byName.TryGetValue((kind, name.ToLowerInvariant()), out v)) return v;
            return 0;
        }

        public static string Name(string kind, int id) => byId.TryGetValue((kind, id), out var n) ? n : null;

        // "@+id/x", "@id/x", "@android:id/x" -> id (new ids get a fresh number, as aapt would give)
        public static int RefId(string s)
        {
            if (s == null || !s.StartsWith("@")) return 0;
            var body = s.TrimStart('@', '+');
            var android = body.StartsWith("android:"); if (android) body = body.Substring(8);
            var slash = body.IndexOf('/'); if (slash < 0) return 0;
            var kind = body.Substring(0, slash); var name = (android ? "android:" : "") + body.Substring(slash + 1);
            var v = Id(kind, name);
            if (v == 0 && kind == "id") { v = nextId++; byName[(kind, name)] = v; byId[(kind, v)] = name; }
            return v;
        }

        public static string Value(string kind, int id)
        {
            var n = Name(kind, id);
            if (n == null) throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            return Value(kind, n);
        }

        public static string Value(string kind, string name)
        {
            if (!values.TryGetValue(kind + "/" + name, out var s)) throw new Android.Content.Res.Resources.NotFoundException(kind + "/" + name);
            return Resolve(s);
        }

        // resolves "@string/x", "@color/x", "@dimen/x" references to their values
        public static string Resolve(string s)
        {
            for (int n = 0; n < 10 && s != null && s.StartsWith("@") && !s.StartsWith("@+") && s.Contains('/'); n++)
            {
                var body = s.Substring(1); if (body.StartsWith("android:")) return s;
                var kind = body.Substring(0, body.IndexOf('/'));
                if (kind == "id" || kind == "layout" || kind == "drawable" || kind == "menu" || kind == "mipmap") return s;
                if (!values.TryGetValue(body, out var v)) return s;
                s = v;
            }
            return s;
        }

        public static float Dimension(string s)
        {
            s = Resolve(s)?.Trim();
            if (string.IsNullOrEmpty(s)) return 0;
            // Units always convert with the fixed DisplayMetrics.Phone metrics, not those of the
            // Context that asked, unlike Android's Resources, which use their own display metrics.
            var dm = DisplayMetrics.Phone;
            foreach (var (unit, f) in new[] { ("dip", dm.Density), ("dp", dm.Density), ("sp", dm.ScaledDensity), ("px", 1f), ("pt", dm.Xdpi / 72f), ("in", dm.Xdpi), ("mm", dm.Xdpi / 25.4f) })
                if (s.EndsWith(unit)) return float.Parse(s.Substring(0, s.Length - unit.Length), CultureInfo.InvariantCulture) * f;
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        public static int Color(string s)
        {
            s = Resolve(s);
            // A value that still does not start with '#' after resolving, such as an
            // "@android:color/x" reference, gives 0 here; Android would resolve it to a color.
            if (s == null || !s.StartsWith("#")) return 0;
            var h = s.Substring(1);
            if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
            var v = uint.Parse(h, NumberStyles.HexNumber);
            if (h.Length == 6) v |= 0xff000000;
            return unchecked((int)v);
        }

        /// <summary>
        /// A missing size counts as wrap_content (-2) here, whereas Android's inflater throws when
        /// layout_width or layout_height is missing.
        /// </summary>
        public static int LayoutSize(string s) =>
            s == null ? -2 : s == "match_parent" || s == "fill_parent" ? -1 : s == "wrap_content" ? -2 : (int)Dimension(s);

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        public static Type ViewType(string tag)
        {
            if (types.TryGetValue(tag, out var t)) return t;
            var mine = typeof(View).Assembly;
            if (!tag.Contains('.'))
                t = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(p => mine.GetType(p + tag)).FirstOrDefault(x => x != null);
            else
            {
                var all = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                    .Where(x => typeof(View).IsAssignableFrom(x)).ToList();
                t = all.FirstOrDefault(x => x.GetCustomAttribute<RegisterAttribute>(false)?.Name.Replace('/', '.').Replace('$', '.') == tag)
                    ?? all.FirstOrDefault(x => string.Equals(x.FullName.Replace('+', '.'), tag, StringComparison.OrdinalIgnoreCase));
            }
            if (t == null) throw new InflateException("Binary XML file: Error inflating class " + tag);
            return types[tag] = t;
        }

        public static View Create(string tag, Context ctx, IAttributeSet attrs)
        {
            var t = ViewType(tag);
            var c2 = t.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            try
            {
                // Android's inflater needs the (Context, IAttributeSet) constructor; this stub
                // also accepts a (Context) constructor and then applies the attributes itself
                // through ApplyViewAttrs.
                if (c2 != null) return (View)c2.Invoke(new object[] { ctx, attrs });
                var c1 = t.GetConstructor(new[] { typeof(Context) });
                if (c1 == null) throw new InflateException("Binary XML file: Error inflating class " + tag + " (no constructor)");
                var v = (View)c1.Invoke(new object[] { ctx });
                v.ApplyViewAttrs(attrs);
                return v;
            }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        public static XElement LoadXml(string kind, int id)
        {
            var name = Name(kind, id) ?? throw new Android.Content.Res.Resources.NotFoundException(kind + " #0x" + id.ToString("x"));
            var f = Path.Combine(Dir, kind, name + ".xml");
            if (!File.Exists(f) && Directory.Exists(Path.Combine(Dir, kind)))
                f = Directory.GetFiles(Path.Combine(Dir, kind), "*.xml").FirstOrDefault(x => string.Equals(Path.GetFileNameWithoutExtension(x), name, StringComparison.OrdinalIgnoreCase)) ?? f;
            if (!File.Exists(f)) throw new Android.Content.Res.Resources.NotFoundException(f);
            return XDocument.Load(f).Root;
        }

        public static View Inflate(Context ctx, int layout, ViewGroup root, bool attach)
        {
            if (layout >> 24 == 0x01) return Android.Resource.FrameworkLayout(ctx, layout, root, attach);
            var x = LoadXml("layout", layout);
            var v = Build(ctx, x, root);
            if (root != null && attach) { root.AddView(v); return root; }
            return v;
        }

        static View Build(Context ctx, XElement x, ViewGroup parent)
        {
            var attrs = new XmlAttributeSet(x);
            // Tags such as include, merge, fragment and requestFocus get no special handling and
            // are looked up as view classes, so ViewType throws for them, unlike Android's
            // inflater.
            var v = Create(x.Name.LocalName == "view" ? (string)x.Attribute("class") : x.Name.LocalName, ctx, attrs);
            if (parent != null) v.LayoutParameters = parent.GenerateLayoutParams(attrs);
            if (v is ViewGroup g) Children(ctx, x, g);
            v.OnFinishInflate();
            return v;
        }

        static void Children(Context ctx, XElement x, ViewGroup g)
        {
            foreach (var c in x.Elements()) g.AddView(Build(ctx, c, g));
        }
    }

    // The attributes of one XML element, as the inflater hands them to a view's (Context, IAttributeSet) constructor.
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        public readonly XElement X;
        public XmlAttributeSet(XElement x) { X = x; }
        public string Get(string localName) => X.Attributes().FirstOrDefault(a => a.Name.LocalName == localName)?.Value;
        public int AttributeCount => X.Attributes().Count();
        public string GetAttributeName(int index) => X.Attributes().ElementAt(index).Name.LocalName;
        public string GetAttributeValue(int index) => X.Attributes().ElementAt(index).Value;
        public string GetAttributeValue(string ns, string name) => X.Attributes().FirstOrDefault(a => a.Name.LocalName == name && (ns == null || a.Name.NamespaceName == ns))?.Value;
        public string GetText(string name) { var s = Get(name); return s == null ? null : ResTable.Resolve(s); }
    }
}
