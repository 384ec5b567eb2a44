/*
 * Holds a toast's anchor point, its duration and its stacking slot.
 */
namespace ETouch.Player
{
    public class ToastPosition
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public int Duration { get; set; }
        public int Num { get; set; }
    }
}
