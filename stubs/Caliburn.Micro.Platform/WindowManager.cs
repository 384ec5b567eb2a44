// Stands in for Caliburn.Micro's WPF window manager (Caliburn.Micro.Platform): shows view models in windows and dialogs.
using System.ComponentModel;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>Shows view models as windows.</summary>
    public interface IWindowManager
    {
        Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);

        Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>Puts a model's view in a window (its own, or a plain one made around it), activates the model and shows the window.</summary>
    public class WindowManager : IWindowManager
    {
        /// <summary>Shows the model modally, over the window in use; returns the window's DialogResult.</summary>
        public async Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null) =>
            (await OpenAsync(rootModel, context, settings, true)).ShowDialog();

        public async Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null) =>
            (await OpenAsync(rootModel, context, settings, false)).Show();

        private static async Task<Window> OpenAsync(object model, object context, IDictionary<string, object> settings, bool modal)
        {
            var view = ViewFinder.ViewFor(model, context);
            var window = view as Window
                ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            var tie = new WindowTie(model, window, modal, !ReferenceEquals(view, window));
            ViewFinder.Bind(model, window, context);
            // A window that names no title of its own shows the model's name.
            if (model is IHaveDisplayName && window.ReadLocalValue(Window.TitleProperty) == DependencyProperty.UnsetValue)
                window.SetBinding(Window.TitleProperty, nameof(IHaveDisplayName.DisplayName));
            var app = Application.Current;
            var owner = app?.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive) ?? app?.MainWindow;
            if (modal && owner != null && owner != window && owner.IsLoaded)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            // Each setting goes to the window property of its name; a given position wins over centring.
            foreach (var (name, value) in settings ?? new Dictionary<string, object>())
            {
                window.GetType().GetProperty(name)?.SetValue(window, value);
                if (name is nameof(Window.Left) or nameof(Window.Top))
                    window.WindowStartupLocation = WindowStartupLocation.Manual;
            }
            await tie.StartAsync();
            return window;
        }
    }

    /// <summary>
    /// One model shown in one window, from activation to the end: the window's closing asks the model's guard,
    /// the window's end deactivates (closes) the model, and a model deactivated with close takes its window with it.
    /// </summary>
    internal sealed class WindowTie
    {
        private static readonly DependencyProperty TieProperty =
            DependencyProperty.RegisterAttached("Tie", typeof(WindowTie), typeof(WindowTie));

        private enum Stage { Open, Agreed, Over }

        private readonly object model;
        private readonly Window window;
        private readonly bool modal;
        private Stage stage;

        public WindowTie(object model, Window window, bool modal, bool wrapsView)
        {
            this.model = model;
            this.window = window;
            this.modal = modal;
            WrapsView = wrapsView;
            window.SetValue(TieProperty, this);
        }

        /// <summary>The window was made by the window manager around a view that is not a window.</summary>
        public bool WrapsView { get; }

        /// <summary>The tie of a window the window manager showed, else null.</summary>
        public static WindowTie Of(object view) => (view as Window)?.GetValue(TieProperty) as WindowTie;

        public async Task StartAsync()
        {
            window.Closing += OnWindowClosing;
            window.Closed += OnWindowClosed;
            if (model is IDeactivate closable)
                closable.Deactivated += OnModelDeactivated;
            if (model is IActivate activatable)
                await activatable.ActivateAsync(CancellationToken.None);
        }

        /// <summary>Ends the window; a modal one gets the result as its DialogResult.</summary>
        public void Close(bool? result)
        {
            if (modal && result.HasValue)
                window.DialogResult = result;
            else
                window.Close();
        }

        /// <summary>Until the model agrees the window stays; an answer still to come holds the close and repeats it on yes.</summary>
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (e.Cancel || stage != Stage.Open || model is not IGuardClose guard)
                return;
            var answer = guard.CanCloseAsync(CancellationToken.None);
            if (answer.IsCompletedSuccessfully)
                e.Cancel = !answer.Result;
            else
            {
                e.Cancel = true;
                CloseOnYes(answer, window.DialogResult);
            }
        }

        private async void CloseOnYes(Task<bool> answer, bool? result)
        {
            if (!await answer || stage != Stage.Open)
                return;
            stage = Stage.Agreed;
            Close(result);
        }

        private async void OnWindowClosed(object sender, EventArgs e)
        {
            window.Closing -= OnWindowClosing;
            window.Closed -= OnWindowClosed;
            if (stage == Stage.Over)
                return;
            stage = Stage.Over;
            if (model is IDeactivate closable)
            {
                closable.Deactivated -= OnModelDeactivated;
                await closable.DeactivateAsync(true, CancellationToken.None);
            }
        }

        private Task OnModelDeactivated(object sender, DeactivationEventArgs e)
        {
            if (e.WasClosed && stage != Stage.Over)
            {
                stage = Stage.Over;
                ((IDeactivate)model).Deactivated -= OnModelDeactivated;
                window.Close();
            }
            return Task.CompletedTask;
        }
    }
}
