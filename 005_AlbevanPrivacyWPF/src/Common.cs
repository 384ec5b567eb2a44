/*
 * Shared types and helpers for the privacy overlay: pixelation settings, a raw captured frame
 * buffer, the status values that drive the capture loop, and error codes. The extension methods
 * crop a region, either as a copy or in place, and pixelate a Bgra32 image by filling each square
 * block with its average colour.
 */
using System.Windows;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;
using YoloV8.Predict;
using Rectangle = SixLabors.ImageSharp.Rectangle;

namespace Albevan.Privacy.WPF;

/// <summary>
/// BlockSize is the side in pixels of each mosaic square. Bounds holds margins, not a rectangle:
/// Left and Top widen a detected box to the left and top, while Width and Height carry the right
/// and bottom margins.
/// </summary>
internal class BlockConfiguration
{
    public int BlockSize { get; set; } = 10;
    public Rect Bounds { get; set; }
}

public struct CaptureFrame
{
    public int Width;
    public int Height;

    public byte[] Data;
    public int Stride;
}

public enum PredictStatus
{
    Start = 0,
    Pause = 1,
    Resume = 2,
    Stop = 3
}

/// <summary>
///     错误代码
/// </summary>
public class ErrorCode
{
    /// <summary>
    ///     成功
    /// </summary>
    public const int Success = 0;

    /// <summary>
    ///     模型路径错误
    /// </summary>
    public const int ModelPathError = 1;
}

internal static class Extension
{
    /// <summary>
    /// With clone true the source is left untouched and a new cropped image is returned, so several
    /// crops can be taken from one shared image; with clone false the image itself is cropped and
    /// the same instance is returned.
    /// </summary>
    public static Image<IPixel> Crop<IPixel>(
        this Image<IPixel> image,
        Rectangle rectangle,
        bool clone = true)
        where IPixel : unmanaged, SixLabors.ImageSharp.PixelFormats.IPixel<IPixel>
    {
        if (clone)
            return image.Clone(x =>
            {
                x.Crop(rectangle);
                return;
            });

        image.Mutate(x => x.Crop(rectangle));
        return image;
    }

    public static void ApplyMosaic(this Image<SixLabors.ImageSharp.PixelFormats.Bgra32> image,
        int blockSize = 10)
    {
        image.ProcessPixelRows(accessor =>
        {
            // Blocks tile the image from the top-left corner, and edge blocks shrink to fit: block
            // size 10 on a width of 25 gives blocks at x = 0, 10 and 20, the last one 5 pixels
            // wide.
            for (var y = 0; y < accessor.Height; y += blockSize)
            for (var x = 0; x < accessor.Width; x += blockSize)
            {
                var blockHeight = Math.Min(blockSize, accessor.Height - y);
                var blockWidth = Math.Min(blockSize, accessor.Width - x);

                var avgColor = CalcAvgColor(accessor, x, y, blockWidth, blockHeight);
                SetBlockColor(accessor, x, y, blockWidth, blockHeight, avgColor);
            }
        });
    }

    private static SixLabors.ImageSharp.PixelFormats.Bgra32
        CalcAvgColor(
            SixLabors.ImageSharp.PixelAccessor<SixLabors.ImageSharp.PixelFormats.Bgra32> accessor,
            int startX, int startY, int blockWidth, int blockHeight)
    {
        long totalR = 0;
        long totalG = 0;
        long totalB = 0;
        long totalA = 0;
        // Each block is at least 1 by 1 pixel, so the division below never sees zero; channels are
        // summed as long and each average is truncated.
        var numPixels = blockWidth * blockHeight;

        for (var y = startY; y < startY + blockHeight; y++)
        {
            var row = accessor.GetRowSpan(y);
            for (var x = startX; x < startX + blockWidth; x++)
            {
                var bgra = row[x];
                totalB += bgra.B;
                totalG += bgra.G;
                totalR += bgra.R;
                totalA += bgra.A;
            }
        }

        return new SixLabors.ImageSharp.PixelFormats.Bgra32
        (
            (byte)(totalR / numPixels),
            (byte)(totalG / numPixels),
            (byte)(totalB / numPixels),
            (byte)(totalA / numPixels));
    }

    private static void SetBlockColor(
        SixLabors.ImageSharp.PixelAccessor<SixLabors.ImageSharp.PixelFormats.Bgra32> accessor,
        int startX, int startY, int blockWidth, int blockHeight,
        SixLabors.ImageSharp.PixelFormats.Bgra32 color)
    {
        for (var y = startY; y < startY + blockHeight; y++)
        {
            var rowSpan = accessor.GetRowSpan(y);
            for (var x = startX; x < startX + blockWidth; x++) rowSpan[x] = color;
        }
    }

    public static Rect ToRect(this Rectangle rectangle)
    {
        return new Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
    }

    /// <summary>
    /// Right and Bottom go into the Width and Height slots, so the Rect carries four margins rather
    /// than a size.
    /// </summary>
    public static Rect ToRect(this Thickness thickness)
    {
        return new Rect(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);
    }
}
