/*
 * Writes one line per decorated method call into the action file. MethodDecorator.Fody weaves
 * calls to Init, OnEntry and OnExit around each method that carries this attribute. Init builds a
 * UserPortrait for the current user and EventId, OnEntry sets the file path, and OnExit appends
 * the record and clears it.
 */
using Caliburn.Micro;
using RenbeNor.Domain;
using Infrastructure;
using MethodDecorator.Fody.Interfaces;
using Serilog;
using System;
using System.IO;
using System.Reflection;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 如果我们直接使用IMethodDecorator 而不是 Attribute 则使用简单的方式来实现方法“修饰”，但是只能替换项目中所有方法的执行。
    /// 为了选择性的进行方法“修饰”，我们需要从Attribute继承并实现接口
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method,
        AllowMultiple = false, // multiples are not allowerd
        Inherited = false // this attribute is not inherited by any derived class
    )]
    public class PortraitTrackAttribute : Attribute, IMethodDecorator
    {
        public PortaitActionEnum EventId { get; set; }

        private string filePath { get; set; }

        private UserPortrait userPortrait;

        public PortraitTrackAttribute()
        {
        }

        /// <summary>
        /// 该事件会在有方法运行时立即执行
        /// </summary>
        /// <param name="instance">实例</param>
        /// <param name="method">方法体</param>
        /// <param name="args">方法参数</param>
        public void Init(object instance, MethodBase method, object[] args)
        {
            // IoC.Get goes through the bootstrapper's GetInstance, so the User comes from the ABP
            // container, and decorated methods cannot run before that container is initialized.
            User user = IoC.Get<User>();
            // The version is the one of the assembly that contains this attribute.
            userPortrait = new UserPortrait(user.UserId, Assembly.GetExecutingAssembly().GetName().Version.ToString(), "", "", (int)EventId, "");
        }

        public void OnEntry()
        {
            filePath = Path.Combine(ConfigPath.ActionPath, ConfigPath.ActionFileName);
        }

        public void OnExit()
        {
            try
            {
                if (!Directory.Exists(ConfigPath.ActionPath))
                {
                    Directory.CreateDirectory(ConfigPath.ActionPath);
                }
                // Directory and write errors are caught, so a failed record never breaks the
                // decorated method; the portrait is cleared either way.
                File.AppendAllLines(filePath, new string[] { userPortrait.ToString() });
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                userPortrait = null;
            }
        }

        public void OnException(Exception exception)
        {
        }
    }
}
