/*
 * Overlays pixelated squares on the regions a YOLOv8 detector finds in another visual. Setting
 * Status to Start launches a background loop gated by an AutoResetEvent. Each pass renders
 * CaptureVisual on the UI thread into a buffer sized to this element, runs prediction off the UI
 * thread, and pixelates each widened box. It then replaces the element's children with one
 * DrawingVisual holding the crops. Pause and Stop take the event's signal so the loop blocks
 * between frames, and Resume gives it back.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using YoloV8.Predict;
using Rectangle = SixLabors.ImageSharp.Rectangle;

namespace Albevan.Privacy.WPF;

/// <summary>
///     肖像打码元素 WPF
/// </summary>
public class MosaicVisualElement : FrameworkElement
{
    /// <summary>
    /// The loop waits on this before each frame and sets it after. Whoever takes the signal in
    /// between stops the loop until it is set again.
    /// </summary>
    private AutoResetEvent _predictResetEvent;
    /// <summary>
    /// Holds the task that took the signal during a pause; Stop awaits it instead of taking the
    /// signal a second time.
    /// </summary>
    private Task _pauseTask;

    private DrawingVisual _captureDrawingVisual;
    /// <summary>
    /// Sized to the element; set to null on resize so the next capture allocates a new target and a
    /// matching buffer.
    /// </summary>
    private RenderTargetBitmap _targetBitmap;
    private VisualCollection _visuals;

    /// <summary>
    /// Read by the worker thread on every frame, so BlockSize and BlockMargin changes apply from
    /// the next frame.
    /// </summary>
    private BlockConfiguration _blockConfiguration;
    private CaptureFrame _captureFrame;

    public float Iou
    {
        get => (float)GetValue(IouProperty);
        set => SetValue(IouProperty, value);
    }

    public static readonly DependencyProperty IouProperty = DependencyProperty.Register(
        "Iou", typeof(float), typeof(MosaicVisualElement), new PropertyMetadata(0.45f, OnIouChanged));

    /// <summary>
    /// Writes into the predictor's shared configuration, so the value is common to every element.
    /// It has no effect until PrivacyPredictorSDK.Init has succeeded, and the default reaches the
    /// predictor only if the property changes.
    /// </summary>
    private static void OnIouChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        PrivacyPredictorSDK.SetIou((float)e.NewValue);
    }

    public float Confidence
    {
        get => (float)GetValue(ConfidenceProperty);
        set => SetValue(ConfidenceProperty, value);
    }

    public static readonly DependencyProperty ConfidenceProperty = DependencyProperty.Register(
        "Confidence", typeof(float), typeof(MosaicVisualElement), new PropertyMetadata(0.3f, OnConfidenceChanged));

    private static void OnConfidenceChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        PrivacyPredictorSDK.SetConfidence((float)e.NewValue);
    }

    public PredictStatus Status
    {
        get => (PredictStatus)GetValue(StatusProperty);
        set => SetValue(StatusProperty, value);
    }

    public static readonly DependencyProperty StatusProperty = DependencyProperty.Register(
        "Status", typeof(PredictStatus), typeof(MosaicVisualElement),
        new PropertyMetadata(PredictStatus.Stop, OnStatusChanged));

    /// <summary>
    /// The callback fires only on change, so the default Stop does nothing at load. Start must come
    /// first, because Pause, Resume and Stop act on the event it creates and do nothing while that
    /// event is null.
    /// </summary>
    private static void OnStatusChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is not MosaicVisualElement sender) return;
        switch (sender.Status)
        {
            case PredictStatus.Start:
                sender.StartCaptureThread();
                break;
            case PredictStatus.Pause:
                sender.PauseCaptureThread();
                break;
            case PredictStatus.Resume:
                sender.ResumeCaptureThread();
                break;
            case PredictStatus.Stop:
                sender.StopCaptureThread();
                break;
        }
    }


    public static readonly DependencyProperty CaptureVisualProperty =
        DependencyProperty.Register(nameof(CaptureVisual), typeof(Visual), typeof(MosaicVisualElement),
            new PropertyMetadata());

    public Visual CaptureVisual
    {
        get => (Visual)GetValue(CaptureVisualProperty);
        set => SetValue(CaptureVisualProperty, value);
    }

    public static readonly DependencyProperty BlockSizeProperty =
        DependencyProperty.Register(nameof(BlockSize), typeof(int), typeof(MosaicVisualElement),
            new PropertyMetadata(10, OnBlockSizeChanged));

    public int BlockSize
    {
        get => (int)GetValue(BlockSizeProperty);
        set => SetValue(BlockSizeProperty, value);
    }

    private static void OnBlockSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not MosaicVisualElement sender) return;
        sender._blockConfiguration.BlockSize = (int)e.NewValue;
    }

    public static readonly DependencyProperty BlockMarginProperty =
        DependencyProperty.Register(nameof(BlockMargin), typeof(Thickness), typeof(MosaicVisualElement),
            new PropertyMetadata(new Thickness(0), OnBlockMarginChanged));

    public Thickness BlockMargin
    {
        get => (Thickness)GetValue(BlockMarginProperty);
        set => SetValue(BlockMarginProperty, value);
    }

    private static void OnBlockMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not MosaicVisualElement sender) return;
        sender._blockConfiguration.Bounds = ((Thickness)e.NewValue).ToRect();
    }

    /// <summary>
    /// Copies size bytes from the managed array to the destination pointer; used to fill a
    /// WriteableBitmap back buffer.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", SetLastError = true)]
    static extern void RtlMoveMemory(IntPtr dest, byte[] src, int size);

    /// <summary>
    /// Exposing _visuals through these overrides is what makes WPF render the mosaic DrawingVisual
    /// as this element's child.
    /// </summary>
    protected override int VisualChildrenCount => _visuals?.Count ?? 0;

    protected override Visual GetVisualChild(int index)
    {
        if (index < 0 || index >= _visuals?.Count)
            throw new ArgumentOutOfRangeException();

        return _visuals?[index];
    }

    static MosaicVisualElement()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MosaicVisualElement),
            new FrameworkPropertyMetadata(typeof(MosaicVisualElement)));
    }

    public MosaicVisualElement()
    {
        _visuals = new VisualCollection(this);
        _blockConfiguration = new BlockConfiguration { BlockSize = 10, Bounds = new Rect(0, 0, 0, 0) };
        _captureFrame = new CaptureFrame();
    }

    private void StartCaptureThread()
    {
        // Created signalled, so the first WaitOne passes at once and the first frame is captured
        // without waiting.
        _predictResetEvent = new AutoResetEvent(true);
        _pauseTask = null;
        _captureDrawingVisual = new DrawingVisual();

        var task = Task.Run(async () =>
        {
            // The loop ends only if the event becomes null; Stop leaves it blocked on WaitOne
            // instead.
            while (_predictResetEvent?.WaitOne() == true)
            {
                try
                {
                if (GetCaptureVisualData())
                {
                    // Copying the struct fixes Width and Height for this pass even if a resize
                    // changes the field; the Data array is still shared.
                    var frame = _captureFrame;
                    // The image holds its own copy of the pixels, so the shared buffer can be
                    // refilled next pass; the image is disposed when this pass ends.
                    using var image = GetPredictorImageAsync(frame);

                    //推理
                    var predictResult = await PrivacyPredictorSDK.PredictAsync(image);
                    if (predictResult != null && predictResult.Boxes.Length > 0)
                    {
                        //创建矩形框
                        var boundBoxs = CreateMosaicBoundBox(
                            image,
                            predictResult.Boxes,
                            frame);

                        //绘制矩形框
                        await DrawMosaicBoundBox(boundBoxs.Items);
                    }
                    else
                    {
                        // With no detections, including the null returned before Init, the
                        // previous overlay is cleared so old mosaics do not stay on screen.
                        await Dispatcher.BeginInvoke((Action)(() => _visuals?.Clear()));
                    }
                }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex);
                }

                // Hands the signal back. If a pause or stop task is already waiting, this releases
                // that task instead, and the loop's next WaitOne blocks.
                _predictResetEvent?.Set();
            }
        });
    }

    private async void StopCaptureThread()
    {
        // When paused, the pause task already holds the signal. Otherwise a new task takes it
        // after the current pass, so the teardown below runs only once the loop is blocked.
        await (_pauseTask ?? Task.Run(() =>
        {
            _predictResetEvent?.Reset();
            _predictResetEvent?.WaitOne();
        }));
        _pauseTask = null;

        _captureDrawingVisual = null;

        if (_targetBitmap != null)
        {
            _targetBitmap.Clear();
            _targetBitmap = null;
        }

        _visuals?.Clear();
        if (_captureFrame.Data != null) Array.Clear(_captureFrame.Data);
    }

    private async void PauseCaptureThread()
    {
        // Reset drops any pending signal, then WaitOne blocks until the current pass finishes and
        // sets the event. Clearing after that keeps a pass in flight from redrawing the overlay.
        await (_pauseTask = Task.Run(() =>
        {
            _predictResetEvent?.Reset();
            _predictResetEvent?.WaitOne();
        }));

        _visuals?.Clear();
    }

    private async void ResumeCaptureThread()
    {
        _pauseTask = null;
        // Reset then Set leaves one signal, which releases the loop blocked on WaitOne.
        await Task.Run(() =>
        {
            _predictResetEvent?.Reset();
            _predictResetEvent?.Set();
        });
    }

    private bool GetCaptureVisualData()
    {
        // Runs synchronously on the UI thread, which owns the visual and render target; the worker
        // waits here. A false result sends the loop straight to its next pass.
        return Dispatcher.Invoke(() =>
        {
            if (CaptureVisual == null) return false;

            if (_targetBitmap == null)
            {
                if (_targetBitmap == null)
                    _targetBitmap = new RenderTargetBitmap(_captureFrame.Width, _captureFrame.Height, 96, 96,
                        PixelFormats.Default);

                // Stride is bytes per row: 640 pixels at 32 bits per pixel gives 640 * 4 = 2560
                // bytes, and the buffer holds PixelHeight such rows.
                _captureFrame.Stride = _targetBitmap.PixelWidth * (_targetBitmap.Format.BitsPerPixel / 8);
                _captureFrame.Data = new byte[_targetBitmap.PixelHeight * _captureFrame.Stride];
            }

            using (var drawingContext = _captureDrawingVisual.RenderOpen())
            {
                var visualBrush = new VisualBrush(CaptureVisual)
                {
                    Stretch = Stretch.None
                };
                drawingContext.DrawRectangle(visualBrush, null,
                    new Rect(0, 0, _captureFrame.Width, _captureFrame.Height));
                drawingContext.Close();
            }
            
            // Clear after copying empties the target, so the next Render does not draw over the
            // previous frame.
            _targetBitmap.Render(CaptureVisual);
            _targetBitmap.CopyPixels(_captureFrame.Data, _captureFrame.Stride, 0);
            _targetBitmap.Clear();

            return true;
        });
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        // Frame size follows the render size, truncated to whole pixels. Dropping the target makes
        // the next capture rebuild both it and the buffer at the new size.
        _captureFrame.Width = (int)sizeInfo.NewSize.Width;
        _captureFrame.Height = (int)sizeInfo.NewSize.Height;

        if (_captureFrame.Data != null)
        {
            Array.Clear(_captureFrame.Data);
        }

        _targetBitmap = null;
    }

    /// <summary>
    /// Reads the captured bytes as Bgra32 pixels; LoadPixelData copies them into a new image, so
    /// the result does not depend on the pinned buffer.
    /// </summary>
    private Image<Bgra32> GetPredictorImageAsync(CaptureFrame capture)
    {
        unsafe
        {
            fixed (byte* ptr = &capture.Data[0])
            {
                Image<Bgra32> image = Image.LoadPixelData<Bgra32>(
                    new ReadOnlySpan<Bgra32>(ptr, capture.Data.Length),
                    capture.Width,
                    capture.Height);
                return image;
            }
        }
    }

    /// <summary>
    /// Boxes are handled in parallel, each cropping its own copy from the shared image and
    /// pixelating it. The lock serialises the adds, so item order need not follow box order. The
    /// caller disposes the crops.
    /// </summary>
    private PrivacyBoundBoxResult CreateMosaicBoundBox(Image<Bgra32> image, BoundingBox[] boundingBoxes,
        CaptureFrame frame)
    {
        var _boundBoxs = new PrivacyBoundBoxResult
        {
            Items = []
        };
        Parallel.ForEach(boundingBoxes, box =>
        {
            if (box.Bounds.Width > 0 && box.Bounds.Height > 0)
            {
                Rectangle rectangle = GetBlockMarginBounds(box.Bounds, _blockConfiguration.Bounds, frame);
                var temp = image.Crop<Bgra32>(rectangle);
                temp.ApplyMosaic(_blockConfiguration.BlockSize);

                lock (_boundBoxs.Items)
                {
                    _boundBoxs.Items.Add(new PrivacyBoundBox()
                    {
                        Image = temp,
                        Rectangle = rectangle
                    });
                }
            }
        });

        return _boundBoxs;
    }
    
    /// <summary>
    /// The margin widens the box to the left and top, clamped at zero, and to the right and
    /// bottom, capped at the frame edges.
    /// </summary>
    private Rectangle GetBlockMarginBounds(Rectangle rectangle, Rect rect, CaptureFrame frame)
    {
        // Example: a box spanning X 50 to 150 and Y 40 to 120, margins left 10, top 5, right 20
        // and bottom 20, in a 160 by 130 frame. This gives left 40, top 35, width min(170, 160) -
        // 40 = 120 and height min(140, 130) - 35 = 95.
        var left = (int)Math.Max(rectangle.X - rect.Left, 0);
        var top = (int)Math.Max(rectangle.Y - rect.Top, 0);
        return new Rectangle(
            left,
            top,
            (int)Math.Min(rectangle.Right + rect.Width, frame.Width) - left,
            (int)Math.Min(rectangle.Bottom + rect.Height, frame.Height) - top
        );
    }

    /// <summary>
    /// Completes once the UI-thread action has run, so the loop signals the next pass only after
    /// the crops are drawn and disposed.
    /// </summary>
    private async Task DrawMosaicBoundBox(List<PrivacyBoundBox> boxes)
    {
        if (boxes.Count <= 0) return;

        await Dispatcher.BeginInvoke((Action)(() =>
        {
            // Replaces the previous overlay. Frame coordinates serve directly as element units
            // because the capture is at 96 DPI.
            _visuals?.Clear();
            var visual = new DrawingVisual();

            using (var dc = visual.RenderOpen())
            {
                foreach (var i in boxes)
                {
                    if (i != null)
                    {
                        var writeableBitmap = GetWriteableBitmap(i.Image, i.Len);
                        dc.DrawImage(writeableBitmap, i.Rectangle.ToRect());
                        i.Image.Dispose();
                        writeableBitmap = null;
                    }
                }
            }

            _visuals?.Add(visual);
        }));
    }

    /// <summary>
    /// Copies the image out as tightly packed Bgra32 bytes, dataLen being width * height * 4, into
    /// the back buffer of a new WriteableBitmap. The dirty rect covers the whole bitmap, so WPF
    /// refreshes it on Unlock.
    /// </summary>
    private WriteableBitmap GetWriteableBitmap(Image<Bgra32> frame, int dataLen)
    {
        Span<byte> pixelData = new byte[dataLen];
        frame.Frames[0].CopyPixelDataTo(pixelData);

        WriteableBitmap writeableBitmap = new WriteableBitmap(frame.Width,
            frame.Height, 96d, 96d,
            PixelFormats.Bgra32, null);

        writeableBitmap.Lock();
        writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, frame.Width, frame.Height));
        RtlMoveMemory(writeableBitmap.BackBuffer, pixelData.ToArray(), dataLen);
        writeableBitmap.Unlock();
        return writeableBitmap;
    }
}
