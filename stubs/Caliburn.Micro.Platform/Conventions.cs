// Stands in for Caliburn.Micro's WPF view location, name conventions and actions (Caliburn.Micro.Platform).
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Caliburn.Micro
{
    /// <summary>Finds a model's view (<c>…ViewModel</c> → <c>…View</c>, same namespace and assembly) and binds the two.</summary>
    internal static class ViewFinder
    {
        private static readonly DependencyProperty ConventionsForProperty =
            DependencyProperty.RegisterAttached("ConventionsFor", typeof(object), typeof(ViewFinder));

        /// <summary>The model's earlier view while nothing holds it (never a window), else a new one; a note naming the missing class when there is none.</summary>
        public static FrameworkElement ViewFor(object model, object context)
        {
            if ((model as IViewAware)?.GetView(context) is FrameworkElement earlier and not Window
                && VisualTreeHelper.GetParent(earlier) == null && LogicalTreeHelper.GetParent(earlier) == null)
                return earlier;
            var name = model.GetType().FullName;
            var wanted = name.EndsWith("ViewModel", StringComparison.Ordinal) ? name[..^"Model".Length] : null;
            var viewType = wanted == null ? null : model.GetType().Assembly.GetType(wanted);
            return viewType != null && typeof(FrameworkElement).IsAssignableFrom(viewType)
                ? (FrameworkElement)Activator.CreateInstance(viewType)
                : new TextBlock { Text = $"{name}: no view to show (wanted a UI class named {wanted ?? name + "View"})." };
        }

        /// <summary>The model becomes the view's data context, the view's names are matched once per model, and the model learns its view.</summary>
        public static void Bind(object model, FrameworkElement view, object context)
        {
            view.DataContext = model;
            var named = PlatformProvider.Current.GetFirstNonGeneratedView(view) as FrameworkElement ?? view;
            if (!ReferenceEquals(named.GetValue(ConventionsForProperty), model))
            {
                named.SetValue(ConventionsForProperty, model);
                NameConventions.Apply(model, named);
            }
            (model as IViewAware)?.AttachView(view, context);
        }
    }

    /// <summary>Shows the view of the model set on a content control.</summary>
    public static class View
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);

        public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ContentControl host || ReferenceEquals(e.OldValue, e.NewValue))
                return;
            FrameworkElement view = null;
            if (e.NewValue != null)
                ViewFinder.Bind(e.NewValue, view = ViewFinder.ViewFor(e.NewValue, null), null);
            host.Content = view;
        }

        /// <summary>An item template that shows each item's view.</summary>
        internal static DataTemplate PerItemView()
        {
            var host = new FrameworkElementFactory(typeof(ContentControl));
            host.SetBinding(ModelProperty, new Binding());
            host.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            host.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Stretch);
            host.SetValue(Control.IsTabStopProperty, false);
            return new DataTemplate { VisualTree = host };
        }
    }

    /// <summary>Ties the named elements of a view to the model members of the same name, unless the XAML already binds them.</summary>
    internal static class NameConventions
    {
        /// <summary>Element kinds whose one value shows a property; writable ones write back when the property has a public setter.</summary>
        private static readonly (Type Kind, DependencyProperty Value, bool Writes)[] Plain =
        {
            (typeof(ToggleButton), ToggleButton.IsCheckedProperty, true),
            (typeof(TextBox), TextBox.TextProperty, true),
            (typeof(DatePicker), DatePicker.SelectedDateProperty, true),
            (typeof(TextBlock), TextBlock.TextProperty, false),
            (typeof(Image), Image.SourceProperty, false),
        };

        public static void Apply(object model, FrameworkElement view)
        {
            if (NameScope.GetNameScope(view) is not IEnumerable<KeyValuePair<string, object>> names)
                return;
            var type = model.GetType();
            foreach (var (name, found) in names.ToList())
            {
                if (found is not FrameworkElement element || element == view)
                    continue;
                if (EventCall.MethodOf(type, name, 0) != null)
                {
                    if (Message.GetAttach(element) == null)
                        new EventCall(element, name, model).Listen(null);
                }
                else if (type.GetProperties().FirstOrDefault(p => p.Name == name) is { } property)
                    Show(type, element, property);
            }
        }

        private static void Show(Type modelType, FrameworkElement element, PropertyInfo property)
        {
            var plain = Plain.FirstOrDefault(k => k.Kind.IsInstanceOfType(element));
            if (plain.Kind != null)
                Link(element, plain.Value, property.Name, plain.Writes && property.SetMethod?.IsPublic == true);
            else if (element is ItemsControl list)
                ShowItems(modelType, list, property);
            else if (element is ContentControl host and not ButtonBase)
            {
                // Text and values are shown as they are; anything else is a child model shown by its view.
                if (property.PropertyType == typeof(string) || property.PropertyType.IsValueType)
                {
                    Link(host, ContentControl.ContentProperty, property.Name, false);
                    return;
                }
                host.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                host.VerticalContentAlignment = VerticalAlignment.Stretch;
                Link(host, View.ModelProperty, property.Name, false);
            }
        }

        /// <summary>
        /// A list shows the collection; a selecting list named <c>Xs</c> selects into a writable <c>ActiveX</c> (<c>Items</c>/<c>ActiveItem</c>).
        /// Lists of child models with no template of their own show each child's view; tabs and selecting lists show their names.
        /// </summary>
        private static void ShowItems(Type modelType, ItemsControl list, PropertyInfo property)
        {
            Link(list, ItemsControl.ItemsSourceProperty, property.Name, false);
            var active = "Active" + property.Name.TrimEnd('s');
            var selects = list is Selector && modelType.GetProperties().Any(p => p.Name == active && p.SetMethod?.IsPublic == true);
            if (selects)
                Link(list, Selector.SelectedItemProperty, active, true);
            if (list.ItemTemplate != null || list.ItemTemplateSelector != null || !string.IsNullOrEmpty(list.DisplayMemberPath))
                return;
            var itemType = property.PropertyType.GetInterfaces().Append(property.PropertyType)
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
            if (itemType == null || !typeof(IViewAware).IsAssignableFrom(itemType))
                return;
            if (list is TabControl tabs)
                tabs.ContentTemplate ??= View.PerItemView();
            if (list is TabControl || selects && typeof(IHaveDisplayName).IsAssignableFrom(itemType))
                list.DisplayMemberPath = nameof(IHaveDisplayName.DisplayName);
            else
                list.ItemTemplate = View.PerItemView();
        }

        private static void Link(FrameworkElement element, DependencyProperty target, string path, bool writes)
        {
            if (!BindingOperations.IsDataBound(element, target))
                element.SetBinding(target, new Binding(path)
                {
                    Mode = writes ? BindingMode.TwoWay : BindingMode.OneWay,
                    UpdateSourceTrigger = writes && element is TextBox ? UpdateSourceTrigger.PropertyChanged : UpdateSourceTrigger.Default,
                });
        }
    }

    /// <summary>
    /// <c>cal:Message.Attach</c>: <c>Method</c>, <c>Method(args)</c> or <c>[Event E] = [Action Method(args)]</c>, several joined with <c>;</c>.
    /// Without an event the element's usual one triggers (Click for buttons and menu items, SelectionChanged for selectors, else MouseLeftButtonUp).
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        private static readonly Regex EventAction = new(@"^\[\s*Event\s+(\w+)\s*\]\s*=\s*\[\s*Action\s+(.+?)\s*\]$");

        public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FrameworkElement element || e.NewValue is not string text)
                return;
            foreach (var part in text.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var pair = EventAction.Match(part);
                new EventCall(element, pair.Success ? pair.Groups[2].Value : part, null).Listen(pair.Success ? pair.Groups[1].Value : null);
            }
        }
    }

    /// <summary>One element event calling one model method; the element is enabled only while the model's <c>Can…</c> property says yes.</summary>
    internal sealed class EventCall
    {
        private static readonly MethodInfo RunMethod = typeof(EventCall).GetMethod(nameof(Run), BindingFlags.NonPublic | BindingFlags.Instance);

        private readonly FrameworkElement element;
        private readonly string method;
        private readonly string[] args;
        private readonly object model;
        private INotifyPropertyChanged watched;

        /// <summary><paramref name="call"/> is <c>Name</c> or <c>Name(arg, …)</c>; with no <paramref name="model"/> the nearest data context up the tree that has the method is called.</summary>
        public EventCall(FrameworkElement element, string call, object model)
        {
            this.element = element;
            this.model = model;
            var parts = call.Split('(', 2);
            method = parts[0].Trim();
            args = parts.Length == 1 ? Array.Empty<string>()
                : parts[1].TrimEnd().TrimEnd(')').Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        public static MethodInfo MethodOf(Type type, string name, int argCount) =>
            type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);

        /// <summary>Listens to the named event, or to the element's usual one.</summary>
        public void Listen(string eventName)
        {
            eventName ??= element switch { ButtonBase or MenuItem => "Click", Selector => "SelectionChanged", _ => "MouseLeftButtonUp" };
            var info = element.GetType().GetEvent(eventName)
                ?? throw new InvalidOperationException($"cal:Message.Attach on {element.GetType().Name}: it raises no event named {eventName}.");
            info.AddEventHandler(element, Delegate.CreateDelegate(info.EventHandlerType, this, RunMethod));
            if (model == null)
                element.DataContextChanged += (s, e) => Refresh();
            Refresh();
        }

        private object Target()
        {
            if (model != null)
                return model;
            for (var d = (DependencyObject)element; d != null; d = Up(d))
                if (d is FrameworkElement { DataContext: { } context } && MethodOf(context.GetType(), method, args.Length) != null)
                    return context;
            return null;
        }

        private static DependencyObject Up(DependencyObject d) => (d is Visual ? VisualTreeHelper.GetParent(d) : null) ?? LogicalTreeHelper.GetParent(d);

        private PropertyInfo Guard(object target) => target?.GetType().GetProperty("Can" + method);

        /// <summary>Follows the guarded target's changes and sets the element's enabled state from its guard.</summary>
        private void Refresh()
        {
            var target = Target();
            var guard = Guard(target);
            var follow = guard == null ? null : target as INotifyPropertyChanged;
            if (!ReferenceEquals(watched, follow))
            {
                if (watched != null)
                    watched.PropertyChanged -= OnModelChanged;
                if ((watched = follow) != null)
                    watched.PropertyChanged += OnModelChanged;
            }
            if (guard != null)
                element.IsEnabled = guard.GetValue(target) is true;
        }

        private void OnModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Can" + method)
                Execute.OnUIThread(Refresh);
        }

        private void Run(object sender, EventArgs e)
        {
            var target = Target();
            var called = target == null ? null : MethodOf(target.GetType(), method, args.Length);
            if (called == null || Guard(target)?.GetValue(target) is false)
                return;
            var types = called.GetParameters();
            called.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args.Select((a, i) => To(types[i].ParameterType, Value(a, e))).ToArray(), null);
        }

        /// <summary>$eventArgs, $source/$this, $dataContext, null, 'text', $this.P or element.P, else the text itself.</summary>
        private object Value(string arg, EventArgs e)
        {
            switch (arg.ToLowerInvariant())
            {
                case "$eventargs": return e;
                case "$source" or "$this": return element;
                case "$datacontext": return element.DataContext;
                case "null": return null;
            }
            if (arg.Length > 1 && arg[0] is '\'' or '"')
                return arg[1..^1];
            var dot = arg.IndexOf('.');
            var owner = dot <= 0 ? null : arg[..dot].Equals("$this", StringComparison.OrdinalIgnoreCase) ? element : Named(arg[..dot]);
            return owner == null ? arg : owner.GetType().GetProperty(arg[(dot + 1)..])?.GetValue(owner);
        }

        private object Named(string name)
        {
            for (var d = (DependencyObject)element; d != null; d = Up(d))
                if (d is FrameworkElement fe && fe.FindName(name) is { } found)
                    return found;
            return null;
        }

        private static object To(Type type, object value)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || target.IsInstanceOfType(value))
                return value;
            if (target.IsEnum)
                return Enum.Parse(target, value.ToString(), true);
            var converter = TypeDescriptor.GetConverter(target);
            return converter.CanConvertFrom(value.GetType())
                ? converter.ConvertFrom(null, CultureInfo.InvariantCulture, value)
                : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
