/*
 * Builds everything one test needs and tears it down again. It starts local HTTP servers from
 * StandInServers on a port the system picks and seeds an in-memory POS host with products, users,
 * payment types and one open order. It then registers the marking plug-in on that host and
 * constructs WaiterPlugin with its settings passed as environment variables. Tests reach plug-in
 * services through Get and the servers' recorded state through State, and Dispose removes the
 * servers and the host's data directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlcoholMarkingPlugin;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PrireFen;
using Resto.Front.Api;
using Resto.Front.Api.InMemory;
using Servers;
using Xunit;

// The POS host's context is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// The stand-in servers on a free loopback port, an in-memory host seeded with one open order, the
/// companion marking plug-in, and WaiterPlugin loaded as the host loads it.
/// </summary>
public sealed class World : IDisposable
{
    /// <summary>
    /// Started in the constructor and disposed in Dispose.
    /// </summary>
    public readonly WebApplication Server;
    /// <summary>
    /// State shared by the servers, resolved from their own services, which tests read and change.
    /// </summary>
    public readonly StandInState State;
    /// <summary>
    /// The address actually bound, known only after start because the port is chosen then.
    /// </summary>
    public readonly string Url;
    public readonly InMemoryHost Host;
    public readonly MarkingPlugin Marking = new();
    public readonly Waiter.Plugin.WaiterPlugin Plugin;

    public readonly User Waiter = new() { Name = "Ivan" };
    /// <summary>
    /// The key ties this type to the card loyalty processor; CardType has no key.
    /// </summary>
    public readonly PaymentType LoyaltyType = new() { Name = "Loyalty", PaymentSystemKey = Card5PaymentProcessor.Card5PaymentKey };
    public readonly PaymentType CardType = new() { Name = "Loyalty card at the POS" };
    public readonly Product Lager, Cola, Ice, Margherita, Pepperoni, Cheese, Soup;
    public readonly OrderProductItem LagerItem, ColaItem, SoupItem;
    public readonly OrderCompoundItem PizzaItem;
    public readonly Order Order;

    /// <param name="settings">Settings given to the plug-in as environment variables; {url} stands for
    /// the stand-in servers' address.</param>
    public World(Dictionary<string, string>? settings = null)
    {
        // Port 0 lets the system pick a free port for each world.
        Server = StandInServers.Create(0, Path.Combine(AppContext.BaseDirectory, "seed.json"));
        Server.StartAsync().GetAwaiter().GetResult();
        // Single fails unless the server listens on exactly one address.
        Url = Server.Urls.Single();
        State = Server.Services.GetRequiredService<StandInState>();

        Host = new InMemoryHost(Directory.CreateTempSubdirectory().FullName)
        {
            Restaurant = new Restaurant { Name = "Bar", CompanyName = "Bar Ltd" },
            Terminal = new Terminal { Name = "Terminal 1" },
            TerminalsGroup = new TerminalsGroup { Name = "Hall" }
        };
        var drinks = new ProductCategory { Name = "Drinks" };
        // Every product shares one category and takes its upper-cased name as its number.
        Product NewProduct(string name, decimal price) => new() { Name = name, Number = name.ToUpper(), Price = price, Category = drinks };
        Host.Products.AddRange([Lager = NewProduct("Lager", 100), Cola = NewProduct("Cola", 100), Ice = NewProduct("Ice", 10),
            Margherita = NewProduct("Margherita", 600), Pepperoni = NewProduct("Pepperoni", 700), Cheese = NewProduct("Cheese", 50),
            Soup = NewProduct("Soup", 150)]);
        Host.Users.Add(Waiter);
        Host.PaymentTypes.AddRange([LoyaltyType, CardType]);
        // The sums are set so tests can add them up: the lager costs 200 but results in 180, the
        // primary pizza half costs 300 but results in 270, and the soup is deleted, so it drops
        // out of totals.
        Host.Orders.Add(Order = new Order
        {
            Number = 1,
            Waiter = Waiter,
            Items =
            [
                LagerItem = new OrderProductItem { Product = Lager, Amount = 2, Cost = 200, ResultSum = 180, Waiter = Waiter },
                ColaItem = new OrderProductItem
                {
                    Product = Cola, Cost = 100, ResultSum = 100, Waiter = Waiter,
                    AssignedModifiers = [new OrderModifierItem { Product = Ice, Cost = 10, ResultSum = 10 }]
                },
                PizzaItem = new OrderCompoundItem
                {
                    Waiter = Waiter,
                    PrimaryComponent = new OrderCompoundItemComponent { Product = Margherita, Cost = 300, ResultSum = 270 },
                    SecondaryComponent = new OrderCompoundItemComponent { Product = Pepperoni, Cost = 350, ResultSum = 350 },
                    CommonModifiers = [new OrderModifierItem { Product = Cheese, Cost = 50, ResultSum = 50 }]
                },
                SoupItem = new OrderProductItem { Product = Soup, Cost = 150, ResultSum = 150, Waiter = Waiter, Deleted = true }
            ]
        });
        // Set before the marking plug-in registers and WaiterPlugin is built, so both use this
        // host.
        PluginContext.Operations = Host;
        PluginContext.Integration = Host;
        Marking.Register(Host);

        // The given settings are copied first and the three fixed keys are written over them, so a
        // test can't change the loyalty or cloud addresses or the cloud key.
        settings = new Dictionary<string, string>(settings ?? [])
        {
            ["CardLoyaltySystem__Url"] = Url,
            ["WAITER_CLOUD_URL"] = Url + "/cloud/",
            ["WAITER_CLOUD_API_KEY"] = "local-cloud-key"
        };
        foreach (var (key, value) in settings)
            Environment.SetEnvironmentVariable(key, value.Replace("{url}", Url));
        // Built while the variables are set.
        Plugin = new Waiter.Plugin.WaiterPlugin();
        // Only CardLoyaltySystem keys are cleared. Every World sets the cloud keys again, but an
        // advanced key left set would carry into a later World that doesn't give it.
        foreach (var key in settings.Keys.Where(x => x.StartsWith("CardLoyaltySystem")))
            Environment.SetEnvironmentVariable(key, null);
    }

    /// <summary>
    /// Throws if the plug-in's container has no such service.
    /// </summary>
    public T Get<T>() where T : notnull => Plugin.Services.GetRequiredService<T>();

    public void Dispose()
    {
        // Disposes the plug-in first, then the servers, then deletes the host's data directory
        // with everything in it.
        Plugin.Dispose();
        Server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        Directory.Delete(Host.GetDataStorageDirectoryPath(), recursive: true);
    }
}
