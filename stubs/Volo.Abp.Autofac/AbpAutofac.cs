// Stands in for Volo.Abp.Autofac (ABP's Autofac integration, not served): UseAutofac() makes ABP build its
// services with Autofac, and GetContainerBuilder() gives modules the builder to register on.
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Autofac
{
    public class AbpAutofacModule : AbpModule
    {
    }

    /// <summary>Hands ABP's service collection to the builder the modules registered on, and builds the Autofac container from it.</summary>
    internal sealed class SharedBuilderFactory(ContainerBuilder builder) : IServiceProviderFactory<ContainerBuilder>
    {
        public ContainerBuilder CreateBuilder(IServiceCollection services)
        {
            builder.Populate(services);
            return builder;
        }

        public IServiceProvider CreateServiceProvider(ContainerBuilder containerBuilder) => new AutofacServiceProvider(containerBuilder.Build());
    }
}

namespace Volo.Abp
{
    /// <summary>Switches an ABP application to Autofac.</summary>
    public static class AutofacSwitch
    {
        public static void UseAutofac(this AbpApplicationCreationOptions options)
        {
            var builder = new ContainerBuilder();
            options.Services.AddObjectAccessor(builder);
            options.Services.AddSingleton<IServiceProviderFactory<ContainerBuilder>>(new Autofac.SharedBuilderFactory(builder));
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>The Autofac builder of an application switched to Autofac.</summary>
    public static class AutofacBuilderAccess
    {
        public static ContainerBuilder GetContainerBuilder(this IServiceCollection services)
        {
            return services.GetObjectOrNull<ContainerBuilder>() ?? throw new Volo.Abp.AbpException("No Autofac builder here: the application was created without options.UseAutofac().");
        }
    }
}
