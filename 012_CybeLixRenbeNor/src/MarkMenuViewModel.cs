/*
 * Backs the marking toolbar: brush, colour, undo and clear go to the ScreenMarkViewModel held in
 * MarkScreen, and the save commands take a snapshot of ScreenMarkItemControl. SaveMarkImage,
 * MarkImageToCompareScreen and MarkImageToMessage each name the file by the current second. They
 * differ in target folder and in what follows a save: a toast, or a callback given the saved path.
 * Save renders through the two-argument GetJpgImage and turns any exception into false. The owner
 * sets MarkScreen, ScreenMarkItemControl and the callbacks; deactivation clears the callbacks and
 * the marks.
 */
using Caliburn.Micro;
using Infrastructure;
using NativaMothod;
using NLog;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 标记菜单
    /// </summary>
    public class MarkMenuViewModel : Screen
    {
        private readonly Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The element rendered into saved images; the window view model sets it once its view
        /// loads, and it is null before then.
        /// </summary>
        public FrameworkElement ScreenMarkItemControl;

        /// <summary>
        /// 事件通知
        /// </summary>
        public IEventAggregator eventAggregator;

        /// <summary>
        /// Flag with change notification for the view; nothing in this class sets it.
        /// </summary>
        private bool isShowSendMarkImageToMessge = false;

        public bool IsShowSendMarkImageToMessge
        {
            get { return isShowSendMarkImageToMessge; }
            set
            {
                if (isShowSendMarkImageToMessge == value)
                    return;
                isShowSendMarkImageToMessge = value;
                NotifyOfPropertyChange(() => IsShowSendMarkImageToMessge);
            }
        }

        /// <summary>
        /// Receives the saved file's path after MarkImageToMessage succeeds.
        /// </summary>
        private Action<string> sendMarkImageMessageAction;

        public Action<string> SendMarkImageToMessgeAction
        {
            get { return sendMarkImageMessageAction; }
            set
            {
                if (Equals(sendMarkImageMessageAction, value))
                    return;
                sendMarkImageMessageAction = value;
                NotifyOfPropertyChange(() => SendMarkImageToMessgeAction);
            }
        }

        private bool isShowSendMarkImageToCompareScreen = false;

        public bool IsShowSendMarkImageToCompareScreen
        {
            get { return isShowSendMarkImageToCompareScreen; }
            set
            {
                if (isShowSendMarkImageToCompareScreen == value)
                    return;
                isShowSendMarkImageToCompareScreen = value;
                NotifyOfPropertyChange(() => IsShowSendMarkImageToCompareScreen);
            }
        }

        /// <summary>
        /// Receives the saved file's path after MarkImageToCompareScreen succeeds.
        /// </summary>
        private Action<string> sendMarkImageToCompareScreenAction;

        public Action<string> SendMarkImageToCompareScreenAction
        {
            get { return sendMarkImageToCompareScreenAction; }
            set
            {
                if (Equals(sendMarkImageToCompareScreenAction, value))
                    return;
                sendMarkImageToCompareScreenAction = value;
                NotifyOfPropertyChange(() => SendMarkImageToCompareScreenAction);
            }
        }

        /// <summary>
        /// Invoked by Exit; the window view model sets it to its own close method.
        /// </summary>
        private Action screenMarkExitAction;

        public Action ScreenMarkExitAction
        {
            get { return screenMarkExitAction; }
            set
            {
                if (Equals(screenMarkExitAction, value))
                    return;
                screenMarkExitAction = value;
                NotifyOfPropertyChange(() => ScreenMarkExitAction);
            }
        }

        private ScreenMarkViewModel _screen;

        /// <summary>
        /// 标记模型
        /// </summary>
        public ScreenMarkViewModel MarkScreen
        {
            get { return _screen; }
            set
            {
                if (Equals(_screen, value))
                    return;
                _screen = value;
                NotifyOfPropertyChange(() => MarkScreen);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MarkMenuViewModel(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// 销毁
        /// </summary>
        /// <param name="close"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override async System.Threading.Tasks.Task OnDeactivateAsync(bool close,
            System.Threading.CancellationToken cancellationToken)
        {
            // The callbacks are dropped so a deactivated menu cannot call back into its owner, and
            // the marks are cleared.
            SendMarkImageToCompareScreenAction = null;
            SendMarkImageToMessgeAction = null;
            ScreenMarkExitAction = null;
            ClearMark();
            await base.OnDeactivateAsync(close, cancellationToken);
            ConsoleManager.WriteDebug("MarkMenuViewModel:OnDeactivate");
        }

        /// <summary>
        /// 退出
        /// </summary>
        public void Exit()
        {
            // Does nothing when no exit action is set.
            this.ScreenMarkExitAction?.Invoke();
        }

        /// <summary>
        /// 选择笔刷类型
        /// </summary>
        /// <param name="type"></param>
        public void SelectBrushType(BrushType type)
        {
            // MarkScreen must already be set, because this call does not check for null.
            MarkScreen.SetDrawAction(type);
        }

        /// <summary>
        /// 选择颜色展示颜色选择框
        /// </summary>
        public void ChooseColor()
        {
            System.Windows.Forms.ColorDialog oDlg = new System.Windows.Forms.ColorDialog();
            oDlg.AnyColor = true; //如果设置为false并且FullOpen的值为true,允许用户自定义颜色
            oDlg.FullOpen = true; //控制自定义颜色部份是否可视
            // Presets the dialog with the current mark colour, converted through the WPF colour's
            // string form.
            oDlg.Color = System.Drawing.ColorTranslator.FromHtml(MarkScreen.MarkColor.Color.ToString());
            if (oDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only R, G and B are copied, so the chosen colour is applied fully opaque.
                MarkScreen.MarkColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(oDlg.Color.R,
                    oDlg.Color.G, oDlg.Color.B));
            }
        }

        /// <summary>
        /// 撤销标记
        /// </summary>
        public void RevokeMark()
        {
            try
            {
                // Skipped when MarkScreen is null; any exception is logged to the console instead
                // of being thrown.
                MarkScreen?.RevokeMark();
            }
            catch (Exception e)
            {
                ConsoleManager.WriteError($"RevokeMark---{e.Message}");
            }
        }

        /// <summary>
        /// 清除标记
        /// </summary>
        public void ClearMark()
        {
            try
            {
                // Unlike RevokeMark, there is no null check, but any exception, including a null
                // MarkScreen, is caught and logged.
                MarkScreen.ClearMark();
            }
            catch (Exception e)
            {
                ConsoleManager.WriteError($"ClearMark---{e.Message}");
            }
        }

        /// <summary>
        /// 保存标记图片
        /// </summary>
        public async System.Threading.Tasks.Task SaveMarkImage()
        {
            // The name has one-second precision, so two saves in the same second get the same
            // path, and FileMode.Create replaces the earlier file.
            string fileNmae = DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpeg";
            // The configured photo folder wins; ConfigPath.ScreenShot is used only when that
            // setting is empty.
            Setting settingPage = Setting.SettingConfig;
            string savePath = string.IsNullOrEmpty(settingPage.photoSaveDir)
                ? ConfigPath.ScreenShot
                : settingPage.photoSaveDir;
            // When both are empty, nothing is saved and the user is told to set a folder.
            if (string.IsNullOrEmpty(savePath))
            {
                await this.eventAggregator.PublishOnUIThreadAsync(
                    new ToastMsg("图片保存地址为空!,请到设置里面添加图片保存路径", "", "", 0));
            }
            else
            {
                bool isSuccess = await Save(Path.Combine(savePath, fileNmae));
                await this.eventAggregator.PublishOnUIThreadAsync(
                    new ToastMsg(isSuccess ? "图片保存成功" : "图片保存失败", "", "", 0)
                );
            }
        }

        /// <summary>
        /// 标记图片对比
        /// </summary>
        public async System.Threading.Tasks.Task MarkImageToCompareScreen()
        {
            string fileNmae = DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpeg";
            // Saves into ConfigPath.ComparedPath rather than the photo folder; the callback runs
            // only when Save reports success.
            string filePath = Path.Combine(ConfigPath.ComparedPath, fileNmae);
            bool isSuccess = await Save(filePath);
            if (isSuccess)
            {
                SendMarkImageToCompareScreenAction?.Invoke(filePath);
            }
        }

        /// <summary>
        /// 标记图片发送给消息
        /// </summary>
        public async void MarkImageToMessage()
        {
            // Same flow as MarkImageToCompareScreen, but it hands the path to the message
            // callback; async void, so callers cannot await it.
            string fileNmae = DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpeg";
            string filePath = Path.Combine(ConfigPath.ComparedPath, fileNmae);
            bool isSuccess = await Save(filePath);
            if (isSuccess)
            {
                SendMarkImageToMessgeAction?.Invoke(filePath);
            }
        }

        /// <summary>
        /// 生成JPG图片
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool GetJpgImage(string fileName, UIElement source)
        {
            // This menu's own view is hidden while the capture is drawn and is shown again after
            // the frame is encoded.
            if (GetView() is FrameworkElement hiddenView)
            {
                hiddenView.Visibility = Visibility.Hidden;
            }
            RenderOptions.SetEdgeMode(source, EdgeMode.Aliased);
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                // A VisualBrush paints the source at its current render size into the drawing.
                dc.DrawRectangle(new VisualBrush(source), null, new Rect(source.RenderSize));
            }

            // Pixel size is the render size scaled by the DPI ratio; for example, width 800 with
            // DpiX twice DefaultDpi gives 1600 pixels.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)Math.Round(source.RenderSize.Width *
                    SystemScreen.DpiX / SystemScreen.DefaultDpi),
                (int)Math.Round(source.RenderSize.Height * SystemScreen.DpiY / SystemScreen.DefaultDpi), SystemScreen.DpiX,
                SystemScreen.DpiY, PixelFormats.Default);
            rtb.Render(drawingVisual);
            PngBitmapEncoder pbe = new PngBitmapEncoder();
            pbe.Frames.Add(BitmapFrame.Create(rtb));
            if (GetView() is FrameworkElement shownView)
            {
                shownView.Visibility = Visibility.Visible;
            }
            // Without app security, the encoded image is written straight to fileName and any
            // existing file is replaced.
            if (!RenbeNorImage.EnableAppSecurity)
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    pbe.Save(fs);
                }

                return true;
            }
            else
            {
                // With app security, the image goes first to a GUID-named temporary file in the
                // same folder.
                string tempFilePath =
                    Path.Combine(Path.GetDirectoryName(fileName), $"{Guid.NewGuid().ToString()}.png");
                using (FileStream fs = new FileStream(tempFilePath, FileMode.Create))
                {
                    pbe.Save(fs);
                }
                // The watermark helper reads the temporary file and writes fileName; the temporary
                // file is then deleted.
                ApplicationSecurityHelper.ImageAddWatermark(tempFilePath, fileName);
                File.Delete(tempFilePath);
                return true;
            }
        }

        /// <summary>
        /// 生成JPG图片
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="source"></param>
        /// <param name="scaleX"></param>
        /// <param name="scaleY"></param>
        /// <returns></returns>
        public bool GetJpgImage(string fileName, UIElement source, double scaleX, double scaleY)
        {
            // Output pixels are the render size times the scale, truncated; for example, 400×300
            // at 1.5 gives 600×450.
            var heightImage = source.RenderSize.Height;
            var widthImage = source.RenderSize.Width;
            var heightScaleImage = heightImage * scaleY;
            var widthScaleImage = widthImage * scaleX;
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)widthScaleImage, (int)heightScaleImage,
                SystemScreen.DefaultDpi, SystemScreen.DefaultDpi, PixelFormats.Pbgra32);
            VisualBrush sourceBackBrush = new VisualBrush(source);
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            using (drawingContext)
            {
                // The scale transform enlarges the drawing to fill the scaled bitmap, while the
                // rectangle stays at the unscaled render size.
                drawingContext.PushTransform(new ScaleTransform(scaleX,
                    scaleY)); // This handles the scaling Can comment this out if you want just the default size. 
                drawingContext.DrawRectangle(sourceBackBrush, null,
                    new Rect(new System.Windows.Point(0, 0), new System.Windows.Point(widthImage, heightImage)));
            }

            renderTargetBitmap.Render(drawingVisual);
            // The WPF bitmap is copied into a GDI+ bitmap, which is then saved to fileName.
            System.Drawing.Bitmap bitmap =
                BitmapSourceToBitmap(renderTargetBitmap, (int)widthScaleImage, (int)heightScaleImage);

            bitmap.Save(fileName);
            return true;
        }

        /// <summary>
        /// Copies a BitmapSource's pixels into a new GDI+ bitmap; width and height must match the
        /// source's pixel size so the copied buffer fits.
        /// </summary>
        public System.Drawing.Bitmap BitmapSourceToBitmap(BitmapSource source, int width, int height)
        {
            System.Drawing.Bitmap bmp = null;
            try
            {
                System.Drawing.Imaging.PixelFormat targetPixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                // The GDI+ format is chosen by the source format's name; any format not listed
                // keeps Format24bppRgb.
                switch (source.Format.ToString())
                {
                    case "Rgb24":
                    case "Bgr24":
                        targetPixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                        break;
                    case "Bgra32":
                        targetPixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppPArgb;
                        break;
                    case "Bgr32":
                        targetPixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppRgb;
                        break;
                    case "Pbgra32":
                        targetPixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
                        break;
                }

                bmp = new System.Drawing.Bitmap(width, height, targetPixelFormat);
                System.Drawing.Imaging.BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(
                    System.Drawing.Point.Empty, bmp.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly,
                    targetPixelFormat);
                // Int32Rect.Empty copies the whole source into the locked buffer, which holds
                // Height × Stride bytes.
                source.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
                bmp.UnlockBits(data);
            }
            catch
            {
                // On any failure, the partial bitmap is disposed and null is returned instead of
                // an exception.
                bmp?.Dispose();
                bmp = null;
            }

            return bmp;
        }

        private async System.Threading.Tasks.Task<bool> Save(string fileName)
        {
            try
            {
                // Renders ScreenMarkItemControl without scaling; a null control or an I/O failure
                // ends up in the catch below.
                GetJpgImage(fileName, ScreenMarkItemControl);
            }
            catch (Exception e)
            {
                logger.Error($"Save:fileName:{fileName}---{e.Message}");
                return false;
            }

            // Work finishes synchronously before this point; the completed task only carries the
            // true result.
            return await System.Threading.Tasks.Task.FromResult(true);
        }
    }
}
