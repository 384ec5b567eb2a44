// Stand-in for SunTaiLibrary's DiagramListBox: a list box laid out as a diagram, whose items are boxes placed and
// sized by the item's Left/Top/Width/Height (with an optional SizeRatio), moved and resized with the mouse.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace SunTaiLibrary.Controls
{
    /// <summary>
    /// Items sit on a canvas; each item's Left, Top, Width, Height (device-independent units) and IsSelected are
    /// bound two-way to its box, and SizeRatio (width/height, ≤0 = free) locks the box's shape.
    /// </summary>
    public class DiagramListBox : ListBox
    {
        public const double DefaultItemWidth = 160;
        public const double DefaultItemHeight = 90;

        public DiagramListBox()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)));
        }

        protected override DependencyObject GetContainerForItemOverride() => new DiagramListBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is DiagramListBoxItem;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is not DiagramListBoxItem box || ReferenceEquals(box, item)) return;
            box.SetBinding(Canvas.LeftProperty, new Binding("Left") { Mode = BindingMode.TwoWay });
            box.SetBinding(Canvas.TopProperty, new Binding("Top") { Mode = BindingMode.TwoWay });
            box.SetBinding(WidthProperty, new Binding("Width") { Mode = BindingMode.TwoWay });
            box.SetBinding(HeightProperty, new Binding("Height") { Mode = BindingMode.TwoWay });
            box.SetBinding(ListBoxItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
            box.SetBinding(DiagramListBoxItem.SizeRatioProperty, new Binding("SizeRatio"));
            // An item without a size gets the default one, written back to the item
            if (!(box.Width > 0)) box.SetCurrentValue(WidthProperty, DefaultItemWidth);
            if (!(box.Height > 0)) box.SetCurrentValue(HeightProperty, box.SizeRatio > 0 ? box.Width / box.SizeRatio : DefaultItemHeight);
        }
    }

    /// <summary>
    /// One box of the diagram: drag its body to move it, its corner to resize it.
    /// </summary>
    [TemplatePart(Name = "PART_Move", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_Resize", Type = typeof(Thumb))]
    public class DiagramListBoxItem : ListBoxItem
    {
        private const double MinSize = 20;

        public static readonly DependencyProperty SizeRatioProperty = DependencyProperty.Register(
            nameof(SizeRatio), typeof(double), typeof(DiagramListBoxItem), new PropertyMetadata(-1.0, OnSizeRatioChanged));

        public double SizeRatio
        {
            get => (double)GetValue(SizeRatioProperty);
            set => SetValue(SizeRatioProperty, value);
        }

        static DiagramListBoxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DiagramListBoxItem), new FrameworkPropertyMetadata(typeof(DiagramListBoxItem)));
        }

        private static void OnSizeRatioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (DiagramListBoxItem)d;
            if ((double)e.NewValue > 0 && box.Width > 0)
                box.SetCurrentValue(HeightProperty, box.Width / (double)e.NewValue);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Move") is Thumb move)
            {
                move.DragStarted += (s, e) => Select();
                move.DragDelta += (s, e) =>
                {
                    SetCurrentValue(Canvas.LeftProperty, Math.Max(0, Value(Canvas.GetLeft(this)) + e.HorizontalChange));
                    SetCurrentValue(Canvas.TopProperty, Math.Max(0, Value(Canvas.GetTop(this)) + e.VerticalChange));
                };
            }
            if (GetTemplateChild("PART_Resize") is Thumb resize)
            {
                resize.DragStarted += (s, e) => Select();
                resize.DragDelta += (s, e) =>
                {
                    var width = Math.Max(MinSize, ActualWidth + e.HorizontalChange);
                    SetCurrentValue(WidthProperty, width);
                    SetCurrentValue(HeightProperty, SizeRatio > 0 ? width / SizeRatio : Math.Max(MinSize, ActualHeight + e.VerticalChange));
                };
            }
        }

        private void Select()
        {
            SetCurrentValue(IsSelectedProperty, true);
            Focus();
        }

        private static double Value(double d) => double.IsNaN(d) ? 0 : d;
    }
}
