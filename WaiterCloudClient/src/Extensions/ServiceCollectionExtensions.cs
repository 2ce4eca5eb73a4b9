/*
 * Registers the cloud client: one WaiterCloudHttpClientContext per container and a new
 * IWaiterCloudService on each resolve.
 */
using Microsoft.Extensions.DependencyInjection;
using WaiterCloudClient.Network.HttpContexts;
using WaiterCloudClient.Services;

namespace WaiterCloudClient.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddWaiterCloudClient(this IServiceCollection services) =>
        services
            .AddSingleton<WaiterCloudHttpClientContext>()
            .AddTransient<IWaiterCloudService, WaiterCloudService>();
}
