/*
 * Fixed lookup from a screen count of 1 through 9 to its display label, ready for binding as a
 * list source.
 */
using System.Collections.Generic;

namespace CybeLix.RenbeNor
{
    public class SceneGroupSource : Dictionary<int, string>
    {
        public SceneGroupSource()
        {
            Add(1, "一分屏");
            Add(2, "二分屏");
            Add(3, "三分屏");
            Add(4, "四分屏");
            Add(5, "五分屏");
            Add(6, "六分屏");
            Add(7, "七分屏");
            Add(8, "八分屏");
            Add(9, "九分屏");
        }
    }
}
