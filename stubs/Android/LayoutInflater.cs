// Stand-in for Android.Views.LayoutInflater (no Android workload here): builds view trees from Resources/layout/*.xml next to the app.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater(Context context) : Java.Lang.Object
    {
        static readonly ConcurrentDictionary<string, Type> ViewTypes = new ConcurrentDictionary<string, Type>();

        public Context Context { get; } = context;

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var element = Load(resource);
            if (element.LocalName == "merge")
            {
                AddChildren(element, root != null && attachToRoot ? root : throw new InflateException("<merge> needs a root ViewGroup and attachToRoot=true."));
                return root;
            }
            var view = Build(element);
            // When root is given but attachToRoot is false, Android still gives the view layout
            // params made by root; here root is then ignored.
            if (root == null || !attachToRoot)
            {
                return view;
            }
            root.AddView(view);
            return root;
        }

        protected virtual View CreateView(string name, Context context, IAttributeSet attrs)
        {
            var type = FindViewType(name);
            var withAttrs = type?.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            var plain = type?.GetConstructor(new[] { typeof(Context) });
            // Android builds views only through the (Context, IAttributeSet) constructor; a
            // (Context)-only constructor is also accepted here.
            return type == null ? null : withAttrs != null ? (View)withAttrs.Invoke(new object[] { context, attrs })
                : (View)(plain ?? throw new InflateException($"{type.FullName} has no (Context) or (Context, IAttributeSet) constructor.")).Invoke(new object[] { context });
        }

        static XmlElement Load(int resource)
        {
            var name = ResourceIdManager.GetKind(resource) == "layout" ? ResourceIdManager.GetName(resource) : null;
            var document = new XmlDocument();
            // Only Resources/layout is read, with no qualified folders such as layout-land, which
            // Android would pick by configuration.
            document.Load(Path.Combine(ResourceIdManager.ResourcesDirectory, "layout", (name ?? throw new InflateException($"No layout resource 0x{resource:x} (is the generated Resource class loaded?).")) + ".xml"));
            return document.DocumentElement;
        }

        static Dictionary<string, string> Attributes(XmlElement element) =>
            element.Attributes.Cast<XmlAttribute>().Where(a => a.Prefix != "xmlns" && a.Name != "xmlns").ToDictionary(a => a.Name, a => a.Value);

        View Build(XmlElement element)
        {
            var attributes = Attributes(element);
            var hasChildren = element.ChildNodes.OfType<XmlElement>().Any();
            View view;
            try
            {
                // A tag naming no known view type gives a plain View or ViewGroup here, where
                // Android throws an InflateException.
                view = CreateView(element.LocalName, Context, new XmlAttributeSet(attributes)) ?? (hasChildren ? new ViewGroup(Context) : new View(Context));
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException($"Error inflating <{element.LocalName}>.", e.InnerException);
            }
            foreach (var pair in attributes)
            {
                view.XmlAttributes[pair.Key] = pair.Value;
            }
            Apply(view, attributes);
            AddChildren(element, view as ViewGroup ?? (hasChildren ? throw new InflateException($"<{element.LocalName}> is not a ViewGroup and can't hold children.") : null));
            return view;
        }

        void AddChildren(XmlElement element, ViewGroup parent)
        {
            foreach (var child in element.ChildNodes.OfType<XmlElement>())
            {
                var included = child.LocalName == "include" ? Load(ResourceIdManager.ResolveReference(child.GetAttribute("layout"))) : null;
                if (included?.LocalName == "merge")
                {
                    AddChildren(included, parent);
                    continue;
                }
                var view = Build(included ?? child);
                if (included != null)
                {
                    // Android also lets the include tag's layout_* attributes override the
                    // included root's; only id and visibility carry over here.
                    Apply(view, Attributes(child).Where(p => p.Key == "android:id" || p.Key == "android:visibility").ToDictionary(p => p.Key, p => p.Value));
                }
                parent.AddView(view);
            }
        }

        /// <summary>
        /// Only these attributes take effect, with no styles or layout params; on Android each view
        /// reads every attribute it knows.
        /// </summary>
        static void Apply(View view, IDictionary<string, string> attributes)
        {
            foreach (var (key, value) in attributes)
            {
                switch (key)
                {
                    case "android:id": view.Id = ResourceIdManager.ResolveReference(value); break;
                    case "android:visibility": view.Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible; break;
                    case "android:enabled": view.Enabled = value != "false"; break;
                    case "android:tag": view.Tag = value; break;
                    case "android:text" when view is TextView text: text.Text = Text(value); break;
                    case "android:hint" when view is TextView text: text.Hint = Text(value); break;
                    case "android:checked" when view is CompoundButton button: button.Checked = value == "true"; break;
                    case "android:src" when view is ImageView image: image.SetImageResource(ResourceIdManager.ResolveReference(value)); break;
                    case "android:orientation" when view is LinearLayout linear: linear.Orientation = value == "vertical" ? Orientation.Vertical : Orientation.Horizontal; break;
                }
            }
        }

        static string Text(string value) => value.StartsWith("@string/") ? ResourceIdManager.GetValue("string", value.Substring(8)) ?? value : value;

        static Type FindViewType(string name)
        {
            if (ViewTypes.TryGetValue(name, out var cached))
            {
                return cached;
            }
            var found = name.Contains('.') ? null : new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(ns => typeof(View).Assembly.GetType(ns + name)).FirstOrDefault(t => t != null);
            found ??= FindInApp(name);
            if (found == null)
            {
                // Not found among the loaded assemblies: the libraries they reference are loaded, and searched too.
                foreach (var reference in AppAssemblies().SelectMany(a => a.GetReferencedAssemblies()).Where(r => !ResourceIdManager.IsFramework(r.Name)).ToList())
                {
                    try
                    {
                        Assembly.Load(reference);
                    }
                    catch (IOException)
                    {
                    }
                }
                found = FindInApp(name);
            }
            return found != null && typeof(View).IsAssignableFrom(found) ? ViewTypes[name] = found : null;
        }

        static Type FindInApp(string name) => name.Contains('.')
            ? AppAssemblies().Select(a => a.GetType(name, false, true) ?? (name.StartsWith("com.") ? a.GetType(name.Substring(4), false, true) : null)).FirstOrDefault(t => t != null)
            : AppAssemblies().SelectMany(Types).FirstOrDefault(t => t.Name == name && typeof(View).IsAssignableFrom(t));

        // The loaded assemblies, after the one given first, that are neither dynamic nor the framework's: the app's, the libraries' and the stand-ins'.
        internal static IEnumerable<Assembly> AppAssemblies(Assembly first = null) =>
            new[] { first }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null && !a.IsDynamic && !ResourceIdManager.IsFramework(a.GetName().Name)).ToList();

        internal static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
