using System;
using System.Collections.Generic;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 集合扩展
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// 对第一个元素执行操作（没有元素时不执行）
        /// </summary>
        public static void ForFirst<T>(this IEnumerable<T> source, Action<T> action)
        {
            // Returns after the first item, so a lazy source is enumerated only one element. A
            // null source throws.
            foreach (var item in source)
            {
                action(item);
                return;
            }
        }
    }
}
