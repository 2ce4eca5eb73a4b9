/*
 * Checks each call of IWaiterCloudService against the local servers of a World, reading every send
 * back from World.State.Cloud, where each received body is kept as parsed JSON under a key for its
 * kind of call. The food-pairing configuration is sent and then read back as the master
 * configuration. The last test stops the server first, to show that a failed send completes and a
 * failed read yields null.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using WaiterCloudClient.Enums;
using WaiterCloudClient.Models;
using WaiterCloudClient.Services;
using Xunit;

namespace Tests;

public class CloudTests
{
    /// <summary>
    /// Returns the only body recorded under that key: Assert.Single fails on zero or several
    /// bodies, and the dictionary indexer throws if nothing of that kind arrived.
    /// </summary>
    private static JsonElement Kept(World world, string kind) => Assert.Single(world.State.Cloud[kind]);

    /// <summary>
    /// Builds a configuration with one rule, whose trigger is the world's cola and whose one
    /// suggested group, Snacks, holds the same cola; it is tied to the world's terminal group, so
    /// GetMasterConfiguration can find it by that group's id.
    /// </summary>
    private static FoodPairingsConfigurationDto Configuration(World world)
    {
        var cola = new ProductDto(world.Cola.Id, "Cola", 100, new CategoryDto(Guid.NewGuid(), "Drinks"));
        return new FoodPairingsConfigurationDto(world.Host.Terminal.Id, "Terminal 1", world.Host.Restaurant.DepartmentId, "Bar Ltd",
            [new FoodPairingDto(Guid.NewGuid(), [cola], [new SuggestedGroupDto(Guid.NewGuid(), "Snacks", [cola])])],
            "Bar", "Hall", world.Host.TerminalsGroup.Id);
    }

    [Fact]
    public async Task SendsOrderOnPay()
    {
        using var world = new World();
        var restaurant = world.Host.Restaurant;

        await world.Get<IWaiterCloudService>().SendOrder(new OrderDto(restaurant.DepartmentId, restaurant.CompanyName, restaurant.Name,
            world.Order, restaurant, world.Host.Terminal, world.Host.TerminalsGroup));

        // The order body keeps PascalCase names (Order, then Id), unlike the camelCase upsale and
        // drinks bodies below.
        Assert.Equal(world.Order.Id, Kept(world, "order").GetProperty("Order").GetProperty("Id").GetGuid());
    }

    [Fact]
    public async Task SendsUpsale()
    {
        using var world = new World();

        await world.Get<IWaiterCloudService>().SendUpsale(new UpsaleDto(world.ColaItem.Id, world.Order.Id, DateTime.Now,
            world.Host.Restaurant.DepartmentId, "Bar Ltd", "Ivan"));

        Assert.Equal(world.ColaItem.Id, Kept(world, "upsale").GetProperty("itemId").GetGuid());
    }

    [Fact]
    public async Task SendsAnotherRoundOfDrinksEvent()
    {
        using var world = new World();

        await world.Get<IWaiterCloudService>().SendAnotherRoundOfDrinksEvent(new AnotherRoundOfDrinksEventDto(world.Order.Id,
            AnotherRoundOfDrinksEventType.Accepted, 200, 1010, DateTime.Now, world.Host.Restaurant.DepartmentId, null, "Ivan"));

        // The event type arrives as its integer value, not as its name.
        Assert.Equal((int)AnotherRoundOfDrinksEventType.Accepted, Kept(world, "drinks").GetProperty("eventType").GetInt32());
    }

    [Fact]
    public async Task SendsMenuAsGiven()
    {
        using var world = new World();
        var departmentId = world.Host.Restaurant.DepartmentId;

        // The menu text is passed through as JSON: the check below indexes categories as an array,
        // which a re-quoted string would not allow.
        await world.Get<IWaiterCloudService>().SendMenu("""{"categories":["Drinks"]}""", departmentId);

        // The key is built from the department id the menu was sent for.
        Assert.Equal("Drinks", Kept(world, $"menu {departmentId}").GetProperty("categories")[0].GetString());
    }

    [Fact]
    public async Task SendsConfigurationAndReadsItBackAsMaster()
    {
        using var world = new World();
        var cloud = world.Get<IWaiterCloudService>();

        await cloud.SendFoodPairingsConfiguration(Configuration(world));
        var master = await cloud.GetMasterConfiguration(world.Host.Restaurant.DepartmentId, world.Host.TerminalsGroup.Id);
        // A terminal group with no configuration sent for it comes back as null, not as an error.
        var absent = await cloud.GetMasterConfiguration(world.Host.Restaurant.DepartmentId, Guid.NewGuid());

        Assert.Equal("Snacks", Assert.Single(Assert.Single(master!.FoodPairings).SuggestedGroups).Name);
        Assert.Null(absent);
    }

    [Fact]
    public async Task FailedCallsDoNotThrow()
    {
        using var world = new World();
        var cloud = world.Get<IWaiterCloudService>();
        // With the server stopped, every call below fails at the connection.
        await world.Server.StopAsync();

        // Completes without throwing, and the read after it returns null instead of failing.
        await cloud.SendFoodPairingsConfiguration(Configuration(world));
        Assert.Null(await cloud.GetMasterConfiguration(world.Host.Restaurant.DepartmentId, world.Host.TerminalsGroup.Id));
    }
}
