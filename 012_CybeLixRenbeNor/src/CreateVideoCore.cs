/*
 * Builds video-wall layouts through handlers registered per ScreenType with MessageMediator. Each
 * handler takes the shared screen collection, the pool of video view models and a callback. It
 * resets any maximized or zoomed model, clears the collection and hands up to one, four or six
 * models of the matching kind to the callback, in descending GetPlayStatus order. The two Init
 * methods fill that pool first with six real-time, six replay and one compare model, all stamped
 * with the given ModeType, so the layout handlers depend on the pool being populated beforehand.
 */
using Autofac;
using Caliburn.Micro;
using Infrastructure; 
using System; 
using System.Collections.Generic; 
using System.Linq;
using System.Threading.Tasks;


namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 根据ScreenType创建画面布局
    /// </summary>
    public class CreateVideoCore
    { 
        /// <summary>
        /// static构造函数监听器会自动注册
        /// </summary>
        static CreateVideoCore()
        {
            // The runtime runs this static constructor once, before the first use of any member of
            // CreateVideoCore, so no layout here is registered until something touches the class.
            MessageMediator.AddListener<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.RealTimeOne, CreateOneRealScreen);
            MessageMediator.AddListener<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.RealTimeFour, CreateFourRealScreen);
            // The left-big and right-big variants share the plain four-screen handler, so which
            // screens are chosen is the same for all three.
            MessageMediator.AddListener<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.RealTimeFourLeftBig, CreateFourRealScreen);
            MessageMediator.AddListener<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.RealTimeFourRightBig, CreateFourRealScreen);
            MessageMediator.AddListener<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.RealTimeSix, CreateSixRealScreen);

            // Holographic layouts also select RealPreViewModel instances, the same kind the
            // real-time layouts use.
            MessageMediator.AddListener<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.HolographicFour, CreateHoFourScreen);
            MessageMediator.AddListener<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.HolographicFourLeftBig, CreateHoFourScreen);
            MessageMediator.AddListener<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.HolographicFourRightBig, CreateHoFourScreen);
            MessageMediator.AddListener<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.HolographicSix, CreateHoSixScreen);
             
            MessageMediator.AddListener<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.CompareScreen, CreateCompareScreen);

            MessageMediator.AddListener<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.ReplayFour, CreateFourReplayScreen);
            MessageMediator.AddListener<IObservableCollection<Screen>, List<BaseVideoViewModel>, Action<Screen>>(ScreenType.ReplaySix, CreateSixReplayScreen);
        } 
        /// <summary>
        /// Clears the checked state of every model flagged IsMax or IsZoom; a null list is skipped
        /// without error.
        /// </summary>
        public static void CancelVideoCheckedStatus(List<BaseVideoViewModel> videoModels)
        {
            // ToList materializes the matches before CancelCheckedStatus runs, so the lazy Where
            // is not re-evaluated while flags change, and it provides List.ForEach.
            videoModels?.Where(t => t.IsMax || t.IsZoom).ToList().ForEach(t => { t.CancelCheckedStatus(); });
        }
        /// <summary>
        /// 创建一画面
        /// </summary>
        public static void CreateOneRealScreen(IObservableCollection<Screen> items, List<BaseVideoViewModel> videoModels, Action<Screen> action)
        {
            // Checked state is reset before the screens are rebuilt, so no model stays maximized
            // or zoomed into the new layout.
            CancelVideoCheckedStatus(videoModels);
            items.Clear();
            // Passes the single RealPreViewModel with the highest GetPlayStatus value; if the pool
            // holds none, the action receives null.
            action?.Invoke(videoModels.OfType<RealPreViewModel>().OrderByDescending(t => t.GetPlayStatus()).FirstOrDefault());
        }
        /// <summary>
        /// 创建四画面
        /// </summary> 
        public static void CreateFourRealScreen(IObservableCollection<Screen> items, List<BaseVideoViewModel> videoModels, Action<Screen> action)
        {
            CancelVideoCheckedStatus(videoModels);
            items.Clear();
            // With the six real-time models from an Init call, the four with the highest
            // GetPlayStatus values are passed; ties keep their pool order because
            // OrderByDescending is stable.
            videoModels.OfType<RealPreViewModel>().OrderByDescending(t => t.GetPlayStatus()).Take(4).
                ToList().ForEach(t =>
                {
                    action?.Invoke(t);
                });
        }
        public static void CreateCompareScreen(IObservableCollection<Screen> items, List<BaseVideoViewModel> videoModels, Action<Screen> action)
        {
            CancelVideoCheckedStatus(videoModels);
            items.Clear();
            // Only CompareVideoViewModel instances qualify, and one Init call adds a single one,
            // so this passes one screen despite Take(4) unless more are added.
            videoModels.OfType<CompareVideoViewModel>().OrderByDescending(t => t.GetPlayStatus()).Take(4).
                ToList().ForEach(t =>
                {
                    action?.Invoke(t);
                });
        }
        /// <summary>
        /// 创建六画面
        /// </summary>
        public static void CreateSixRealScreen(IObservableCollection<Screen> items, List<BaseVideoViewModel> videoModels, Action<Screen> action)
        {
            CancelVideoCheckedStatus(videoModels);
            items.Clear(); 
            // Take(6) matches the six real-time models an Init call creates, so all of them are
            // shown.
            videoModels.OfType<RealPreViewModel>().OrderByDescending(t => t.GetPlayStatus()).Take(6).
                ToList().ForEach(t =>
                {
                    action?.Invoke(t);
                });
        }
        /// <summary>
        /// 创建回放四画面
        /// </summary>
        public static void CreateFourReplayScreen(IObservableCollection<Screen> items, List<BaseVideoViewModel> videoModels, Action<Screen> action)
        {
            CancelVideoCheckedStatus(videoModels);
            items.Clear();
            // Replay layouts draw from BackVideoViewModel instances only, never from the real-time
            // ones.
            videoModels.OfType<BackVideoViewModel>().OrderByDescending(t => t.GetPlayStatus()).Take(4).
                ToList().ForEach(t =>
                {
                    action?.Invoke(t);
                });
        }
        /// <summary>
        /// 创建回放六画面
        /// </summary>
        public static void CreateSixReplayScreen(IObservableCollection<Screen> items, List<BaseVideoViewModel> videoModels, Action<Screen> action)
        {
            CancelVideoCheckedStatus(videoModels);
            items.Clear();
            videoModels.OfType<BackVideoViewModel>().OrderByDescending(t => t.GetPlayStatus()).Take(6).
                ToList().ForEach(t =>
                {
                    action?.Invoke(t);
                });
        } 
        /// <summary>
        /// 创建全息四画面
        /// </summary>
        public static void CreateHoFourScreen(IObservableCollection<Screen> items, List<BaseVideoViewModel> videoModels, Action<Screen> action)
        {
            CancelVideoCheckedStatus(videoModels);
            items.Clear();
            videoModels.OfType<RealPreViewModel>().OrderByDescending(t => t.GetPlayStatus()).Take(4).
                ToList().ForEach(t =>
                {
                    action?.Invoke(t);
                });
        }
        /// <summary>
        /// 创建全息六画面
        /// </summary>
        public static void CreateHoSixScreen(IObservableCollection<Screen> items, List<BaseVideoViewModel> videoModels, Action<Screen> action)
        {
            CancelVideoCheckedStatus(videoModels);
            items.Clear();
            videoModels.OfType<RealPreViewModel>().OrderByDescending(t => t.GetPlayStatus()).Take(6).
                ToList().ForEach(t =>
                {
                    action?.Invoke(t);
                });
        }
        /// <summary>
        /// Appends six real-time models, then six replay models, each resolved from the scope and
        /// given modeType, runs the default action, and finally adds the compare model; action must
        /// be non-null because it is invoked directly.
        /// </summary>
        public static Task InitDefaultLayout(ILifetimeScope lifetimeScope, IObservableCollection<Screen> Items, List<BaseVideoViewModel> VideoModels, Action<Screen> action, ModeType modeType = ModeType.QualityControl)
        {
            ConsoleManager.WriteDebug($"InitDefaultLayout:modeType:{modeType}");
            //六个实时
            for (int i = 0; i < 6; i++)
            {
                // Autofac decides whether Resolve yields a new instance, according to how
                // RealPreViewModel is registered in this scope.
                var video = lifetimeScope.Resolve<RealPreViewModel>();
                video.ModeType = modeType;
                VideoModels.Add(video);
            }
            //六个回放
            for (int i = 0; i < 6; i++)
            {
                var video = lifetimeScope.Resolve<BackVideoViewModel>();
                video.ModeType = modeType;
                VideoModels.Add(video);
            }
            //执行默认动作
            action(Items.FirstOrDefault());
            //比对
            var videoCompare = lifetimeScope.Resolve<CompareVideoViewModel>();
            // The compare model joins the pool only after the default action has run, so that
            // action sees just the twelve real-time and replay models.
            videoCompare.ModeType = modeType;
            VideoModels.Add(videoCompare);
            // All work is synchronous; the returned task is already completed.
            return Task.FromResult(true);
        }
        /// <summary>
        /// 初始化会诊
        /// </summary>
        public static Task InitConfDefaultLayout(ILifetimeScope lifetimeScope, IObservableCollection<Screen> Items, List<BaseVideoViewModel> VideoModels, Action<Screen> action, ModeType modeType = ModeType.Consultation)
        {
            // Follows the same sequence as InitDefaultLayout, differing only in the Consultation
            // default for modeType and the log text.
            ConsoleManager.WriteDebug($"InitConfDefaultLayout:modeType:{modeType}");
            //六个实时
            for (int i = 0; i < 6; i++)
            {
                var video = lifetimeScope.Resolve<RealPreViewModel>();
                video.ModeType = modeType;
                VideoModels.Add(video);
            }
            //六个回放
            for (int i = 0; i < 6; i++)
            {
                var video = lifetimeScope.Resolve<BackVideoViewModel>();
                video.ModeType = modeType;
                VideoModels.Add(video);
            }
            //执行默认动作
            action(Items.FirstOrDefault());
            //比对
            var videoCompare = lifetimeScope.Resolve<CompareVideoViewModel>();
            videoCompare.ModeType = modeType;
            // Each call adds thirteen models; the pool is never cleared here, so a second call
            // leaves twenty-six.
            VideoModels.Add(videoCompare);
            return Task.FromResult(true);
        }
    }
}
