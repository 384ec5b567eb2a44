/*
 * Labels for the SizeRatio values; keys match exactly, so 16.0/9 would not find "16:9".
 */
using System.Collections.Generic;

namespace CybeLix.RenbeNor
{
    public class SceneRatioSource : Dictionary<double, string>
    {
        public SceneRatioSource()
        {
            Add(-1, "自定义");
            Add(1.7777, "16:9");
            Add(1.3333, "4:3");
            Add(1, "1:1");
        }
    }
}
