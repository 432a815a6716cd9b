// Stand-in for MvvmCross's Android binding (not served here): binding contexts and the "local:MvxBind" layout bindings in Swiss syntax, with value converters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Converters;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Core;
using AxRecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public interface IMvxAndroidBindingContext
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; }
        object DataContext { get; set; }

        View BindingInflate(int resourceId, ViewGroup viewGroup);

        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);

        void ClearAllBindings();
    }

    // Views inflated through it are bound by their MvxBind attribute to DataContext; a new DataContext rebinds them all.
    public class MvxAndroidBindingContext : IMvxAndroidBindingContext
    {
        readonly List<(View View, IReadOnlyList<MvxBindingDescription> Descriptions)> views = new List<(View, IReadOnlyList<MvxBindingDescription>)>();
        readonly List<MvxViewBinding> bindings = new List<MvxViewBinding>();
        object dataContext;

        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder) =>
            (Context, LayoutInflaterHolder) = (droidContext, layoutInflaterHolder);

        public Context Context { get; }
        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; }

        public object DataContext
        {
            get => dataContext;
            set
            {
                dataContext = value;
                Unbind();
                views.ToList().ForEach(v => Bind(v.View, v.Descriptions));
            }
        }

        public View BindingInflate(int resourceId, ViewGroup viewGroup) => BindingInflate(resourceId, viewGroup, viewGroup != null);

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            var view = (LayoutInflaterHolder?.LayoutInflater ?? LayoutInflater.From(Context)).Inflate(resourceId, viewGroup, attachToRoot);
            Register(view);
            return view;
        }

        public void ClearAllBindings()
        {
            Unbind();
            views.Clear();
        }

        // Rows inside a RecyclerView belong to their view holders' contexts, so the walk stops there.
        void Register(View view)
        {
            var text = Attribute(view, "MvxBind");
            var lang = Attribute(view, "MvxLang");
            if ((text != null || lang != null) && !views.Any(v => v.View == view))
            {
                var descriptions = MvxBindingDescription.Parse(text ?? "").Concat(MvxBindingDescription.ParseLang(lang ?? "")).ToList();
                views.Add((view, descriptions));
                Bind(view, descriptions);
            }
            for (var i = 0; view is ViewGroup group && !(view is AxRecyclerView) && i < group.ChildCount; i++)
            {
                Register(group.GetChildAt(i));
            }
        }

        internal static string Attribute(View view, string name) => view.XmlAttributes.FirstOrDefault(p => p.Key == name || p.Key.EndsWith(":" + name)).Value;

        void Bind(View view, IEnumerable<MvxBindingDescription> descriptions)
        {
            if (dataContext != null)
            {
                bindings.AddRange(descriptions.Select(d => new MvxViewBinding(view, d, d.IsLanguage ? LanguageSource(view) : dataContext)));
            }
        }

        // A row's item has no TextSource of its own, so its labels take the screen's view model's.
        object LanguageSource(View view) => dataContext.GetType().GetProperty("TextSource") != null
            ? dataContext : (view.Context as MvvmCross.Platforms.Android.Views.IMvxAndroidView)?.ViewModel ?? dataContext;

        void Unbind()
        {
            bindings.ForEach(b => b.Dispose());
            bindings.Clear();
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding
{
    // One "Target Path[, Converter=Name][, ConverterParameter=Value][, CommandParameter=Value][, Mode=OneWay|TwoWay|OneTime]" of an MvxBind text.
    internal sealed class MvxBindingDescription
    {
        public string Target { get; private set; }
        public string Path { get; private set; }
        public string Converter { get; private set; }
        public object ConverterParameter { get; private set; }
        public object CommandParameter { get; private set; }
        public string Mode { get; private set; }
        public bool IsLanguage { get; private set; }

        // "Target Key[; Target Key]" of an MvxLang text: the target shows TextSource's text for the key, redrawn when TextSource changes.
        public static IReadOnlyList<MvxBindingDescription> ParseLang(string text) => Split(text, ';').Select(p => p.Trim()).Where(p => p.Length > 0)
            .Select(p => p.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries))
            .Select(p => new MvxBindingDescription { Target = p[0], Path = "TextSource", Converter = "Language", ConverterParameter = p[1].Trim(), Mode = "OneWay", IsLanguage = true })
            .ToList();

        public static IReadOnlyList<MvxBindingDescription> Parse(string text)
        {
            var list = new List<MvxBindingDescription>();
            foreach (var part in Split(text, ';').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                var pieces = Split(part, ',');
                var head = pieces[0].Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                var description = new MvxBindingDescription { Target = head[0], Path = head.Length > 1 ? head[1].Trim() : "" };
                foreach (var piece in pieces.Skip(1))
                {
                    var equals = piece.IndexOf('=');
                    var key = (equals < 0 ? piece : piece.Substring(0, equals)).Trim();
                    var value = equals < 0 ? null : Literal(piece.Substring(equals + 1).Trim());
                    switch (key)
                    {
                        case "Converter": description.Converter = value?.ToString(); break;
                        case "ConverterParameter": description.ConverterParameter = value; break;
                        case "CommandParameter": description.CommandParameter = value; break;
                        case "Mode": description.Mode = value?.ToString(); break;
                        // FallbackValue, which MvvmCross's Swiss syntax accepts, falls to this
                        // default in this stub and throws FormatException; only Converter,
                        // ConverterParameter, CommandParameter and Mode are read here.
                        default: throw new FormatException($"MvxBind: unknown option '{key}' in \"{text}\".");
                    }
                }
                list.Add(description);
            }
            return list;
        }

        static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            var (start, quote) = (0, '\0');
            for (var i = 0; i < text.Length; i++)
            {
                if (quote != '\0')
                {
                    quote = text[i] == quote ? '\0' : quote;
                }
                else if (text[i] == '\'' || text[i] == '"')
                {
                    quote = text[i];
                }
                else if (text[i] == separator)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        static object Literal(string text)
        {
            if (text.Length >= 2 && (text[0] == '\'' || text[0] == '"') && text[text.Length - 1] == text[0])
            {
                return text.Substring(1, text.Length - 2);
            }
            if (text == "null")
            {
                return null;
            }
            if (bool.TryParse(text, out var flag))
            {
                return flag;
            }
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var whole))
            {
                return whole;
            }
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : text;
        }
    }

    // Keeps one view property in step with a source path, following INotifyPropertyChanged along the path; TwoWay also writes view changes back.
    internal sealed class MvxViewBinding : IDisposable
    {
        readonly View view;
        readonly MvxBindingDescription description;
        readonly object source;
        readonly string[] path;
        readonly IMvxValueConverter converter;
        readonly List<(INotifyPropertyChanged Owner, PropertyChangedEventHandler Handler)> watched = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        Action<object> setTarget;
        Action detach;
        Type targetType = typeof(object);
        ICommand command;
        object leafOwner;
        PropertyInfo leafProperty;
        bool pushing, disposed;

        public MvxViewBinding(View view, MvxBindingDescription description, object source)
        {
            (this.view, this.description, this.source) = (view, description, source);
            path = description.Path.Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            converter = description.Converter == null ? null : MvxConverters.Find(description.Converter);
            Configure(description.Mode == "TwoWay" || description.Mode == null && view is EditText or CompoundButton or MvxSpinner);
            Update();
        }

        public void Dispose()
        {
            disposed = true;
            Unwatch();
            detach?.Invoke();
        }

        void Configure(bool twoWay)
        {
            switch (description.Target)
            {
                case "Click":
                    // In this stub a bound command only decides whether a click runs through
                    // CanExecute, and the view's Enabled state is never touched; MvvmCross's click
                    // binding also enables or disables the view as CanExecute and
                    // CanExecuteChanged report.
                    EventHandler click = (s, e) =>
                    {
                        var parameter = description.CommandParameter ?? description.ConverterParameter;
                        if (command?.CanExecute(parameter) == true)
                        {
                            command.Execute(parameter);
                        }
                    };
                    view.Click += click;
                    detach = () => view.Click -= click;
                    setTarget = v => command = v as ICommand;
                    break;
                case "ItemClick" when view is MvxRecyclerView recycler:
                    setTarget = v => recycler.ItemClick = v as ICommand;
                    break;
                case "ItemsSource" when view is MvxRecyclerView recycler:
                    setTarget = v => recycler.ItemsSource = v as IEnumerable;
                    break;
                case "Text" when view is TextView text:
                    targetType = typeof(string);
                    setTarget = v => text.Text = v?.ToString();
                    if (twoWay)
                    {
                        EventHandler<AfterTextChangedEventArgs> changed = (s, e) => PushBack(text.Text);
                        text.AfterTextChanged += changed;
                        detach = () => text.AfterTextChanged -= changed;
                    }
                    break;
                case "SelectedItem" when view is MvxSpinner spinner:
                    setTarget = v => spinner.SelectedItem = v;
                    if (twoWay)
                    {
                        EventHandler<Spinner.ItemSelectedEventArgs> selected = (s, e) => PushBack(spinner.SelectedItem);
                        spinner.ItemSelected += selected;
                        detach = () => spinner.ItemSelected -= selected;
                    }
                    break;
                case "Checked" when view is CompoundButton button:
                    targetType = typeof(bool);
                    setTarget = v => button.Checked = MvxConverters.IsTrue(v);
                    if (twoWay)
                    {
                        EventHandler<CompoundButton.CheckedChangeEventArgs> changed = (s, e) => PushBack(e.IsChecked);
                        button.CheckedChange += changed;
                        detach = () => button.CheckedChange -= changed;
                    }
                    break;
                case "Visibility":
                case "Visible":
                    targetType = description.Target == "Visible" ? typeof(bool) : typeof(ViewStates);
                    setTarget = v => view.Visibility = v is ViewStates state ? state : MvxConverters.IsTrue(v) ? ViewStates.Visible : ViewStates.Gone;
                    break;
                case "Hidden":
                    targetType = typeof(bool);
                    setTarget = v => view.Visibility = MvxConverters.IsTrue(v) ? ViewStates.Gone : ViewStates.Visible;
                    break;
                default:
                    // A target with no settable property throws InvalidOperationException in this
                    // stub, whereas MvvmCross logs that it failed to create the target binding and
                    // carries on without it.
                    var property = view.GetType().GetProperties().FirstOrDefault(p => p.Name == description.Target && p.CanWrite && p.GetIndexParameters().Length == 0)
                        ?? throw new InvalidOperationException($"MvxBind: {view.GetType().Name} has no settable property '{description.Target}'.");
                    targetType = property.PropertyType;
                    setTarget = v => property.SetValue(view, Coerce(v, property.PropertyType));
                    break;
            }
        }

        void Update()
        {
            if (disposed)
            {
                return;
            }
            Unwatch();
            var current = source;
            (leafOwner, leafProperty) = (null, null);
            for (var i = 0; i < path.Length && current != null; i++)
            {
                var name = path[i];
                if (current is INotifyPropertyChanged notifying)
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        {
                            Update();
                        }
                    };
                    notifying.PropertyChanged += handler;
                    watched.Add((notifying, handler));
                }
                // A source path naming a missing property throws InvalidOperationException in this
                // stub, whereas MvvmCross logs a warning and leaves the binding unresolved.
                var property = current.GetType().GetProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0)
                    ?? throw new InvalidOperationException($"MvxBind \"{description.Target} {description.Path}\": {current.GetType().Name} has no property '{name}'.");
                if (i == path.Length - 1)
                {
                    (leafOwner, leafProperty) = (current, property);
                }
                current = property.GetValue(current);
            }
            Apply(current);
        }

        void Apply(object value)
        {
            if (converter != null)
            {
                value = converter.Convert(value, targetType, description.ConverterParameter, CultureInfo.CurrentUICulture);
            }
            if (value == MvxBindingConstant.UnsetValue)
            {
                return;
            }
            var was = pushing;
            pushing = true;
            try
            {
                setTarget(value);
            }
            finally
            {
                pushing = was;
            }
        }

        void PushBack(object value)
        {
            if (pushing || disposed || leafProperty?.GetSetMethod() == null)
            {
                return;
            }
            var type = leafProperty.PropertyType;
            if (converter != null)
            {
                value = converter.ConvertBack(value, type, description.ConverterParameter, CultureInfo.CurrentUICulture);
            }
            if (value == MvxBindingConstant.UnsetValue)
            {
                return;
            }
            try
            {
                value = Coerce(value, type);
            }
            catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException or ArgumentException)
            {
                return;
            }
            pushing = true;
            try
            {
                leafProperty.SetValue(leafOwner, value);
            }
            finally
            {
                pushing = false;
            }
        }

        void Unwatch()
        {
            watched.ForEach(w => w.Owner.PropertyChanged -= w.Handler);
            watched.Clear();
        }

        static object Coerce(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || type.IsInstanceOfType(value))
            {
                return value == null && target == type && type.IsValueType ? Activator.CreateInstance(type) : value;
            }
            if (target == typeof(string))
            {
                return value.ToString();
            }
            if (value is string text && text.Length == 0 && target != type)
            {
                return null;
            }
            if (target.IsEnum)
            {
                return value is string name ? Enum.Parse(target, name) : Enum.ToObject(target, value);
            }
            var implicitCast = target.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == target && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            return implicitCast != null ? implicitCast.Invoke(null, new[] { value }) : Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }
    }

    // Converters by name: each IMvxValueConverter class of the setup's assemblies without its "ValueConverter"/"Converter" suffix, plus Visibility and InvertedVisibility.
    internal static class MvxConverters
    {
        static readonly object Gate = new object();
        static Dictionary<string, IMvxValueConverter> converters;

        public static void Register(IEnumerable<Assembly> assemblies)
        {
            lock (Gate)
            {
                converters ??= BuiltIns();
                foreach (var type in assemblies.SelectMany(MvxViewLookup.Types)
                    .Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null))
                {
                    var name = type.Name.EndsWith("ValueConverter") ? type.Name[..^14] : type.Name.EndsWith("Converter") ? type.Name[..^9] : type.Name;
                    converters[name] = (IMvxValueConverter)Activator.CreateInstance(type);
                }
            }
        }

        public static IMvxValueConverter Find(string name)
        {
            lock (Gate)
            {
                converters ??= BuiltIns();
                // An unknown converter name throws KeyNotFoundException in this stub, whereas
                // MvvmCross logs that it could not find the named converter and binds without one.
                return converters.TryGetValue(name, out var converter) ? converter
                    : throw new KeyNotFoundException($"MvxBind: no value converter named '{name}' (known: {string.Join(", ", converters.Keys)}).");
            }
        }

        public static void Reset()
        {
            lock (Gate)
            {
                converters = null;
            }
        }

        public static bool IsTrue(object value) => value switch
        {
            null => false,
            bool flag => flag,
            ViewStates state => state == ViewStates.Visible,
            string text => text.Length > 0,
            IConvertible number when value.GetType().IsPrimitive || value is decimal => number.ToDouble(CultureInfo.InvariantCulture) != 0,
            _ => true
        };

        static Dictionary<string, IMvxValueConverter> BuiltIns() => new Dictionary<string, IMvxValueConverter>
        {
            ["Visibility"] = new VisibilityConverter(false),
            ["InvertedVisibility"] = new VisibilityConverter(true),
            ["Language"] = new LanguageConverter()
        };

        sealed class LanguageConverter : MvxValueConverter
        {
            public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                value is MvvmCross.Localization.IMvxLanguageBinder binder ? binder.GetText(parameter as string) : parameter;
        }

        sealed class VisibilityConverter(bool inverted) : MvxValueConverter
        {
            public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => IsTrue(value) != inverted ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
