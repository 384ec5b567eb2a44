// Stand-in for GongSolutions.Wpf.DragDrop's drop-target contract: IDropTarget, IDropInfo and the highlight adorner.
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Handler of drops onto an items control (DragDrop.DropHandler, or the control's DataContext).
    /// </summary>
    public interface IDropTarget
    {
        void DragEnter(IDropInfo dropInfo);
        void DragOver(IDropInfo dropInfo);
        void DragLeave(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    /// <summary>
    /// What is dragged and what it is over; the handler sets Effects and the adorner to show.
    /// </summary>
    public interface IDropInfo
    {
        object Data { get; }
        object TargetItem { get; }
        Type DropTargetAdorner { get; set; }
        DragDropEffects Effects { get; set; }
    }

    internal class DropInfo : IDropInfo
    {
        public object Data { get; set; }
        public object TargetItem { get; set; }
        public UIElement TargetContainer { get; set; }
        public Type DropTargetAdorner { get; set; }
        public DragDropEffects Effects { get; set; } = DragDropEffects.None;
    }

    /// <summary>
    /// Adorner types a handler can ask for.
    /// </summary>
    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);
    }

    /// <summary>
    /// Frames the item under the pointer.
    /// </summary>
    public class DropTargetHighlightAdorner : Adorner
    {
        private static readonly Pen Pen = new Pen(new SolidColorBrush(Color.FromRgb(0x1E, 0x90, 0xFF)), 2);
        private static readonly Brush Fill = new SolidColorBrush(Color.FromArgb(0x40, 0x1E, 0x90, 0xFF));

        public DropTargetHighlightAdorner(UIElement adornedElement) : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Fill, Pen, new Rect(AdornedElement.RenderSize));
        }
    }
}
