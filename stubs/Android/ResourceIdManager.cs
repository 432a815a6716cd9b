// Stand-in for Xamarin.Android's resource lookup (no Android workload here): names <-> ids from the generated Resource class, values from Resources/values/*.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics;
using Android.Views;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // The namespace of the android: attributes in the manifest and the resource files.
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly object Gate = new object();
        static Dictionary<string, Dictionary<string, int>> ids;
        static Dictionary<int, (string Kind, string Name)> names;
        static Dictionary<string, Dictionary<string, string>> values;

        public static string ResourcesDirectory { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static int GetId(string kind, string name) => Load() && ids.TryGetValue(Kind(kind), out var byName) && byName.TryGetValue(name, out var id) ? id : 0;

        public static string GetName(int id) => Load() && names.TryGetValue(id, out var entry) ? entry.Name : null;

        public static string GetKind(int id) => Load() && names.TryGetValue(id, out var entry) ? entry.Kind : null;

        public static int ResolveReference(string reference)
        {
            var parts = reference.TrimStart('@', '+').Split('/');
            // References to framework resources such as @android:id/text1 resolve to 0 here,
            // unlike Android.
            return parts.Length == 2 ? GetId(parts[0], parts[1]) : 0;
        }

        public static string GetValue(string kind, string name)
        {
            lock (Gate)
            {
                values ??= ReadValues();
            }
            return kind != null && name != null && values.TryGetValue(Kind(kind), out var byName) ? byName.GetValueOrDefault(name) : null;
        }

        public static Color? GetColor(int id)
        {
            var name = GetName(id);
            var value = GetValue("color", name);
            var file = Path.Combine(ResourcesDirectory, "color", name + ".xml");
            if (value == null && name != null && File.Exists(file))
            {
                // The last item's color stands for the whole state list, whatever its states;
                // Android gives a state list's default color.
                value = XDocument.Load(file).Root.Elements("item").Select(e => (string)e.Attribute(AndroidNs + "color")).LastOrDefault(c => c != null);
            }
            for (var hops = 0; value != null && value.StartsWith("@color/") && hops < 10; hops++)
            {
                value = GetValue("color", value.Substring(7));
            }
            return value == null ? null : Color.ParseColor(value);
        }

        internal static bool IsFramework(string name) =>
            name.StartsWith("System.") || name.StartsWith("Microsoft.") || name == "System" || name == "mscorlib" || name == "netstandard" || name.StartsWith("xunit");

        static string Kind(string kind) => kind.ToLowerInvariant() == "dimen" ? "dimension" : kind.ToLowerInvariant();

        static bool Load()
        {
            lock (Gate)
            {
                var type = ids != null ? null : LayoutInflater.AppAssemblies(Assembly.GetEntryAssembly())
                    .Where(a => a != typeof(ResourceIdManager).Assembly)
                    .SelectMany(LayoutInflater.Types)
                    .FirstOrDefault(t => t.Name == "Resource" && !t.IsNested && (t.GetNestedType("Layout") != null || t.GetNestedType("Id") != null));
                if (type != null)
                {
                    var fields = type.GetNestedTypes().SelectMany(n => n.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)).Select(f => (Kind: Kind(n.Name), f.Name, Id: (int)f.GetValue(null)))).ToList();
                    ids = fields.GroupBy(f => f.Kind).ToDictionary(g => g.Key, g => g.ToDictionary(f => f.Name, f => f.Id));
                    names = fields.GroupBy(f => f.Id).ToDictionary(g => g.Key, g => (g.First().Kind, g.First().Name));
                }
                return ids != null;
            }
        }

        static Dictionary<string, Dictionary<string, string>> ReadValues()
        {
            // Only values/ is read, not qualified folders such as values-night that Android picks
            // by configuration.
            var dir = Path.Combine(ResourcesDirectory, "values");
            // Only the \', \" and \n escapes are undone and outer whitespace trimmed; Android also
            // handles other escapes, quotes and runs of whitespace.
            return (Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml") : new string[0])
                .SelectMany(file => XDocument.Load(file).Root.Elements().Where(e => e.Attribute("name") != null))
                .GroupBy(e => Kind(e.Name.LocalName))
                .ToDictionary(g => g.Key, g => g.GroupBy(e => (string)e.Attribute("name")).ToDictionary(n => n.Key, n => n.Last().Value.Trim().Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n")));
        }
    }
}
