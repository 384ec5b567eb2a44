// Stands in for Caliburn.Micro's WPF view location, name conventions and actions (Caliburn.Micro.Platform).
using System.ComponentModel;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Caliburn.Micro
{
    /// <summary>Finds the view of a view model: <c>…ViewModel</c> → <c>…View</c> in the same namespace and assembly.</summary>
    public static class ViewLocator
    {
        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            if (model is IViewAware aware && aware.GetView(context) is UIElement cached && cached is not Window
                && VisualTreeHelper.GetParent(cached) == null && LogicalTreeHelper.GetParent(cached) == null)
                return cached;
            var viewType = LocateTypeForModelType(model.GetType());
            return viewType == null
                ? new TextBlock { Text = $"Cannot find view for {model.GetType()}." }
                : (UIElement)Activator.CreateInstance(viewType);
        }

        public static Type LocateTypeForModelType(Type modelType)
        {
            var name = modelType.FullName;
            if (name == null || !name.EndsWith("ViewModel", StringComparison.Ordinal))
                return null;
            var viewType = modelType.Assembly.GetType(name.Substring(0, name.Length - "Model".Length));
            return viewType != null && typeof(UIElement).IsAssignableFrom(viewType) ? viewType : null;
        }
    }

    /// <summary>Binds a view to its view model: data context, name conventions and view attach.</summary>
    public static class ViewModelBinder
    {
        private static readonly DependencyProperty BoundModelProperty =
            DependencyProperty.RegisterAttached("BoundModel", typeof(object), typeof(ViewModelBinder));

        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (view is FrameworkElement element)
            {
                element.DataContext = viewModel;
                var content = PlatformProvider.Current.GetFirstNonGeneratedView(view) as FrameworkElement ?? element;
                if (!ReferenceEquals(content.GetValue(BoundModelProperty), viewModel))
                {
                    content.SetValue(BoundModelProperty, viewModel);
                    ConventionManager.Apply(viewModel, content);
                }
            }
            if (viewModel is IViewAware aware)
                aware.AttachView(view, context);
        }
    }

    /// <summary>Shows the view of the model set on a content control.</summary>
    public static class View
    {
        /// <summary>Marks a window the window manager made around a view that is not a window.</summary>
        internal static readonly DependencyProperty IsGeneratedProperty =
            DependencyProperty.RegisterAttached("IsGenerated", typeof(bool), typeof(View), new PropertyMetadata(false));

        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);

        public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ReferenceEquals(e.OldValue, e.NewValue) || d is not ContentControl host)
                return;
            if (e.NewValue == null)
            {
                host.Content = null;
                return;
            }
            var view = ViewLocator.LocateForModel(e.NewValue, d, null);
            ViewModelBinder.Bind(e.NewValue, view, null);
            host.Content = view;
        }

        /// <summary>An item template that shows each item's view.</summary>
        internal static DataTemplate ModelTemplate()
        {
            var factory = new FrameworkElementFactory(typeof(ContentControl));
            factory.SetBinding(ModelProperty, new Binding());
            factory.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            factory.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Stretch);
            factory.SetValue(Control.IsTabStopProperty, false);
            return new DataTemplate { VisualTree = factory };
        }
    }

    /// <summary>Binds the named elements of a view to the view model members of the same name.</summary>
    internal static class ConventionManager
    {
        public static void Apply(object model, FrameworkElement view)
        {
            if (NameScope.GetNameScope(view) is not IEnumerable<KeyValuePair<string, object>> names)
                return;
            var type = model.GetType();
            foreach (var (name, value) in names.ToList())
            {
                if (value is not FrameworkElement element || ReferenceEquals(element, view))
                    continue;
                if (ActionMessage.FindMethod(type, name) != null)
                {
                    if (Message.GetAttach(element) == null)
                        ActionMessage.Hook(element, name, model);
                    continue;
                }
                var property = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name);
                if (property != null)
                    BindProperty(type, element, property);
            }
        }

        private static void BindProperty(Type modelType, FrameworkElement element, PropertyInfo property)
        {
            var name = property.Name;
            switch (element)
            {
                case ItemsControl items:
                    SetBinding(items, ItemsControl.ItemsSourceProperty, name, BindingMode.OneWay);
                    var active = element is Selector ? SelectedName(modelType, name) : null;
                    if (active != null)
                        SetBinding(items, Selector.SelectedItemProperty, active, BindingMode.TwoWay);
                    if (items.ItemTemplate != null || items.ItemTemplateSelector != null || !string.IsNullOrEmpty(items.DisplayMemberPath))
                        return;
                    var itemType = property.PropertyType.GetInterfaces().Append(property.PropertyType)
                        .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
                    if (itemType == null || !typeof(IViewAware).IsAssignableFrom(itemType))
                        return;
                    if (items is TabControl tabs)
                    {
                        tabs.DisplayMemberPath = nameof(IHaveDisplayName.DisplayName);
                        tabs.ContentTemplate ??= View.ModelTemplate();
                    }
                    else if (active != null && typeof(IHaveDisplayName).IsAssignableFrom(itemType))
                        items.DisplayMemberPath = nameof(IHaveDisplayName.DisplayName); // a list choosing the active item shows names
                    else
                        items.ItemTemplate = View.ModelTemplate();
                    return;
                case ContentControl content when element is not ButtonBase:
                    if (property.PropertyType == typeof(string) || property.PropertyType.IsValueType)
                        SetBinding(content, ContentControl.ContentProperty, name, BindingMode.OneWay);
                    else if (!BindingOperations.IsDataBound(content, View.ModelProperty))
                    {
                        content.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                        content.VerticalContentAlignment = VerticalAlignment.Stretch;
                        SetBinding(content, View.ModelProperty, name, BindingMode.OneWay);
                    }
                    return;
                case TextBox:
                    SetBinding(element, TextBox.TextProperty, name, Writable(property));
                    return;
                case TextBlock:
                    SetBinding(element, TextBlock.TextProperty, name, BindingMode.OneWay);
                    return;
                case Image:
                    SetBinding(element, Image.SourceProperty, name, BindingMode.OneWay);
                    return;
                case ToggleButton:
                    SetBinding(element, ToggleButton.IsCheckedProperty, name, Writable(property));
                    return;
                case RangeBase:
                    SetBinding(element, RangeBase.ValueProperty, name, Writable(property));
                    return;
                case DatePicker:
                    SetBinding(element, DatePicker.SelectedDateProperty, name, Writable(property));
                    return;
                case PasswordBox:
                    return;
                default:
                    SetBinding(element, FrameworkElement.DataContextProperty, name, BindingMode.OneWay);
                    return;
            }
        }

        /// <summary>The property a list selects into: Active…, Selected… or Current… with the singular of the list's name.</summary>
        private static string SelectedName(Type modelType, string listName)
        {
            var singular = listName.EndsWith("ies") ? listName[..^3] + "y" : listName.EndsWith("s") ? listName[..^1] : listName;
            return new[] { "Active", "Selected", "Current" }.Select(p => p + singular)
                .FirstOrDefault(n => modelType.GetProperties().Any(p => p.Name == n && p.SetMethod?.IsPublic == true));
        }

        private static BindingMode Writable(PropertyInfo property) =>
            property.SetMethod?.IsPublic == true ? BindingMode.TwoWay : BindingMode.OneWay;

        private static void SetBinding(FrameworkElement element, DependencyProperty property, string path, BindingMode mode)
        {
            if (BindingOperations.IsDataBound(element, property))
                return;
            var binding = new Binding(path) { Mode = mode };
            if (mode == BindingMode.TwoWay && element is TextBox)
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            element.SetBinding(property, binding);
        }
    }

    /// <summary>
    /// <c>cal:Message.Attach</c>: <c>Method</c>, <c>Method(args)</c> or <c>[Event E] = [Action Method(args)]</c>, several joined with <c>;</c>.
    /// Without an event the element's default event triggers (Click, SelectionChanged for selectors, else MouseLeftButtonUp).
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        private static readonly System.Text.RegularExpressions.Regex Trigger =
            new(@"^\[\s*Event\s+(\w+)\s*\]\s*=\s*\[\s*Action\s+(.+)\]$");

        public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FrameworkElement element || e.NewValue is not string text)
                return;
            foreach (var message in text.Split(';').Select(m => m.Trim()).Where(m => m.Length > 0))
            {
                var match = Trigger.Match(message);
                ActionMessage.Hook(element, match.Success ? match.Groups[2].Value.Trim() : message, null, match.Success ? match.Groups[1].Value : null);
            }
        }
    }

    /// <summary>Calls a view model method from an element's event and keeps the element enabled as its <c>Can…</c> guard says.</summary>
    internal sealed class ActionMessage
    {
        private readonly FrameworkElement element;
        private readonly string methodName;
        private readonly string[] parameters;
        private readonly object fixedTarget;
        private INotifyPropertyChanged guardSource;

        private ActionMessage(FrameworkElement element, string action, object fixedTarget)
        {
            this.element = element;
            this.fixedTarget = fixedTarget;
            var open = action.IndexOf('(');
            methodName = (open < 0 ? action : action[..open]).Trim();
            parameters = open < 0 ? Array.Empty<string>()
                : action[(open + 1)..action.LastIndexOf(')')].Split(',').Select(a => a.Trim()).Where(a => a.Length > 0).ToArray();
        }

        public static void Hook(FrameworkElement element, string action, object target, string eventName = null)
        {
            var message = new ActionMessage(element, action, target);
            if (eventName != null)
            {
                var info = element.GetType().GetEvent(eventName)
                    ?? throw new InvalidOperationException($"{element.GetType().Name} has no event {eventName}.");
                info.AddEventHandler(element, Delegate.CreateDelegate(info.EventHandlerType, message,
                    typeof(ActionMessage).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)));
            }
            else if (element is ButtonBase button)
                button.Click += message.OnEvent;
            else if (element is MenuItem item)
                item.Click += message.OnEvent;
            else if (element is Selector selector)
                selector.SelectionChanged += message.OnEvent;
            else
                element.MouseLeftButtonUp += message.OnEvent;
            if (target == null)
                element.DataContextChanged += (s, e) => message.UpdateGuard();
            message.UpdateGuard();
        }

        public static MethodInfo FindMethod(Type type, string name, int count = 0) =>
            type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == count);

        /// <summary>The given target, else the nearest data context up the tree that has the method.</summary>
        private object Target()
        {
            if (fixedTarget != null)
                return fixedTarget;
            for (DependencyObject d = element; d != null; d = Parent(d))
                if (d is FrameworkElement { DataContext: { } context } && FindMethod(context.GetType(), methodName, parameters.Length) != null)
                    return context;
            return null;
        }

        private static DependencyObject Parent(DependencyObject d) => (d is Visual ? VisualTreeHelper.GetParent(d) : null) ?? LogicalTreeHelper.GetParent(d);

        private PropertyInfo Guard(object target) => target?.GetType().GetProperty("Can" + methodName, BindingFlags.Public | BindingFlags.Instance);

        private void UpdateGuard()
        {
            var target = Target();
            if (!ReferenceEquals(guardSource, target))
            {
                if (guardSource != null)
                    guardSource.PropertyChanged -= OnTargetPropertyChanged;
                guardSource = Guard(target) != null ? target as INotifyPropertyChanged : null;
                if (guardSource != null)
                    guardSource.PropertyChanged += OnTargetPropertyChanged;
            }
            var guard = Guard(target);
            if (guard != null)
                element.IsEnabled = guard.GetValue(target) is true;
        }

        private void OnTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Can" + methodName)
                Execute.OnUIThread(UpdateGuard);
        }

        /// <summary>$dataContext, $source, $this, $eventArgs, null, $this.Prop, ElementName.Prop, else a literal.</summary>
        private object Resolve(string parameter, EventArgs args)
        {
            var lower = parameter.ToLowerInvariant();
            if (lower == "$datacontext")
                return element.DataContext;
            if (lower == "$source" || lower == "$this")
                return element;
            if (lower == "$eventargs")
                return args;
            if (lower == "null")
                return null;
            if (parameter.Length > 1 && (parameter[0] == '\'' || parameter[0] == '"'))
                return parameter[1..^1];
            var dot = parameter.IndexOf('.');
            if (dot > 0 && !double.TryParse(parameter, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _))
            {
                var source = lower.StartsWith("$this") ? element : FindElement(parameter[..dot]);
                return source?.GetType().GetProperty(parameter[(dot + 1)..])?.GetValue(source);
            }
            return parameter;
        }

        private object FindElement(string name)
        {
            for (DependencyObject d = element; d != null; d = Parent(d))
                if (d is FrameworkElement fe && fe.FindName(name) is { } found)
                    return found;
            return null;
        }

        private static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return Enum.Parse(target, value.ToString(), true);
            var converter = TypeDescriptor.GetConverter(target);
            return converter.CanConvertFrom(value.GetType())
                ? converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, value)
                : Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }

        private void OnEvent(object sender, EventArgs e)
        {
            var target = Target();
            var method = target == null ? null : FindMethod(target.GetType(), methodName, parameters.Length);
            if (method == null || Guard(target)?.GetValue(target) is false)
                return;
            var types = method.GetParameters();
            var values = parameters.Select((p, i) => Coerce(Resolve(p, e), types[i].ParameterType)).ToArray();
            try
            {
                method.Invoke(target, values);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }
}
