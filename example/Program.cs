// Does the POS host's part: seeds the in-memory host, loads WaiterPlugin and runs each job of the
// back end once against the stand-in servers (stubs/Servers), printing what came back.
using System;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using AlcoholMarking.Services.CommonMarking;
using AlcoholMarking.Services.DraughtBeer;
using AlcoholMarkingPlugin;
using AlcoholMarkingPlugin.Models;
using Arbus.Network;
using FoodPairings.Services;
using FoodPairings.Services.Analytics;
using Microsoft.Extensions.DependencyInjection;
using PrireFen;
using PrireFen.Entities;
using PrireFen.Network;
using Resto.Front.Api;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.InMemory;
using WaiterCloudClient.Enums;
using WaiterCloudClient.Models;
using WaiterCloudClient.Services;

// CreateTempSubdirectory makes a new, uniquely named directory on each run, and nothing here
// deletes it.
var host = new InMemoryHost(Directory.CreateTempSubdirectory("waiter-example").FullName)
{
    Restaurant = new Restaurant { Name = "Bar", CompanyName = "Bar Ltd" },
    Terminal = new Terminal { Name = "Terminal 1" },
    TerminalsGroup = new TerminalsGroup { Name = "Hall" }
};
var waiter = new User { Name = "Ivan" };
var drinks = new ProductCategory { Name = "Drinks" };
var food = new ProductCategory { Name = "Food" };
var lager = new Product { Name = "Lager", Number = "1", Price = 100, Category = drinks };
var cola = new Product { Name = "Cola", Number = "2", Price = 100, Category = drinks };
var ice = new Product { Name = "Ice", Number = "3", Price = 10, Category = drinks };
var margherita = new Product { Name = "Margherita", Number = "4", Price = 600, Category = food };
var pepperoni = new Product { Name = "Pepperoni", Number = "5", Price = 700, Category = food };
var cheese = new Product { Name = "Cheese", Number = "6", Price = 50, Category = food };
// Two units at Cost 200 with ResultSum 180, 20 below cost; the cola and its modifier have equal
// cost and result.
var lagerItem = new OrderProductItem { Product = lager, Amount = 2, Cost = 200, ResultSum = 180, Waiter = waiter };
var colaItem = new OrderProductItem
{
    Product = cola, Cost = 100, ResultSum = 100, Waiter = waiter,
    AssignedModifiers = [new OrderModifierItem { Product = ice, Cost = 10, ResultSum = 10 }]
};
// Only the primary component's ResultSum (270) is below its Cost (300).
var pizzaItem = new OrderCompoundItem
{
    Waiter = waiter,
    PrimaryComponent = new OrderCompoundItemComponent { Product = margherita, Cost = 300, ResultSum = 270 },
    SecondaryComponent = new OrderCompoundItemComponent { Product = pepperoni, Cost = 350, ResultSum = 350 },
    CommonModifiers = [new OrderModifierItem { Product = cheese, Cost = 50, ResultSum = 50 }]
};
// Covers three item shapes: a plain item, an item with its own modifier, and a compound item with
// two components and a common modifier.
var order = new Order { Number = 1, Waiter = waiter, Items = [lagerItem, colaItem, pizzaItem] };
// Carries Card5PaymentProcessor's key, which ties it to the processor the plug-in registers as a
// payment system; Cash has no key.
var loyalty = new PaymentType { Name = "Loyalty", PaymentSystemKey = Card5PaymentProcessor.Card5PaymentKey };
host.Users.Add(waiter);
host.Products.AddRange([lager, cola, ice, margherita, pepperoni, cheese]);
host.Orders.Add(order);
host.PaymentTypes.AddRange([loyalty, new PaymentType { Name = "Cash" }]);

var rawLager = Guid.NewGuid();
// Draught beer and common marks are on, packed beer is off. Lager maps as Beer to raw product
// rawLager at 0.5 per portion, and the tap below pours rawLager, so lager links to that keg.
// Cola's raw product is new and is on no tap.
var marking = new MarkingPlugin { Config = new AlcoholMarkingPluginConfig(true, true, false) };
marking.MenuItemProductInfos.AddRange([
    new MenuItemProductInfoEntityItem(lager.Id, rawLager, AlcoholProductType.Beer, true, 0.5m),
    new MenuItemProductInfoEntityItem(cola.Id, Guid.NewGuid(), AlcoholProductType.CommonMark, true, 0.33m)]);
marking.KegTaps.Add(new TapKegEntityItem(rawLager, "KEG-0001"));
// Registers the three external operations on the host. This has to happen before the marking
// services run, since the back end reads this data by calling those operations.
marking.Register(host);

// Both must be set before the plug-in is built: its constructor registers these values as services
// and registers the payment processor through PluginContext.Operations.
PluginContext.Operations = host;
PluginContext.Integration = host;
// The using disposes the plug-in when the program ends, which stops and disposes its host.
using var plugin = new Waiter.Plugin.WaiterPlugin();
var services = plugin.Services;
// Relaxed escaping prints non-ASCII text as it is rather than as escape sequences.
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
// Strings are printed verbatim; anything else goes through JSON, so a null result shows as null.
void Print(string job, object? result) => Console.WriteLine($"{job}: {(result as string ?? JsonSerializer.Serialize(result, json))}");

