/*
 * Prints colour-coded console lines for four levels through one Write method, which prints nothing
 * when ETouchExtenedConst.LogEnable is false or the message is null or empty.
 */
namespace LorvaVel
{
    public static class LogHelper
    {
        private static void Write(string msg, ConsoleColor color = ConsoleColor.White)
        {
            if (ETouchExtenedConst.LogEnable == false) return;

            if (string.IsNullOrEmpty(msg)) return;

            // The foreground colour is reset to white afterwards, not to whatever colour the
            // console had before.
            Console.ForegroundColor = color;
            Console.WriteLine(msg);
            Console.ForegroundColor = ConsoleColor.White;
        }

        public static void Warn(string msg)
        {
            Write(msg, ConsoleColor.Yellow);
        }

        public static void Error(string msg)
        {
            Write(msg, ConsoleColor.Red);
        }

        public static void Info(string msg)
        {
            Write(msg);
        }

        public static void Success(string msg)
        {
            Write(msg, ConsoleColor.Green);
        }
    }
}
