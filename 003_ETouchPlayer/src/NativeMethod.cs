using System.Runtime.InteropServices;

namespace ETouch.Player
{
    /// <summary>
    /// Thin P/Invoke wrappers. RtlMoveMemory copies size bytes from src to dest without checks, so
    /// both pointers must cover at least size bytes.
    /// </summary>
    public sealed class NativeMethod
    {
        /// <summary>
        /// 内存复制
        /// </summary>
        /// <param name="dest">目的地</param>
        /// <param name="src">源</param>
        /// <param name="size">大小</param>
        [DllImport("Kernel32.dll")]
        public static extern void RtlMoveMemory(nint dest, nint src, int size);

        /// <summary>
        /// 设置光标坐标
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        public static extern nint SetCursorPos(int x, int y);
    }
}
