/*
 * Plays entrance animations on this control by building a storyboard per AnimationType. Each
 * storyboard holds up to three AnimationStore animations, aimed at this control's Opacity or at
 * RenderTransform children 0, 1 and 2. BeginAnimation ignores requests while a storyboard it
 * started is still running. BeginNewAnimation always stops the current storyboard and starts over.
 * Both methods share _stb and _isPlay_Animation under the _obj lock, and StoryComplete resets that
 * state when a storyboard started by BeginAnimation finishes.
 */
using RenbeNor.Domain;
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Albevan.HCNetSDK;
using System.Windows.Threading;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// HikRealplayMaterialView.xaml 的交互逻辑
    /// </summary>
    public partial class HikRealplayMaterialView : UserControl
    {
        /// <summary>
        /// 动画是否正在进行
        /// </summary>
        private bool _isPlay_Animation;
        /// <summary>
        /// Lock shared by BeginAnimation and BeginNewAnimation, so that checking the flag and
        /// replacing _stb happen as one step for either caller.
        /// </summary>
        private object _obj = new object();

        /// <summary>
        /// Storyboard most recently started; StoryComplete sets it to null, and BeginNewAnimation
        /// stops whatever it holds before replacing it.
        /// </summary>
        private Storyboard _stb;
        public HikRealplayMaterialView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns null for any type not listed, and then neither caller starts anything. Slide
        /// distances read ActualWidth and ActualHeight at call time: for a 400-wide control,
        /// LeftToRight runs X from -400 to 0. Before layout both are 0, so the slide has no travel.
        /// </summary>
        private Storyboard? GetStoryboard(AnimationType type)
        {
            var sb = new Storyboard();
            // Three slots cover the largest case, the combined scale-and-rotate types (ScaleX,
            // ScaleY, Angle); unused slots stay null and are skipped below.
            var timelines = new Timeline[3];
            switch (type)
            {
                case AnimationType.LeftToRight:
                    timelines[0] = AnimationStore.GetDoubleAnimation(0 - ActualWidth, 0);
                    // These paths require RenderTransform to be a group whose child 0 has X and Y,
                    // child 1 ScaleX and ScaleY, and child 2 Angle; with any other layout the
                    // paths cannot resolve.
                    Storyboard.SetTargetProperty(timelines[0], new PropertyPath("RenderTransform.Children[0].X"));
                    break;
                case AnimationType.RightToLeft:
                    timelines[0] = AnimationStore.GetDoubleAnimation(ActualWidth, 0);
                    Storyboard.SetTargetProperty(timelines[0], new PropertyPath("RenderTransform.Children[0].X"));
                    break;
                case AnimationType.BottomToTop:
                    timelines[0] = AnimationStore.GetDoubleAnimation(ActualHeight, 0);
                    Storyboard.SetTargetProperty(timelines[0], new PropertyPath("RenderTransform.Children[0].Y"));
                    break;
                case AnimationType.TopToBottom:
                    timelines[0] = AnimationStore.GetDoubleAnimation(0 - ActualHeight, 0);
                    Storyboard.SetTargetProperty(timelines[0], new PropertyPath("RenderTransform.Children[0].Y"));
                    break;
                case AnimationType.ClockWiseRatateTransform:
                    timelines[0] = AnimationStore.GetDoubleAnimation(0, 360);
                    Storyboard.SetTargetProperty(timelines[0], new PropertyPath("RenderTransform.Children[2].Angle"));
                    break;
                case AnimationType.ContraRotateTransform:
                    timelines[0] = AnimationStore.GetDoubleAnimation(360, 0);
                    Storyboard.SetTargetProperty(timelines[0], new PropertyPath("RenderTransform.Children[2].Angle"));
                    break;
                case AnimationType.ScaleTransform:
                    // Both axes grow from 0.2 to 1 together, so the control keeps its aspect ratio
                    // while reaching full size.
                    timelines[0] = AnimationStore.GetDoubleAnimation(0.2, 1);
                    timelines[1] = AnimationStore.GetDoubleAnimation(0.2, 1);
                    Storyboard.SetTargetProperty(timelines[0], new PropertyPath("RenderTransform.Children[1].ScaleX"));
                    Storyboard.SetTargetProperty(timelines[1], new PropertyPath("RenderTransform.Children[1].ScaleY"));
                    break;
                case AnimationType.ClockWiseRatateTransformWidthScaleTransform:
                    timelines[0] = AnimationStore.GetDoubleAnimation(0.2, 1);
                    timelines[1] = AnimationStore.GetDoubleAnimation(0.2, 1);
                    Storyboard.SetTargetProperty(timelines[0], new PropertyPath("RenderTransform.Children[1].ScaleX"));
                    Storyboard.SetTargetProperty(timelines[1], new PropertyPath("RenderTransform.Children[1].ScaleY"));
                    timelines[2] = AnimationStore.GetDoubleAnimation(0, 360);
                    Storyboard.SetTargetProperty(timelines[2], new PropertyPath("RenderTransform.Children[2].Angle"));
                    break;
                case AnimationType.ContraRotateTransformWidthScaleTransform:
                    timelines[0] = AnimationStore.GetDoubleAnimation(0.2, 1);
                    timelines[1] = AnimationStore.GetDoubleAnimation(0.2, 1);
                    Storyboard.SetTargetProperty(timelines[0], new PropertyPath("RenderTransform.Children[1].ScaleX"));
                    Storyboard.SetTargetProperty(timelines[1], new PropertyPath("RenderTransform.Children[1].ScaleY"));
                    timelines[2] = AnimationStore.GetDoubleAnimation(360, 0);
                    Storyboard.SetTargetProperty(timelines[2], new PropertyPath("RenderTransform.Children[2].Angle"));
                    break;
                case AnimationType.FadeIn:
                    timelines[0] = AnimationStore.GetDoubleAnimation(0, 1);
                    // Opacity is targeted through its dependency property, not a string path, so
                    // it does not depend on the RenderTransform layout.
                    Storyboard.SetTargetProperty(timelines[0], new PropertyPath(OpacityProperty));
                    break;
                case AnimationType.LeftToRightFadeIn:
                    timelines[0] = AnimationStore.GetDoubleAnimation(0, 1);
                    Storyboard.SetTargetProperty(timelines[0], new PropertyPath(OpacityProperty));
                    timelines[1] = AnimationStore.GetDoubleAnimation(0 - ActualWidth, 0);
                    Storyboard.SetTargetProperty(timelines[1], new PropertyPath("RenderTransform.Children[0].X"));
                    break;
                case AnimationType.RightToLeftFadeIn:
                    timelines[0] = AnimationStore.GetDoubleAnimation(0, 1);
                    Storyboard.SetTargetProperty(timelines[0], new PropertyPath(OpacityProperty));
                    timelines[1] = AnimationStore.GetDoubleAnimation(ActualWidth, 0);
                    Storyboard.SetTargetProperty(timelines[1], new PropertyPath("RenderTransform.Children[0].X"));
                    break;
                default: return null;
            }

            // Each filled slot is added and aimed at this control; the storyboard runs its
            // children in parallel, each lasting 1.5 seconds.
            for (int i = 0; i < timelines.Length; i++)
            {
                if (timelines[i] is not null)
                {
                    sb.Children.Add(timelines[i]);
                    Storyboard.SetTarget(timelines[i], this);
                }
            }
            return sb;
        }

        /// <summary>
        /// Does nothing while a storyboard started here is still running, so a repeated request
        /// cannot restart the animation partway. The flag is cleared by StoryComplete, or when
        /// BeginNewAnimation stops the running storyboard.
        /// </summary>
        public void BeginAnimation(AnimationType type)
        {
            lock (_obj)
            {
                //如果动画正在进行，则不播放动画直接退出
                if (_isPlay_Animation == true)
                    return;

                // A fresh storyboard per start keeps the slide offsets in line with the current
                // size. The flag is set only when a storyboard exists, so an unlisted type leaves
                // later calls free to start one.
                _stb = GetStoryboard(type);
                if (_stb is not null)
                {
                    _stb.Completed += StoryComplete;
                    _stb.Begin();
                    _isPlay_Animation = true;
                }
            }
        }
        /// <summary>
        /// Completed is not attached here, so _isPlay_Animation stays false while this storyboard
        /// runs and a later BeginAnimation call is not blocked by it.
        /// </summary>
        public void BeginNewAnimation(AnimationType type)
        {
            lock (_obj)
            {
                _stb?.Stop();
                _isPlay_Animation = false;
                _stb = GetStoryboard(type);
                if (_stb is not null)
                {
                    _stb.Begin();
                }
            }
        }
        /// <summary>
        /// Detaching the handler and dropping _stb means the finished storyboard is not stopped
        /// again by a later BeginNewAnimation.
        /// </summary>
        private void StoryComplete(object sender, EventArgs e)
        {
            _isPlay_Animation = false;
            if (_stb is not null)
            {
                _stb.Completed -= StoryComplete;
                _stb = null;
            }
        }
    }
}
