// Stands in for Caliburn.Micro's WPF window manager (Caliburn.Micro.Platform): shows view models in windows and dialogs.
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>Shows view models as windows.</summary>
    public interface IWindowManager
    {
        Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);

        Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>Locates the view of a model, binds it, wraps it in a window when needed and conducts the model's life with the window.</summary>
    public class WindowManager : IWindowManager
    {
        private static readonly DependencyProperty IsDialogProperty =
            DependencyProperty.RegisterAttached("IsDialog", typeof(bool), typeof(WindowManager), new PropertyMetadata(false));

        public virtual async Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = await CreateWindowAsync(rootModel, true, context, settings);
            window.SetValue(IsDialogProperty, true);
            return window.ShowDialog();
        }

        public virtual async Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = await CreateWindowAsync(rootModel, false, context, settings);
            window.Show();
        }

        protected virtual async Task<Window> CreateWindowAsync(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = ViewLocator.LocateForModel(rootModel, null, context);
            var window = view as Window;
            if (window == null)
            {
                window = new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen };
                window.SetValue(View.IsGeneratedProperty, true);
            }
            ViewModelBinder.Bind(rootModel, window, context);
            if (isDialog)
            {
                var owner = InferOwnerOf(window);
                if (owner != null)
                {
                    window.Owner = owner;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }
            if (rootModel is IHaveDisplayName && !BindingOperations.IsDataBound(window, Window.TitleProperty)
                && window.ReadLocalValue(Window.TitleProperty) == DependencyProperty.UnsetValue)
                window.SetBinding(Window.TitleProperty, new Binding(nameof(IHaveDisplayName.DisplayName)) { Source = rootModel, Mode = BindingMode.OneWay });
            ApplySettings(window, settings);
            await new WindowConductor(rootModel, window).InitialiseAsync();
            return window;
        }

        /// <summary>The active window of the application, else its main window; never the window itself nor one not shown yet.</summary>
        protected virtual Window InferOwnerOf(Window window)
        {
            var application = Application.Current;
            if (application == null)
                return null;
            var owner = application.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? application.MainWindow;
            return owner == null || ReferenceEquals(owner, window) || !owner.IsLoaded ? null : owner;
        }

        /// <summary>Copies each setting onto the window property of the same name.</summary>
        private static void ApplySettings(Window window, IDictionary<string, object> settings)
        {
            if (settings == null)
                return;
            foreach (var pair in settings)
            {
                var property = window.GetType().GetProperty(pair.Key);
                if (property == null || !property.CanWrite)
                    continue;
                var value = pair.Value;
                if (value != null && !property.PropertyType.IsInstanceOfType(value))
                    value = Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
                property.SetValue(window, value);
                if (pair.Key is nameof(Window.Left) or nameof(Window.Top))
                    window.WindowStartupLocation = WindowStartupLocation.Manual;
            }
        }

        /// <summary>Closes a window, handing the result on as DialogResult when the window is a dialog.</summary>
        internal static void Close(Window window, bool? dialogResult)
        {
            if (dialogResult.HasValue && (bool)window.GetValue(IsDialogProperty))
                window.DialogResult = dialogResult;
            else
                window.Close();
        }

        /// <summary>Activates the model with its window, asks its guard on Closing and deactivates it on Closed.</summary>
        private sealed class WindowConductor
        {
            private readonly object model;
            private readonly Window view;
            private bool deactivatingFromView;
            private bool deactivateFromViewModel;
            private bool actuallyClosing;

            public WindowConductor(object model, Window view)
            {
                this.model = model;
                this.view = view;
            }

            public async Task InitialiseAsync()
            {
                if (model is IActivate activator)
                    await activator.ActivateAsync(CancellationToken.None);
                if (model is IDeactivate deactivatable)
                {
                    view.Closed += Closed;
                    deactivatable.Deactivated += Deactivated;
                }
                if (model is IGuardClose)
                    view.Closing += Closing;
            }

            private async void Closed(object sender, EventArgs e)
            {
                view.Closed -= Closed;
                view.Closing -= Closing;
                if (deactivateFromViewModel)
                    return;
                var deactivatable = (IDeactivate)model;
                deactivatable.Deactivated -= Deactivated;
                deactivatingFromView = true;
                try
                {
                    await deactivatable.DeactivateAsync(true, CancellationToken.None);
                }
                finally
                {
                    deactivatingFromView = false;
                }
            }

            private Task Deactivated(object sender, DeactivationEventArgs e)
            {
                if (!e.WasClosed)
                    return Task.CompletedTask;
                ((IDeactivate)model).Deactivated -= Deactivated;
                if (deactivatingFromView)
                    return Task.CompletedTask;
                deactivateFromViewModel = true;
                actuallyClosing = true;
                view.Close();
                actuallyClosing = false;
                deactivateFromViewModel = false;
                return Task.CompletedTask;
            }

            private async void Closing(object sender, CancelEventArgs e)
            {
                if (e.Cancel)
                    return;
                if (actuallyClosing)
                {
                    actuallyClosing = false;
                    return;
                }
                var guard = ((IGuardClose)model).CanCloseAsync(CancellationToken.None);
                if (guard.IsCompletedSuccessfully)
                {
                    e.Cancel = !guard.Result;
                    return;
                }
                e.Cancel = true;
                var dialogResult = view.DialogResult;
                if (!await guard)
                    return;
                actuallyClosing = true;
                Close(view, dialogResult);
            }
        }
    }
}
