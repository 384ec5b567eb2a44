/*
 * Loads images for WPF display and writes resized copies to disk with System.Drawing. The
 * BitmapImage loaders take a path or URI and, except ViewImage, fall back to the
 * ConstValue.Logo_Small image and log the error when the file is missing or loading throws. The
 * path and stream overloads of MakeThumbnail open an Image and pass it to the Image overload,
 * which crops or scales it, saves it and disposes it. DownLoadImage uses the path overload to turn
 * a downloaded avatar into a thumbnail. GetPictureData feeds ConverToBase64, and CompressionImage
 * re-renders image bytes to a new width-to-height ratio.
 */
using Infrastructure;
using NLog;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Windows.Media.Imaging;

namespace CybeLix.RenbeNor
{
    public static class ImageCommon
    {
        /// <summary>
        /// 操作事件图片日志
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static BitmapImage? GetImageByPath(string path)
        {
            try
            {
                if (System.IO.File.Exists(path))
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    // The bytes are read into memory and decoded from that stream, so the file is
                    // not left open or locked. OnLoad decodes during EndInit, and Freeze makes the
                    // image read-only and usable from any thread.
                    image.StreamSource = new MemoryStream(System.IO.File.ReadAllBytes(path));
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
                else
                {
                    // A missing file and a load error both give the small logo rather than null.
                    return new BitmapImage(new Uri(ConstValue.Logo_Small, UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception ex)
            {
                _logger.Error("GetImageByPath--" + ex.Message);
                return new BitmapImage(new Uri(ConstValue.Logo_Small, UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// 查看大图，解决大图无法变大
        /// </summary>
        /// <param name="fileUri"></param>
        /// <returns></returns>
        public static BitmapImage ViewImage(string fileUri)
        {
            BitmapImage result = new BitmapImage();
            result.BeginInit();
            // This method has no try and no fallback. A relative or malformed fileUri makes the
            // Uri constructor throw, and the image is neither frozen nor given a cache option.
            result.UriSource = new Uri(fileUri, UriKind.Absolute);
            result.EndInit();
            return result;
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static System.Windows.Media.ImageSource GetImage(string path)
        {
            try
            {
                // Uses BitmapImage's default settings. Exceptions from the constructor, such as a
                // malformed path, are logged and replaced by the logo.
                return new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                _logger.Error("GetImage--" + ex.Message);
                return new BitmapImage(new Uri(ConstValue.Logo_Small, UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// 获取位图类型图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static BitmapImage GetBitmapImageByImage(string path)
        {
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                // 核心：OnLoad表示立即加载，后续关闭资源
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                // Decoding happens at EndInit, so a missing or corrupt file throws inside this try
                // and yields the logo.
                image.EndInit();
                image.Freeze(); // 可选：冻结图片，优化性能
                return image;
            }
            catch (Exception ex)
            {
                _logger.Error("GetBitmapImageByImage--" + ex.Message);
                return new BitmapImage(new Uri(ConstValue.Logo_Small, UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// 获取图片
        /// 不冻结图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static System.Windows.Media.ImageSource GetImageNoFreezeByPath(string path)
        {
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                // 核心：OnLoad表示立即加载，后续关闭资源
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                image.EndInit();
                // Same as GetBitmapImageByImage, except the result is not frozen. It stays
                // modifiable but can only be used on the thread that created it.
                return image;
            }
            catch (Exception ex)
            {
                _logger.Error("GetImageNoFreezeByPath--" + ex.Message);
                return new BitmapImage(new Uri(ConstValue.Logo_Small, UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// 判断当前存在该头像
        /// </summary>
        /// <param name="avaterPath">头像保存的路径</param>
        public static bool IsExistAvater(string avaterPath)
        {
            if (File.Exists(avaterPath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="originalImage">源图路径（物理路径）</param>
        /// <param name="thumbnailPath">缩略图路径（物理路径）</param>
        /// <param name="width">缩略图宽度</param>
        /// <param name="height">缩略图高度</param>
        /// <param name="mode">生成缩略图的方式</param>
        /// <param name="imageType">图片类型eg：jpg，png</param>
        public static void MakeThumbnail(Image originalImage, string thumbnailPath, int width = 45, int height = 45, string mode = "HW", string imageType = "png")
        {
            // towidth and toheight set the output size, while x, y, ow and oh choose the source
            // rectangle, which by default is the whole image.
            int towidth = width;
            int toheight = height;
            int x = 0;
            int y = 0;
            int ow = originalImage.Width;
            int oh = originalImage.Height;

            // W keeps the width and derives the height, and H keeps the height and derives the
            // width. Cut crops a centred part of the source to the target ratio, and HW or any
            // other string stretches to exactly width by height. Integer division truncates: a
            // 400x200 source in W mode with width 45 gets height 200*45/400 = 22.
            switch (mode)
            {
                case "W":
                    toheight = originalImage.Height * width / originalImage.Width;
                    break;
                case "H":
                    towidth = originalImage.Width * height / originalImage.Height;
                    break;
                case "Cut":
                    // For a 400x200 source and a 45x45 target, 2.0 > 1.0, so the source is wider:
                    // a 200x200 region is taken at x = (400-200)/2 = 100, trimming both sides. A
                    // taller source keeps its full width and is trimmed equally at top and bottom.
                    if ((double)originalImage.Width / (double)originalImage.Height > (double)towidth / (double)toheight)
                    {
                        oh = originalImage.Height;
                        ow = originalImage.Height * towidth / toheight;
                        y = 0;
                        x = (originalImage.Width - ow) / 2;
                    }
                    else
                    {
                        ow = originalImage.Width;
                        oh = originalImage.Width * height / towidth;
                        x = 0;
                        y = (originalImage.Height - oh) / 2;
                    }
                    break;
                case "HW":
                default:
                    break;
            }

            Image bitmap = new Bitmap(towidth, toheight);

            Graphics g = Graphics.FromImage(bitmap);

            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.HighQuality;

            // The canvas starts transparent, which only shows in formats that keep alpha such as
            // PNG. The chosen source rectangle is scaled to fill the whole output.
            g.Clear(Color.Transparent);
            g.DrawImage(originalImage, new Rectangle(0, 0, towidth, toheight),
                new Rectangle(x, y, ow, oh),
                GraphicsUnit.Pixel);

            try
            {
                // imageType is matched case-insensitively. jpg, gif, bmp and png map to their
                // formats, and anything else, including jpeg, is saved as JPEG.
                switch (imageType.ToLower())
                {
                    case "gif":
                        bitmap.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Gif);
                        break;
                    case "jpg":
                        bitmap.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                    case "bmp":
                        bitmap.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;
                    case "png":
                        bitmap.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                    default:
                        bitmap.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Save failures propagate to the caller after the finally block has disposed
                // everything.
                throw ex;
            }
            finally
            {
                // The source image is disposed here, so the caller hands over ownership of
                // originalImage and must not use it afterwards.
                originalImage.Dispose();
                bitmap.Dispose();
                g.Dispose();
            }
        }

        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="originalPath">源图路径（物理路径）</param>
        /// <param name="thumbnailPath">缩略图路径（物理路径）</param>
        /// <param name="width">缩略图宽度</param>
        /// <param name="height">缩略图高度</param>
        /// <param name="mode">生成缩略图的方式</param>
        /// <param name="imageType">图片类型eg：jpg，png</param>
        public static void MakeThumbnail(string originalPath, string thumbnailPath, int width = 45, int height = 45, string mode = "HW", string imageType = "png")
        {
            // Image.FromFile keeps the file locked until the image is disposed, which the called
            // overload does when it finishes.
            MakeThumbnail(Image.FromFile(originalPath), thumbnailPath, width, height, mode, imageType);
        }

        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="stream">源图路径（网络图片流）</param>
        /// <param name="thumbnailPath">缩略图路径（物理路径）</param>
        /// <param name="width">缩略图宽度</param>
        /// <param name="height">缩略图高度</param>
        /// <param name="mode">生成缩略图的方式</param>
        /// <param name="imageType">图片类型eg：jpg，png</param>
        public static void MakeThumbnail(Stream stream, string thumbnailPath, int width = 45, int height = 45, string mode = "HW", string imageType = "png")
        {
            // The stream is not closed here, so the caller still owns it. It must stay open until
            // this call returns, because a GDI+ image needs its source stream while the image is
            // alive.
            MakeThumbnail(Image.FromStream(stream), thumbnailPath, width, height, mode, imageType);
        }

        /// <summary>
        /// 下载头像
        /// </summary>
        /// <param name="avatarUrl"></param>
        /// <param name="fileName"></param>
        public static bool DownLoadImage(string avatarUrl, string fileName)
        {
            var temp = Path.GetExtension(fileName);
            // The full-size download goes next to the target with _large inserted before the
            // extension, so img\a.png becomes img\a_large.png. The thumbnail is then written to
            // fileName with the defaults, a stretched 45x45 PNG, and the _large file is kept.
            string largePath = fileName.Substring(0, fileName.Length - temp.Length) + "_large" + temp;
            try
            {
                using (var wc = new WebClient())
                {
                    wc.DownloadFile(avatarUrl, largePath);
                    MakeThumbnail(largePath, fileName);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // If the large file was downloaded but the thumbnail step failed, it is copied to
                // fileName as a substitute and the call still reports success. False is returned
                // only when nothing was downloaded.
                if (System.IO.File.Exists(largePath))
                {
                    System.IO.File.Copy(largePath, fileName);
                    return true;
                }
                ConsoleManager.WriteDebug("DownLoadImage:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 获取图片字节数据
        /// </summary>
        /// <param name="imagepath"></param>
        /// <returns></returns>
        public static byte[] GetPictureData(string imagepath)
        {
            byte[]? buffur = null;
            if (System.IO.File.Exists(imagepath))
            {
                // FileShare.ReadWrite allows the read while another handle has the file open for
                // writing, and the whole length is read in one call.
                using (FileStream fs = new FileStream(imagepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        long numBytes = br.BaseStream.Length;
                        buffur = new byte[numBytes];
                        buffur = br.ReadBytes((int)numBytes);
                        br.Close();
                    }
                    fs.Close();
                }
            }
            else
            {
                // A missing file gives null, which ConverToBase64 passes on unchanged.
                return null;
            }
            return buffur;
        }

        /// <summary>
        /// 二进制转图片对象
        /// </summary>
        /// <param name="bytes">图片二进制</param>
        public static Image BytesToImage(byte[] bytes)
        {
            // The MemoryStream is not disposed here because a GDI+ Image needs its source stream
            // for as long as it lives. Disposing the returned image is the caller's job.
            MemoryStream ms = new MemoryStream(bytes);
            return Image.FromStream(ms);
        }

        /// <summary>
        /// 图片路径转Base64字符串
        /// </summary>
        /// <param name="imagepath"></param>
        public static string ConverToBase64(string imagepath)
        {
            byte[] pictureByte = GetPictureData(imagepath);
            if (pictureByte != null)
            {
                string base64Str = Convert.ToBase64String(pictureByte);
                return base64Str;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 压缩图片
        /// </summary>
        /// <param name="comparedPath">压缩图片</param>
        /// <param name="ratio">宽高比例</param>
        public static bool CompressionImage(string comparedPath, byte[] imageData, double ratio = double.NaN)
        {
            try
            {
                // 将二进制数据转化为图片对象
                using (MemoryStream ms = new MemoryStream(imageData))
                {
                    Image image = Image.FromStream(ms);
                    var format = image.RawFormat;

                    // Without a ratio the size is unchanged and the image is only re-encoded. With
                    // a ratio, the height is kept and the width becomes height * ratio; if that
                    // exceeds the source width, the width is capped and the height recomputed. For
                    // example, 1000x800 with ratio 16/9 gives a width of 1422, which is over 1000,
                    // so the size becomes 1000 by 562.5, cast to 1000x562.
                    double newWidth = image.Width;
                    double newHeight = image.Height;

                    if (!double.IsNaN(ratio))
                    {
                        newHeight = image.Height;
                        newWidth = newHeight * ratio;

                        if (newWidth > image.Width)
                        {
                            newWidth = image.Width;
                            newHeight = newWidth / ratio;
                        }
                    }

                    var bitmap = new System.Drawing.Bitmap((int)newWidth, (int)newHeight);
                    try
                    {
                        Graphics g = System.Drawing.Graphics.FromImage(bitmap);

                        g.Clear(Color.Transparent);  //清空画布

                        //设置画布的描绘质量

                        g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        // The whole source is scaled into the new size rather than cropped, and
                        // the target rectangle runs one pixel past the right and bottom edges.
                        g.DrawImage(image, new System.Drawing.Rectangle(0, 0, (int)(newWidth) + 1, (int)(newHeight) + 1), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                        // The bitmap is then saved with Save(path) and no format. An in-memory
                        // bitmap has no matching encoder, so GDI+ writes it as PNG whatever
                        // extension comparedPath has.
                        g.Dispose();

                        // 以不损失图像质量的格式保存图像
                        bitmap.Save(comparedPath);
                    }
                    catch
                    {
                        image?.Dispose();
                        bitmap?.Dispose();
                        throw;
                    }
                    finally
                    {
                        image?.Dispose();
                        bitmap?.Dispose();
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure, from decoding the bytes to saving the file, ends here as false.
                return false;
            }
        }

        /// <summary>
        /// 获取图像编码解码器的所有相关信息
        /// </summary>
        /// <param name="format">指定格式:Filter方法可以设置BMP JPEG GIF TIFF PNG这几种，详情查看ImageFormat类</param>
        /// <returns></returns>
        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            // Scans the installed decoders for one whose FormatID equals format.Guid and returns
            // the first match, or null when none matches.
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
    }
}
