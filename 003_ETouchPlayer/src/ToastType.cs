/*
 * Declares four toast kinds; None is first, so it is the default value.
 */
using System.Windows;

namespace ETouch.Player
{
    public enum ToastType
    {
        None,
        Success,
        Warning,
        Error
    }
}
