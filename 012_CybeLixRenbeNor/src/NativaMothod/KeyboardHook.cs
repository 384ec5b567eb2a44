using System;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace NativaMothod
{
    /// <summary>
    /// 全局低级键盘钩子：按键抬起时通知 OnKeyUpEvent
    /// </summary>
    public class KeyboardHook
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYUP = 0x0105;

        // 委托须一直被引用，否则被回收后系统回调会崩溃
        private readonly User32.LowLevelKeyboardProc _proc;
        private IntPtr _hookId = IntPtr.Zero;

        public KeyboardHook()
        {
            _proc = HookCallback;
        }

        /// <summary>
        /// 按键抬起
        /// </summary>
        public Action<Key> OnKeyUpEvent { get; set; }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        public void SetHook()
        {
            if (_hookId != IntPtr.Zero)
            {
                return;
            }
            _hookId = User32.SetWindowsHookEx(WH_KEYBOARD_LL, _proc, GetModuleHandle(null), 0);
        }

        public void UnHook()
        {
            if (_hookId == IntPtr.Zero)
            {
                return;
            }
            User32.UnhookWindowsHookEx(_hookId);
            _hookId = IntPtr.Zero;
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && (wParam == (IntPtr)WM_KEYUP || wParam == (IntPtr)WM_SYSKEYUP))
            {
                // KBDLLHOOKSTRUCT 的第一个字段是虚拟键码
                OnKeyUpEvent?.Invoke(KeyInterop.KeyFromVirtualKey(Marshal.ReadInt32(lParam)));
            }
            return User32.CallNextHookEx(_hookId, nCode, wParam, lParam);
        }
    }
}
