/*
 * Drives IFoodPairingsService and IFoodPairingsAnalyticsService from a World's plug-in. Rules are
 * created, changed, deleted and synchronized against the master set reported to the cloud. Added
 * items and closed orders are tracked into the metrics data source and the cloud records. Item
 * tracking isn't awaited, so those tests poll with Eventually until the background save and the
 * cloud upsale appear.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using FoodPairings.DataSources.Metrics;
using FoodPairings.Services;
using FoodPairings.Services.Analytics;
using Resto.Front.Api.InMemory;
using Waiter.Shared.Network.DTO.FoodPairings;
using Xunit;

namespace Tests;

public class FoodPairingsTests
{
    /// <summary>
    /// Polls every 20 ms until the condition holds and fails once 5 seconds have passed; a
    /// condition that is true on the first call returns at once, with no delay.
    /// </summary>
    private static async Task Eventually(Func<Task<bool>> condition)
    {
        var stopwatch = Stopwatch.StartNew();
        while (!await condition())
        {
            Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(5), "Timed out.");
            await Task.Delay(20);
        }
    }

    /// <summary>
    /// Counts the metrics events saved for the world's one order, which shows that background
    /// tracking has finished.
    /// </summary>
    private static async Task<int> SavedEvents(World world) =>
        await world.Get<IFoodPairingsMetricsDataSource>().GetEvents(x => x.OrderId == world.Order.Id).CountAsync();

    /// <summary>
    /// Renders a rule as its id, triggers and suggestions in their order, so comparing two
    /// renderings checks the id and the order of both lists at once.
    /// </summary>
    private static string Rule(FoodPairingDto x) => $"{x.Id}: {string.Join(", ", x.TriggerProducts)} -> {string.Join(", ", x.SuggestedProducts)}";

    [Fact]
    public async Task CreatesUpdatesAndDeletesRules()
    {
        using var world = new World();
        var service = world.Get<IFoodPairingsService>();

        var lager = await service.CreateFoodPairing(new([world.Lager.Id], [world.Cola.Id]));
        var cola = await service.CreateFoodPairing(new([world.Cola.Id], [world.Ice.Id]));
        // An update keeps the rule's id and replaces both lists; the final check shows soup before
        // ice, as given here.
        Assert.True(await service.UpdateFoodPairing(lager.Id, new([world.Lager.Id], [world.Soup.Id, world.Ice.Id])));
        Assert.True(await service.DeleteFoodPairing(cola.Id));
        // An unknown id and an already deleted rule give false rather than throwing.
        Assert.False(await service.UpdateFoodPairing(Guid.NewGuid(), new([world.Lager.Id], [world.Cola.Id])));
        Assert.False(await service.DeleteFoodPairing(cola.Id));

        var rule = Assert.Single((await service.GetFoodPairings())!);
        Assert.Equal($"{lager.Id}: {world.Lager.Id} -> {world.Soup.Id}, {world.Ice.Id}", Rule(rule));
    }

    [Fact]
    public async Task ReportsConfigurationAndSyncsWithMasterSet()
    {
        using var world = new World();
        var service = world.Get<IFoodPairingsService>();
        var analytics = world.Get<IFoodPairingsAnalyticsService>();

        // No rules: nothing is reported, and with no master set the local rules stay.
        await analytics.TrackFoodPairingsConfiguration();
        Assert.False(world.State.Cloud.ContainsKey("config"));
        var master = await service.CreateFoodPairing(new([world.Lager.Id], [world.Cola.Id, world.Ice.Id]));
        await service.SynchronizeWithMasterConfiguration();
        Assert.Single((await service.GetFoodPairings())!);

        // Reported as the master set, which then replaces the rules made since.
        await analytics.TrackFoodPairingsConfiguration();
        await service.DeleteFoodPairing(master.Id);
        await service.CreateFoodPairing(new([world.Cola.Id], [world.Ice.Id]));
        await service.SynchronizeWithMasterConfiguration();

        var rule = Assert.Single((await service.GetFoodPairings())!);
        // The restored rule has the master's id as well as its products, not a new id.
        Assert.Equal(Rule(master), Rule(rule));
    }

    [Fact]
    public async Task SavesAddedItemInBackgroundAndReportsItToCloud()
    {
        using var world = new World();

        // Returns without waiting: saving the event and sending the upsale happen in the
        // background.
        world.Get<IFoodPairingsAnalyticsService>().TrackFoodPairingItemAdded(world.Order.Id, world.ColaItem.Id);

        await Eventually(async () => await SavedEvents(world) == 1);
        await Eventually(() => Task.FromResult(world.State.Cloud.ContainsKey("upsale")));
        Assert.Equal(world.ColaItem.Id, Assert.Single(world.State.Cloud["upsale"]).GetProperty("itemId").GetGuid());
    }

    [Fact]
    public async Task TracksClosedOrderAndGivesAnalyticsForHalfOpenPeriod()
    {
        using var world = new World();
        var olga = new User { Name = "Olga" };
        world.Host.Users.Add(olga);
        world.PizzaItem.Waiter = olga;
        // A null waiter is reported under an empty name, as the check below shows.
        world.LagerItem.Waiter = null;
        var analytics = world.Get<IFoodPairingsAnalyticsService>();
        foreach (var item in new OrderRootItem[] { world.LagerItem, world.PizzaItem, world.SoupItem })
            analytics.TrackFoodPairingItemAdded(world.Order.Id, item.Id);
        // Waits for all three saves, the deleted soup included, before the order is closed.
        await Eventually(async () => await SavedEvents(world) == 3);
        var closed = new DateTime(2026, 12, 1, 20, 0, 0);
        world.Order.CloseTime = closed;

        // Sends the closed order to the cloud once, as the last check shows, and places its items
        // in analytics at the close time.
        await analytics.TrackFoodPairingOrderInfo(world.Order);

        // Lager 180, with no waiter; pizza 270 + 350 with Cheese 50; the deleted soup is left out.
        var result = (await analytics.GetFoodPairingsAnalytics(closed, closed.AddHours(1)))!;
        Assert.Equal((850m, 2), (result.TotalRevenue, result.TotalDishes));
        Assert.Equal([new("", 180, 1), new("Olga", 670, 1)], result.StatisticsByWaiters.OrderBy(x => x.WaiterName));
        // The hour that ends at the close time finds nothing, so a period includes its start and
        // excludes its end.
        Assert.Equal(0, (await analytics.GetFoodPairingsAnalytics(closed.AddHours(-1), closed))!.TotalDishes);
        Assert.Single(world.State.Cloud["order"]);
    }
}
