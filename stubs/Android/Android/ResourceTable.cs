// Stand-in for the Android resource system: maps the app's R constants (its Resource class,
// found by reflection) to names, reads res/values/*.xml and finds the layout and menu XML files
// (those for a tablet first when the device is one).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace AndroidStandIn
{
    public class ResourceTable
    {
        // C# nested class of Resource -> Android resource type
        static readonly Dictionary<string, string> Kinds = new Dictionary<string, string>
        {
            { "Id", "id" }, { "Layout", "layout" }, { "String", "string" }, { "Boolean", "bool" },
            { "Color", "color" }, { "Dimension", "dimen" }, { "Drawable", "drawable" }, { "Style", "style" },
            { "Array", "array" }, { "Plurals", "plurals" }, { "Integer", "integer" }, { "Mipmap", "mipmap" },
            { "Animation", "anim" }, { "Attribute", "attr" }, { "Menu", "menu" }, { "Interpolator", "interpolator" },
            { "Font", "font" }, { "Xml", "xml" }, { "Raw", "raw" }, { "Animator", "animator" },
        };

        static readonly Dictionary<int, string> FrameworkValues = new Dictionary<int, string>
        {
            { 17039360, "Cancel" }, { 17039370, "OK" }, { 17170443, "#FFFFFFFF" }, { 17170445, "#00000000" },
        };

        readonly Dictionary<int, (string Kind, string Name)> _byValue = new Dictionary<int, (string, string)>();
        readonly Dictionary<string, Dictionary<string, int>> _byName = new Dictionary<string, Dictionary<string, int>>();
        readonly Dictionary<string, XElement> _values = new Dictionary<string, XElement>();
        readonly Dictionary<string, Dictionary<string, string>> _files = new Dictionary<string, Dictionary<string, string>>();
        readonly Dictionary<string, int> _extraIds = new Dictionary<string, int>();
        int _nextExtraId = 0x7e000000;

        public string ResDir { get; }
        public string AssetsDir { get; }

        public ResourceTable(Assembly app, string appDir)
        {
            ResDir = Path.Combine(appDir, "Resources");
            AssetsDir = Path.Combine(appDir, "Assets");
            Type resource = null;
            try
            {
                resource = app.GetTypes().Where(t => t.Name == "Resource" && t.GetNestedTypes().Length > 0)
                    .OrderBy(t => t.Namespace != null && t.Namespace.EndsWith(".Droid") ? 0 : 1).FirstOrDefault();
            }
            catch (ReflectionTypeLoadException)
            {
            }
            if (resource != null)
            {
                foreach (var nested in resource.GetNestedTypes())
                {
                    var kind = Kinds.TryGetValue(nested.Name, out var k) ? k : nested.Name.ToLowerInvariant();
                    var names = new Dictionary<string, int>();
                    _byName[kind] = names;
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (field.FieldType != typeof(int))
                        {
                            continue;
                        }
                        var value = field.IsLiteral ? (int)field.GetRawConstantValue() : (int)field.GetValue(null);
                        names[field.Name] = value;
                        if (kind != "styleable")
                        {
                            _byValue[value] = (kind, field.Name);
                        }
                    }
                }
            }
            // Only the unqualified values folder is read, so values in folders such as
            // values-sw600dp or values-v21 never apply, while Android picks them by device
            // configuration.
            var valuesDir = Path.Combine(ResDir, "values");
            if (Directory.Exists(valuesDir))
            {
                foreach (var file in Directory.GetFiles(valuesDir, "*.xml"))
                {
                    foreach (var element in XDocument.Load(file).Root.Elements())
                    {
                        var name = (string)element.Attribute("name");
                        var kind = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                        if (name == null || kind == null)
                        {
                            continue;
                        }
                        if (kind.EndsWith("-array"))
                        {
                            kind = "array";
                        }
                        _values[kind + "/" + name] = element;
                    }
                }
            }
            if (Directory.Exists(ResDir))
            {
                // As Android picks by qualifier: a tablet (BRIROLIN_DEVICE=tablet) takes a file in a
                // "-sw600dp" folder before the plain one; a phone (the default) never does.
                var tablet = Environment.GetEnvironmentVariable("BRIROLIN_DEVICE") == "tablet";
                // Other qualifiers are not matched: each folder is filed under the part before its
                // first dash, and the first file found for a name wins, while Android chooses by
                // configuration.
                foreach (var dir in Directory.GetDirectories(ResDir).Where(d => tablet || !d.EndsWith("-sw600dp")).OrderBy(d => d.EndsWith("-sw600dp") ? 0 : 1))
                {
                    var folder = Path.GetFileName(dir).Split('-')[0];
                    if (!_files.TryGetValue(folder, out var map))
                    {
                        _files[folder] = map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    }
                    foreach (var file in Directory.GetFiles(dir))
                    {
                        map.TryAdd(Path.GetFileNameWithoutExtension(file), file);
                    }
                }
            }
        }

        public string NameOf(int id)
        {
            if (_byValue.TryGetValue(id, out var entry))
            {
                return entry.Name;
            }
            return _extraIds.FirstOrDefault(p => p.Value == id).Key;
        }

        public string KindOf(int id)
        {
            return _byValue.TryGetValue(id, out var entry) ? entry.Kind : null;
        }

        public int IdOf(string kind, string name)
        {
            if (_byName.TryGetValue(kind, out var names))
            {
                if (names.TryGetValue(name, out var value))
                {
                    return value;
                }
                foreach (var pair in names)
                {
                    if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return pair.Value;
                    }
                }
            }
            return 0;
        }

        /// <summary>Id for "@+id/name": the app's constant, or a new one when R lacks the name.</summary>
        public int ViewId(string name)
        {
            var id = IdOf("id", name);
            if (id != 0)
            {
                return id;
            }
            if (!_extraIds.TryGetValue(name, out id))
            {
                _extraIds[name] = id = _nextExtraId++;
            }
            return id;
        }

        public string FileOf(int id)
        {
            if (!_byValue.TryGetValue(id, out var entry))
            {
                return null;
            }
            return FileOf(entry.Kind, entry.Name);
        }

        public string FileOf(string kind, string name)
        {
            if (_files.TryGetValue(kind, out var map) && map.TryGetValue(name, out var path))
            {
                return path;
            }
            return null;
        }

        public XElement Value(int id, string kind = null)
        {
            if (!_byValue.TryGetValue(id, out var entry))
            {
                return null;
            }
            return Value(kind ?? entry.Kind, entry.Name);
        }

        XElement Value(string kind, string name)
        {
            if (_values.TryGetValue(kind + "/" + name, out var element))
            {
                return element;
            }
            return _values.FirstOrDefault(p => string.Equals(p.Key, kind + "/" + name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        public string GetString(int id)
        {
            if (FrameworkValues.TryGetValue(id, out var text))
            {
                return text;
            }
            var element = Value(id);
            if (element == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
            }
            // Text that is itself an @string reference is returned as written; Android follows
            // such an alias.
            return Text(element);
        }

        public string[] GetStringArray(int id)
        {
            var element = Value(id, "array");
            if (element == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Array resource ID #0x" + id.ToString("x"));
            }
            // Items are not resolved, so @string/name stays literal, unlike Android's
            // getStringArray.
            return element.Elements("item").Select(Text).ToArray();
        }

        public string GetQuantityString(int id, int quantity, object[] args)
        {
            var element = Value(id, "plurals");
            if (element == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Plurals resource ID #0x" + id.ToString("x"));
            }
            var items = element.Elements("item").ToList();
            // Only an exact 0 or 1 picks zero or one; Android uses the locale's plural rules,
            // under which English gives other for 0.
            var wanted = quantity == 0 ? "zero" : quantity == 1 ? "one" : "other";
            var item = items.FirstOrDefault(i => (string)i.Attribute("quantity") == wanted)
                ?? items.FirstOrDefault(i => (string)i.Attribute("quantity") == "other") ?? items.First();
            return Format(Text(item), args);
        }

        /// <summary>A raw value of bool, color, dimen or integer resources, with references followed.</summary>
        public string Raw(int id)
        {
            if (FrameworkValues.TryGetValue(id, out var text))
            {
                return text;
            }
            var element = Value(id);
            if (element == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            }
            return Resolve(element.Value.Trim());
        }

        /// <summary>Follows "@kind/name" references to their value text.</summary>
        public string Resolve(string raw)
        {
            for (var depth = 0; raw != null && raw.StartsWith("@") && depth < 8; depth++)
            {
                var match = Regex.Match(raw, @"^@\+?(android:)?(\w+)/(\w+)$");
                if (!match.Success)
                {
                    return raw;
                }
                if (match.Groups[1].Success)
                {
                    // Of framework references only white and transparent resolve; others come back
                    // as their reference text, where Android resolves them.
                    return match.Groups[3].Value == "white" ? "#FFFFFFFF" : match.Groups[3].Value == "transparent" ? "#00000000" : raw;
                }
                var element = Value(match.Groups[2].Value, match.Groups[3].Value);
                if (element == null)
                {
                    return raw;
                }
                raw = match.Groups[2].Value == "string" ? Text(element) : element.Value.Trim();
            }
            return raw;
        }

        public static int ParseColor(string text)
        {
            if (string.IsNullOrEmpty(text) || text[0] != '#')
            {
                return 0;
            }
            var hex = text.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            var value = uint.Parse(hex, NumberStyles.HexNumber);
            return (int)(hex.Length == 6 ? 0xFF000000 | value : value);
        }

        public static float ParseDimension(string text)
        {
            var match = Regex.Match(text ?? "", @"^(-?[\d.]+)");
            // The unit is dropped, so 16dp and 16sp both give 16, while Android's getDimension
            // scales by display density.
            return match.Success ? float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>The text of a string element, with Android's escapes undone.</summary>
        public static string Text(XElement element)
        {
            var text = element.Value.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                text = text.Substring(1, text.Length - 2);
            }
            var sb = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                    sb.Append(text[i] == 'n' ? '\n' : text[i] == 't' ? '\t' : text[i]);
                }
                else
                {
                    sb.Append(text[i]);
                }
            }
            return sb.ToString();
        }

        /// <summary>Java's String.format for the %s, %d and %f forms strings use.</summary>
        public static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                // With no arguments the text is returned unchanged, so %% stays doubled, whereas
                // Java's String.format gives % even then.
                return format;
            }
            var next = 0;
            return Regex.Replace(format, @"%(?:(\d+)\$)?(\.\d+)?([sdf%])", m =>
            {
                if (m.Groups[3].Value == "%")
                {
                    return "%";
                }
                var index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                var arg = index < args.Length ? args[index] : null;
                if (arg is Java.Lang.Object jobject && jobject.Value != null)
                {
                    arg = jobject.Value;
                }
                if (m.Groups[3].Value == "f" && arg != null)
                {
                    var digits = m.Groups[2].Success ? m.Groups[2].Value.Substring(1) : "6";
                    return Convert.ToDouble(arg).ToString("F" + digits, CultureInfo.InvariantCulture);
                }
                // An index past the arguments gives an empty string; Java throws
                // MissingFormatArgumentException.
                return Convert.ToString(arg, CultureInfo.InvariantCulture);
            });
        }
    }
}
