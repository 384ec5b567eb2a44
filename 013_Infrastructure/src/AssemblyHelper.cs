using System.Reflection;

namespace Infrastructure
{
    /// <summary>
    /// 程序集信息
    /// </summary>
    public static class AssemblyHelper
    {
        /// <summary>
        /// 获取主程序的版本号
        /// </summary>
        public static string GetAssemableVersion()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            return assembly.GetName().Version?.ToString();
        }
    }
}
