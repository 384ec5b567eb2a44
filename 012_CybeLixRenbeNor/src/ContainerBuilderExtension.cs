/*
 * Registers with an Autofac builder every concrete type in a named assembly whose simple name
 * contains "ViewModel", so those view models can be resolved from the container without listing
 * them one by one.
 */
using Autofac;
using AutoMapper;
using Caliburn.Micro;
using System;
using System.Linq;
using System.Reflection;
using IContainer = Autofac.IContainer;
using IConfigurationProvider = AutoMapper.IConfigurationProvider;

namespace CybeLix.RenbeNor
{
    public static class ContainerBuilderExtension
    {
        /// <summary>
        /// Register ViewModels
        /// </summary>
        /// <param name="builder">ContainerBuilder</param>
        /// <param name="assemblyName">dll名称(without ext)</param>
        /// <param name="filetrList">过滤列表</param>
        public static void RegisterViews(this ContainerBuilder builder, string assemblyName, params string[] filetrList)
        {
            Assembly assembly = Assembly.Load(new AssemblyName(assemblyName));
            if (assembly == null)
            {
                throw new DllNotFoundException($"the dll \"{assemblyName}\" not be found");
            }
            // The match is a case-sensitive substring test, so e.g. ShellViewModel and
            // ViewModelBase both qualify, while abstract classes and interfaces are dropped.
            var types = assembly.GetTypes().Where(t => t.Name.Contains("ViewModel") && !t.GetTypeInfo().IsAbstract);
            foreach (var typeinfo in types)
            {
                // Entries in filetrList are compared with exact simple type names: passing
                // "ShellViewModel" skips only that type, and a null or empty list registers every
                // match.
                if (filetrList == null || !filetrList.Contains(typeinfo.Name))
                {
                    builder.RegisterType(typeinfo);
                }
            }
        }
    }
}
