using System;

namespace Infrastructure
{
    /// <summary>
    /// 控制台日志输出
    /// </summary>
    public static class ConsoleManager
    {
        private static readonly object _lock = new object();

        public static void WriteInfo(string message) => Write("INFO", message, ConsoleColor.Green);

        public static void WriteDebug(string message) => Write("DEBUG", message, ConsoleColor.Gray);

        public static void WriteError(string message) => Write("ERROR", message, ConsoleColor.Red);

        private static void Write(string level, string message, ConsoleColor color)
        {
            lock (_lock)
            {
                var old = Console.ForegroundColor;
                Console.ForegroundColor = color;
                Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}");
                Console.ForegroundColor = old;
            }
        }
    }
}