// Loyalty
var posServer = services.GetRequiredService<ICard5PosServer>();
await services.GetRequiredService<Card5PosConnectionChecker>().CheckConnection("http://127.0.0.1:7001");
Print("Connection check", "ok");
Print("Payment types", Card5PaymentProcessor.GetPaymentTypes().Select(x => x.Name));
Print("Guest", await posServer.FindClient("+70000000001"));
Print("Wallets", await posServer.GetWallets("+70000000001"));
var limits = await posServer.GetPaymentLimits(order.Id);
Print("Payment limits", limits);
Print("Order update", await posServer.UpdateOrder(order.Id));
try
{
    // Pays 400 with the loyalty type, passing as data the JSON of the Bonus-program limits only.
    host.PaySilently(order.Id, loyalty.Id, 400,
        JsonSerializer.Serialize(limits.Where(x => x.ProgramType == ProgramType.Bonus), GlobalJsonSerializerOptions.Options));
    Print("Paid silently", order.Payments.Select(x => x.Type.Name));
}
catch (PaymentActionFailedException e) // the stand-in's wallets are spent by earlier runs
{
    Print("Payment refused", e.Message);
}

// Cloud
var cloud = services.GetRequiredService<IWaiterCloudService>();
await cloud.SendOrder(new OrderDto(host.Restaurant.DepartmentId, host.Restaurant.CompanyName, host.Restaurant.Name, order,
    host.Restaurant, host.Terminal, host.TerminalsGroup));
await cloud.SendUpsale(new UpsaleDto(colaItem.Id, order.Id, DateTime.Now, host.Restaurant.DepartmentId, host.Restaurant.CompanyName, waiter.Name));
await cloud.SendAnotherRoundOfDrinksEvent(new AnotherRoundOfDrinksEventDto(order.Id, AnotherRoundOfDrinksEventType.Offered, 300, 1010,
    DateTime.Now, host.Restaurant.DepartmentId, host.Restaurant.CompanyName, waiter.Name));
await cloud.SendMenu("""{"categories":["Drinks","Food"]}""", host.Restaurant.DepartmentId);
// Read before TrackFoodPairingsConfiguration has sent anything, for comparison with the later
// read.
Print("Cloud master configuration before any report", await cloud.GetMasterConfiguration(host.Restaurant.DepartmentId, host.TerminalsGroup.Id));

// Alcohol marking
services.GetRequiredService<IDraughtBeerService>().FillDraughtBeerData(order.Id, host);
// GetOrderExternalData returns a string, which Print shows as it is.
Print("Draught beer", host.GetOrderExternalData(order.Id, "DraughtBeerAlcoholMarkingPlugin"));
var commonMarking = services.GetRequiredService<ICommonMarkingService>();
// Cola's GTIN is set first; EnsureGtinsAreFilled then works on the whole order.
commonMarking.SetGtinForItem(order.Id, colaItem.Id, "4601234567890");
commonMarking.EnsureGtinsAreFilled(order.Id);
Print("Packed drinks", host.GetOrderExternalData(order.Id, "CommonMarkAlcoholMarkingPlugin"));

// Food pairings
var foodPairings = services.GetRequiredService<IFoodPairingsService>();
var analytics = services.GetRequiredService<IFoodPairingsAnalyticsService>();
var rule = await foodPairings.CreateFoodPairing(new([lager.Id], [cola.Id]));
// Keeps lager as the trigger and adds margherita, so the rule now suggests cola and margherita.
Print("Food pairing updated", await foodPairings.UpdateFoodPairing(rule.Id, new([lager.Id], [cola.Id, margherita.Id])));
await analytics.TrackFoodPairingsConfiguration();
Print("Cloud master configuration", await cloud.GetMasterConfiguration(host.Restaurant.DepartmentId, host.TerminalsGroup.Id));
// Created after the configuration was reported, so it is not in what was sent.
var other = await foodPairings.CreateFoodPairing(new([cola.Id], [ice.Id]));
await foodPairings.SynchronizeWithMasterConfiguration();
Print("Food pairings after sync", await foodPairings.GetFoodPairings());
// SynchronizeWithMasterConfiguration replaces the local rules with the cloud's master list when
// there is one, which drops this rule; the delete then finds nothing and returns false.
Print("Deleted a food pairing no longer there", await foodPairings.DeleteFoodPairing(other.Id));
// Returns void, so nothing here waits for the event to be stored.
analytics.TrackFoodPairingItemAdded(order.Id, colaItem.Id);
analytics.TrackFoodPairingItemAdded(order.Id, pizzaItem.Id);
await Task.Delay(500); // the background saver writes the events
order.CloseTime = DateTime.Now;
await analytics.TrackFoodPairingOrderInfo(order);
// The period runs from midnight today to midnight tomorrow, which holds the DateTime.Now values
// set above unless the run crosses midnight.
Print("Food pairings analytics", await analytics.GetFoodPairingsAnalytics(DateTime.Today, DateTime.Today.AddDays(1)));
