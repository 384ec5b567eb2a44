/*
 * Slides a window vertically while fading it in, using one storyboard whose two DoubleAnimations
 * target the window's Top and Opacity and start together.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace CybeLix.RenbeNor
{
    public static class Animation
    {
        /// <summary>
        /// The window is first placed at left/top. Then Top runs from `from` to `to` over 0.5 s
        /// while Opacity runs from 0 to 1 over 0.8 s. FillBehavior.Stop drops each animated value
        /// when it ends, so the window settles back at `top`. With top 500, from 600 and to 500, it
        /// rises 100 units and stays at 500; with to 450 it would snap back to 500.
        /// </summary>
        public static void AnimationButtomToTop(Window dependency, double left, double top, double from, double to)
        {
            Storyboard storyboard = new Storyboard();//故事板，设置动画目标控件的属性
                                                     //设置淡入动画
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            DoubleAnimation doubleAnimation2 = new DoubleAnimation();

            //然后将其加入到故事板里
            dependency.Left = left;
            dependency.Top = top;
            doubleAnimation.From = from;//动画的开始值
            doubleAnimation.To = to;  //动画的结束值
            doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            //动画执行完毕之后，使动画属性与动画开始前相同
            doubleAnimation.FillBehavior = FillBehavior.Stop;
            doubleAnimation.AutoReverse = false;
            storyboard.Children.Add(doubleAnimation);
            Storyboard.SetTarget(doubleAnimation, dependency); // 设置动画对哪个控件起作用
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("Top")); //设置动画作用的属性是"Top"

            doubleAnimation2.From = 0;
            doubleAnimation2.To = 1;
            doubleAnimation2.Duration = new Duration(TimeSpan.FromSeconds(0.8));
            //动画执行完毕之后，使动画属性与动画开始前相同
            doubleAnimation2.FillBehavior = FillBehavior.Stop;
            doubleAnimation2.AutoReverse = false;
            storyboard.Children.Add(doubleAnimation2);
            Storyboard.SetTarget(doubleAnimation2, dependency); // 设置动画对哪个控件起作用
            Storyboard.SetTargetProperty(doubleAnimation2, new PropertyPath("Opacity")); //设置动画作用的属性是"Opacity"
            storyboard.Begin();
        }
    }
}
