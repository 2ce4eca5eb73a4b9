/*
 * Registers the food pairing services, data sources and background event saver with dependency
 * injection, plus the WaiterCloudClient registrations.
 */
using FoodPairings.DataSources.Configuration;
using FoodPairings.DataSources.Metrics;
using FoodPairings.Events;
using FoodPairings.Services;
using FoodPairings.Services.Analytics;
using Microsoft.Extensions.DependencyInjection;
using WaiterCloudClient.Extensions;

namespace FoodPairings.Extensions {
    public static class ServiceCollectionExtensions {
        /// <summary>
        /// The hosted service is resolved from the singleton IFoodPairingsEventsSaver registration.
        /// Callers enqueue into the same instance whose background loop drains the queue;
        /// AddHostedService&lt;T&gt; alone would build a second, separate instance.
        /// </summary>
        public static IServiceCollection AddFoodPairings(this IServiceCollection services) =>
            services
                .AddSingleton<IFoodPairingsEventsSaver, FoodPairingsEventsSaver>()
                .AddSingleton<IFoodPairingsMetricsDataSource, FileFoodPairingsMetricsDataSource>()
                .AddSingleton<IFoodPairingsConfigurationDataSource, FoodPairingsConfigurationDataSource>()
                .AddTransient<IFoodPairingsService, FoodPairingsService>()
                .AddTransient<IFoodPairingsAnalyticsService, CompositeFoodPairingsAnalyticsService>()
                .AddTransient<FileFoodPairingsAnalyticsService>()
                .AddTransient<CloudFoodPairingsAnalyticsService>()
                .AddHostedService(x => x.GetRequiredService<IFoodPairingsEventsSaver>())
                .AddWaiterCloudClient();
    }
}
