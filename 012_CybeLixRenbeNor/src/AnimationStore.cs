/*
 * Returns a new 1.5-second DoubleAnimation between the given values, with a quartic ease-out, so
 * motion starts fast and slows as it settles.
 */
using System;
using System.Linq;
using System.Windows.Media.Animation;

namespace CybeLix.RenbeNor
{
    public class AnimationStore
    {
        public static DoubleAnimation GetDoubleAnimation(double from, double to)
        {
            var animation = new DoubleAnimation() { From = from, To = to, Duration = System.TimeSpan.FromSeconds(1.5) };
            var quarticEase
            = new QuarticEase()
            {
                EasingMode = EasingMode.EaseOut
            };
            animation.EasingFunction = quarticEase;
            return animation;
        }
    }
}
