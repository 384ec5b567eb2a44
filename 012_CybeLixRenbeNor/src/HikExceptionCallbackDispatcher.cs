/*
 * Hands the native SDK one shared exception callback and fans each call it receives out to managed
 * handlers through a static event, so views can subscribe and unsubscribe without re-registering
 * anything with the SDK.
 */
using System;
using Albevan.HCNetSDK;

namespace CybeLix.RenbeNor
{
    public static class HikExceptionCallbackDispatcher
    {
        /// <summary>
        /// The static readonly field keeps the delegate reachable for the process lifetime, so it
        /// is not collected while native code may still call it.
        /// </summary>
        private static readonly CHCNetSDK.EXCEPYIONCALLBACK GlobalExceptionCallBack = (dwType, lUserID, lHandle, pUser) =>
        {
            ExceptionOccurred?.Invoke(dwType, lUserID, lHandle, pUser);
        };

        public static CHCNetSDK.EXCEPYIONCALLBACK Callback => GlobalExceptionCallBack;

        public static event Action<uint, int, int, nint> ExceptionOccurred;

        public static void Subscribe(Action<uint, int, int, nint> handler)
        {
            // Removing first makes subscribing idempotent: a handler added twice is registered
            // once.
            ExceptionOccurred -= handler;
            ExceptionOccurred += handler;
        }

        public static void Unsubscribe(Action<uint, int, int, nint> handler)
        {
            ExceptionOccurred -= handler;
        }
    }
}
