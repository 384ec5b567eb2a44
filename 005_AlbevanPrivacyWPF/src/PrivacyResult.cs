/*
 * Holds pixelated crops with their frame positions; Len counts four bytes per pixel, matching
 * Bgra32.
 */
using System.Windows;
using SixLabors.ImageSharp;

namespace Albevan.Privacy.WPF;

internal class PrivacyBoundBox
{
    public Image<SixLabors.ImageSharp.PixelFormats.Bgra32> Image { get; set; }

    public int Len => Image != null ? Image.Width * Image.Height * 4 : 0;

    public Rectangle Rectangle { get; set; }
}

internal class PrivacyBoundBoxResult
{
    public List<PrivacyBoundBox> Items { get; set; }
}
