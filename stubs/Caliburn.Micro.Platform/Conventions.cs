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

    /// <summary><c>cal:Message.Attach="Method"</c>: the element's default event calls the method of the same name on its data context.</summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FrameworkElement element || e.NewValue is not string text)
                return;
            foreach (var method in text.Split(';').Select(m => m.Trim()).Where(m => m.Length > 0))
                ActionMessage.Hook(element, method, null);
        }
    }

    /// <summary>Calls a view model method from an element's Click and keeps the element enabled as its <c>Can…</c> guard says.</summary>
    internal sealed class ActionMessage
    {
        private readonly FrameworkElement element;
        private readonly string methodName;
        private readonly object fixedTarget;
        private INotifyPropertyChanged guardSource;

        private ActionMessage(FrameworkElement element, string methodName, object fixedTarget)
        {
            this.element = element;
            this.methodName = methodName;
            this.fixedTarget = fixedTarget;
        }

        public static void Hook(FrameworkElement element, string methodName, object target)
        {
            var action = new ActionMessage(element, methodName, target);
            if (element is ButtonBase button)
                button.Click += (s, e) => action.Invoke();
            else if (element is MenuItem item)
                item.Click += (s, e) => action.Invoke();
            else
                element.MouseLeftButtonUp += (s, e) => action.Invoke();
            if (target == null)
                element.DataContextChanged += (s, e) => action.UpdateGuard();
            action.UpdateGuard();
        }

        public static MethodInfo FindMethod(Type type, string name) =>
            type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);

        /// <summary>The given target, else the nearest data context up the tree that has the method.</summary>
        private object Target()
        {
            if (fixedTarget != null)
                return fixedTarget;
            for (DependencyObject d = element; d != null; d = (d is Visual ? VisualTreeHelper.GetParent(d) : null) ?? LogicalTreeHelper.GetParent(d))
                if (d is FrameworkElement { DataContext: { } context } && FindMethod(context.GetType(), methodName) != null)
                    return context;
            return null;
        }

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

        private void Invoke()
        {
            var target = Target();
            var method = target == null ? null : FindMethod(target.GetType(), methodName);
            if (method == null || Guard(target)?.GetValue(target) is false)
                return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }
}
