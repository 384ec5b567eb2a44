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

    /// <summary>Fills the builder that modules registered on with the service collection, then builds the container.</summary>
    internal sealed class AbpAutofacServiceProviderFactory(ContainerBuilder builder) : IServiceProviderFactory<ContainerBuilder>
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
    public static class AbpAutofacAbpApplicationCreationOptionsExtensions
    {
        public static void UseAutofac(this AbpApplicationCreationOptions options)
        {
            var builder = new ContainerBuilder();
            options.Services.AddObjectAccessor(builder);
            options.Services.AddSingleton<IServiceProviderFactory<ContainerBuilder>>(new Autofac.AbpAutofacServiceProviderFactory(builder));
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpAutofacServiceCollectionExtensions
    {
        public static ContainerBuilder GetContainerBuilder(this IServiceCollection services)
        {
            return services.GetObjectOrNull<ContainerBuilder>() ?? throw new Volo.Abp.AbpException("Call UseAutofac() on the application creation options first.");
        }
    }
}
