/*
 * Registers the alcohol-marking repositories and services with the dependency container. Each
 * interface is mapped to one implementation as transient, so every resolve builds a new instance
 * and no instance is shared between consumers.
 */
using AlcoholMarking.Repositories.AlcoholMarkingPlugin;
using AlcoholMarking.Repositories.DraughtBeer;
using AlcoholMarking.Repositories.PackedBeer;
using AlcoholMarking.Repositories.PackedDrinks;
using AlcoholMarking.Services.CommonMarking;
using AlcoholMarking.Services.DraughtBeer;
using Microsoft.Extensions.DependencyInjection;

namespace AlcoholMarking.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Returns the same collection so calls chain. The plug-in calls it alongside AddTalnetec and
    /// AddFoodPairings.
    /// </summary>
    public static IServiceCollection AddAlcoholMarking(this IServiceCollection services) =>
        services
            .AddTransient<IAlcoholMarkingPluginRepository, AlcoholMarkingPluginRepository>()
            .AddTransient<IDraughtBeerRepository, DraughtBeerRepository>()
            .AddTransient<IPackedBeerRepository, PackedBeerRepository>()
            .AddTransient<IPackedDrinksRepository, PackedDrinksRepository>()
            .AddTransient<IDraughtBeerService, DraughtBeerService>()
            .AddTransient<ICommonMarkingService, CommonMarkingService>();
}
