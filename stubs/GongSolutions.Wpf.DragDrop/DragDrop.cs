// Stand-in for GongSolutions.Wpf.DragDrop's attached behaviour: IsDragSource / IsDropTarget / DropHandler on an items control.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Drags an item of an ItemsControl and drops it onto an item of an ItemsControl; the drop target's
    /// IDropTarget (DropHandler, else the control's DataContext) decides what happens.
    /// </summary>
    public static class DragDrop
    {
        private const string Format = "GongSolutions.Wpf.DragDrop";
        private static Point _startPoint;
        private static object _dragItem;
        private static Adorner _adorner;

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement element) => (bool)element.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(UIElement element, bool value) => element.SetValue(IsDragSourceProperty, value);
        public static bool GetIsDropTarget(UIElement element) => (bool)element.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement element, bool value) => element.SetValue(IsDropTargetProperty, value);
        public static IDropTarget GetDropHandler(UIElement element) => (IDropTarget)element.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement element, IDropTarget value) => element.SetValue(DropHandlerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element) return;
            element.PreviewMouseLeftButtonDown -= DragSource_MouseDown;
            element.PreviewMouseMove -= DragSource_MouseMove;
            element.PreviewMouseLeftButtonUp -= DragSource_MouseUp;
            if (!(bool)e.NewValue) return;
            element.PreviewMouseLeftButtonDown += DragSource_MouseDown;
            element.PreviewMouseMove += DragSource_MouseMove;
            element.PreviewMouseLeftButtonUp += DragSource_MouseUp;
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element) return;
            element.PreviewDragEnter -= DropTarget_DragEnter;
            element.PreviewDragOver -= DropTarget_DragOver;
            element.PreviewDragLeave -= DropTarget_DragLeave;
            element.PreviewDrop -= DropTarget_Drop;
            element.AllowDrop = (bool)e.NewValue;
            if (!(bool)e.NewValue) return;
            element.PreviewDragEnter += DropTarget_DragEnter;
            element.PreviewDragOver += DropTarget_DragOver;
            element.PreviewDragLeave += DropTarget_DragLeave;
            element.PreviewDrop += DropTarget_Drop;
        }

        /// <summary>
        /// The item of the ItemsControl (sender, or the one holding it) whose container holds the element.
        /// </summary>
        private static (object item, UIElement container) ItemAt(object sender, object originalSource)
        {
            var itemsControl = sender as ItemsControl ?? ItemsControl.GetItemsOwner(sender as DependencyObject);
            if (itemsControl == null || originalSource is not DependencyObject source) return (null, null);
            if (itemsControl.ContainerFromElement(source) is not UIElement container) return (null, null);
            var item = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
            return item == DependencyProperty.UnsetValue ? (null, null) : (item, container);
        }

        private static void DragSource_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);
            _dragItem = ItemAt(sender, e.OriginalSource).item;
        }

        private static void DragSource_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _dragItem = null;
        }

        private static void DragSource_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragItem == null || e.LeftButton != MouseButtonState.Pressed) return;
            var delta = e.GetPosition(null) - _startPoint;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance) return;
            var item = _dragItem;
            _dragItem = null;
            System.Windows.DragDrop.DoDragDrop((DependencyObject)sender, new DataObject(Format, item), DragDropEffects.Move | DragDropEffects.Copy);
            RemoveAdorner();
        }

        private static DropInfo Handle(object sender, DragEventArgs e, Action<IDropTarget, IDropInfo> call)
        {
            var element = (FrameworkElement)sender;
            // With no DropHandler set, this stub asks the DataContext and otherwise leaves the
            // effect at its default. The library instead falls back to its default drop handler,
            // which moves or copies the dragged items.
            var handler = GetDropHandler(element) ?? element.DataContext as IDropTarget;
            var (item, container) = ItemAt(sender, e.OriginalSource);
            var info = new DropInfo
            {
                Data = e.Data.GetDataPresent(Format) ? e.Data.GetData(Format) : null,
                TargetItem = item,
                TargetContainer = container
            };
            if (handler != null) call(handler, info);
            e.Effects = info.Effects;
            e.Handled = true;
            return info;
        }

        private static void DropTarget_DragEnter(object sender, DragEventArgs e)
        {
            Handle(sender, e, (h, i) => h.DragEnter(i));
        }

        private static void DropTarget_DragOver(object sender, DragEventArgs e)
        {
            var info = Handle(sender, e, (h, i) => h.DragOver(i));
            if (_adorner?.AdornedElement == info.TargetContainer && _adorner?.GetType() == info.DropTargetAdorner) return;
            RemoveAdorner();
            if (info.DropTargetAdorner == null || info.TargetContainer == null || info.Effects == DragDropEffects.None) return;
            var layer = AdornerLayer.GetAdornerLayer(info.TargetContainer);
            if (layer == null) return;
            _adorner = (Adorner)Activator.CreateInstance(info.DropTargetAdorner, info.TargetContainer);
            layer.Add(_adorner);
        }

        private static void DropTarget_DragLeave(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            Handle(sender, e, (h, i) => h.DragLeave(i));
        }

        private static void DropTarget_Drop(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            Handle(sender, e, (h, i) => h.Drop(i));
        }

        private static void RemoveAdorner()
        {
            if (_adorner == null) return;
            AdornerLayer.GetAdornerLayer(_adorner.AdornedElement)?.Remove(_adorner);
            _adorner = null;
        }
    }
}
