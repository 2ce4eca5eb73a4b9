/*
 * Exercises the card loyalty plug-in against a World. ICard5PosServer looks up guests, wallets and
 * payment limits on the local servers, and the host's silent payment charges the bonus wallets
 * named in the custom data. Most payment tests first serialize the bonus limits with BonusWallets
 * and pass that text as custom data, then read balances back from World.State.Data to show what
 * was charged or left untouched. The rest cover guest lookup with and without the advanced server,
 * token renewal, the order sent for a loyalty result, and the checks on the POS address.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Arbus.Network;
using PrireFen;
using PrireFen.Entities;
using PrireFen.Network;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.InMemory;
using Waiter.Shared.Resources;
using Xunit;

namespace Tests;

public class LoyaltyTests
{
    /// <summary>
    /// Phone of the seeded guest whose wallets most tests use.
    /// </summary>
    private const string AnnaPhone = "+70000000001";

    /// <summary>
    /// Reads a wallet balance from the servers' seeded data; it fails unless exactly one guest has
    /// the phone and that guest has exactly one wallet of the name.
    /// </summary>
    private static decimal Balance(World world, string walletName, string phone = AnnaPhone) =>
        world.State.Data.Guests.Single(x => x.Phone == phone).Wallets.Single(x => x.Name == walletName).Balance;

    /// <summary>
    /// Looks the guest up before asking for the order's payment limits, as
    /// GetsBonusThenDepositLimits does. It keeps the first count bonus limits and serializes them
    /// with the plug-in's JSON options as the custom data a silent payment takes.
    /// </summary>
    private static async Task<string> BonusWallets(World world, int count = int.MaxValue)
    {
        var posServer = world.Get<ICard5PosServer>();
        await posServer.FindClient(AnnaPhone);
        var wallets = await posServer.GetPaymentLimits(world.Order.Id);
        return JsonSerializer.Serialize(wallets.Where(x => x.ProgramType == ProgramType.Bonus).Take(count), GlobalJsonSerializerOptions.Options);
    }

    [Fact]
    public async Task PaysSilentlyFromWalletsFilledInOrder()
    {
        using var world = new World();

        // 400 takes all 300 from the first bonus wallet and 100 from the 200 in the second, which
        // leaves 0 and 100.
        world.Host.PaySilently(world.Order.Id, world.LoyaltyType.Id, 400, await BonusWallets(world));

        Assert.Equal(0, Balance(world, "Bonuses"));
        Assert.Equal(100, Balance(world, "Birthday bonuses"));
        Assert.Equal(world.LoyaltyType, Assert.Single(world.Order.Payments).Type);
    }

    [Fact]
    public async Task RefusesSumAboveLimitsAndChargesNothing()
    {
        using var world = new World();
        var wallets = await BonusWallets(world);

        // 501 is one more than the two bonus limits together, 300 plus 200.
        var error = Assert.Throws<PaymentActionFailedException>(() =>
            world.Host.PaySilently(world.Order.Id, world.LoyaltyType.Id, 501, wallets));

        Assert.Equal(Translate.CardNonSufficientFunds, error.Message);
        Assert.Equal(300, Balance(world, "Bonuses"));

        // Within the program's limits, but above what the one selected wallet holds.
        var firstWallet = await BonusWallets(world, 1);
        // Only the first wallet, holding 300, is passed, and it can't cover 400.
        error = Assert.Throws<PaymentActionFailedException>(() =>
            world.Host.PaySilently(world.Order.Id, world.LoyaltyType.Id, 400, firstWallet));

        Assert.Equal(Translate.CardNonSufficientFunds, error.Message);
        // Neither refusal charged a wallet or added a payment to the order.
        Assert.Equal((300, 0), (Balance(world, "Bonuses"), world.Order.Payments.Count));
    }

    [Fact]
    public async Task RefusesOrderWithNativeCardPayment()
    {
        using var world = new World();
        // An earlier payment by the card type, carrying this kind of additional data, blocks the
        // loyalty payment.
        world.Order.Payments = [new PaymentItem { Type = world.CardType, AdditionalData = new IikoCard51PaymentItemAdditionalData() }];
        var wallets = await BonusWallets(world);

        var error = Assert.Throws<PaymentActionFailedException>(() =>
            world.Host.PaySilently(world.Order.Id, world.LoyaltyType.Id, 100, wallets));

        Assert.Equal(string.Format(Translate.TheUseOfPaymentTypeTogetherWithIsProhibited, "Loyalty", world.CardType.Name), error.Message);
        // No payment reached the servers.
        Assert.Empty(world.State.Payments);
    }

    [Theory]
    [InlineData("[]")]
    [InlineData(null)]
    public void RefusesPaymentWithoutWallets(string? customData)
    {
        using var world = new World();

        Assert.Throws<PaymentActionFailedException>(() =>
            world.Host.PaySilently(world.Order.Id, world.LoyaltyType.Id, 100, customData));
        Assert.Empty(world.State.Payments);
    }

    [Fact]
    public void RefusesPaymentFromPosScreen()
    {
        using var world = new World();

        // Payment by this type goes through PaySilently; collecting data through the processor
        // throws.
        Assert.Throws<PaymentActionFailedException>(() => world.Host.GetPaymentProcessor(world.LoyaltyType.Id)
            .CollectData(world.Order.Id, world.LoyaltyType.Id, world.Waiter, null!, null!, new PaymentDataContext(null)));
    }

    [Fact]
    public async Task FindsGuestByCardNumber()
    {
        using var world = new World();

        // The card number finds the same guest as the phone constant, with the card number filled
        // in.
        var guest = await world.Get<ICard5PosServer>().FindClient("1001");

        Assert.Equal(("Anna", "Petrova", AnnaPhone, "1001"), (guest.FirstName, guest.SecondName, guest.Phone, guest.CardNumber));
    }

    [Fact]
    public async Task UnknownGuestForcesSyncRetriesThenIsNotFound()
    {
        using var world = new World();

        // An unknown number leads to one forced sync on the servers and four guest lookups in all
        // before the not-found error.
        var error = await Assert.ThrowsAsync<PaymentActionFailedException>(() => world.Get<ICard5PosServer>().FindClient("404"));

        Assert.Equal(Translate.ClientWasNotFoundByTrackCard5, error.Message);
        Assert.Equal((1, 4), (world.State.ForcedSyncs, world.State.GuestLookups));
    }

    [Fact]
    public async Task FindsGuestOnAdvancedServerWhenConfigured()
    {
        // World replaces the {url} placeholder with the servers' address when it sets these
        // variables.
        using var world = new World(new Dictionary<string, string>
        {
            ["CardLoyaltySystem__Advanced__Url"] = "{url}/advanced/guests/",
            ["CardLoyaltySystem__Advanced__AuthorizationHeader"] = "Bearer local-advanced-key"
        });

        var guest = await world.Get<ICard5PosServer>().FindClient("1002");

        Assert.Equal(("Boris", "Ivanov", null), (guest.FirstName, guest.SecondName, guest.CardNumber));
        // No regular lookup was made, so the advanced server alone answered.
        Assert.Equal(0, world.State.GuestLookups);
    }

    [Fact]
    public async Task GetsGuestWallets()
    {
        using var world = new World();

        var wallets = await world.Get<ICard5PosServer>().GetWallets("1002");

        Assert.Equal(("Bonuses", 50m), (Assert.Single(wallets).Name, wallets[0].Balance));
    }

    [Fact]
    public async Task GetsBonusThenDepositLimits()
    {
        using var world = new World();
        var posServer = world.Get<ICard5PosServer>();
        await posServer.FindClient(AnnaPhone);

        var limits = await posServer.GetPaymentLimits(world.Order.Id);

        // Equal compares the sequences in order, so the two bonus limits must come before the
        // deposit limit.
        Assert.Equal([(ProgramType.Bonus, 300m), (ProgramType.Bonus, 200m), (ProgramType.Deposit, 1000m)],
            limits.Select(x => (x.ProgramType, x.MaxPayment)));
    }

    [Fact]
    public async Task SendsOrderAndGetsLoyaltyResult()
    {
        using var world = new World();
        // A culture with a non-Gregorian calendar, so a culture-dependent date format would give a
        // different year.
        CultureInfo.CurrentCulture = new CultureInfo("th-TH");

        var result = await world.Get<ICard5PosServer>().UpdateOrder(world.Order.Id);

        // Lager 200, Cola 100 with Ice 10, pizza halves 300 and 350 with Cheese 50; the deleted soup is left out.
        Assert.Equal(new(1010, 50, 960), result);
        var items = world.State.Orders[world.Order.Id].GetProperty("items").EnumerateArray().ToList();
        // Six entries in this order: lager, cola, its ice, the two pizza halves and the cheese.
        Assert.Equal([0, 0, 2, 1, 1, 3], items.Select(x => x.GetProperty("itemType").GetInt32()));
        // The common modifier is tied to the pizza's primary component through parentId.
        Assert.Equal(world.PizzaItem.PrimaryComponent.Id, items[5].GetProperty("parentId").GetGuid());
        // The fixed format keeps the Gregorian year whatever the machine's culture.
        Assert.Equal(world.Order.OpenTime.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture),
            world.State.Orders[world.Order.Id].GetProperty("openTimeString").GetString());
    }

    [Fact]
    public async Task RenewsRejectedTokenAndRetriesOnce()
    {
        using var world = new World();
        var posServer = world.Get<ICard5PosServer>();
        await posServer.GetWallets("1002");
        var firstToken = world.State.LastToken;
        // Overwriting the token the servers last issued makes them reject the plug-in's token on
        // the next call.
        world.State.LastToken = "issued to another client";

        var wallets = await posServer.GetWallets("1002");

        Assert.Single(wallets);
        // The second call still returned the wallet, and a new token was issued.
        Assert.NotEqual(firstToken, world.State.LastToken);
    }

    [Fact]
    public async Task ChecksPosServerAddress()
    {
        using var world = new World();
        var checker = world.Get<Card5PosConnectionChecker>();

        await checker.CheckConnection(world.Url);

        // Refused before any request is made.
        Assert.Equal("Pos address is empty", Record.Exception(() => { checker.CheckConnection(""); })?.Message);
        // An address without a scheme is refused as well.
        Assert.Equal("Pos address in invalid format", Record.Exception(() => { checker.CheckConnection("127.0.0.1:7001"); })?.Message);
    }

    [Fact]
    public void ListsPaymentTypesOfLoyaltyKey()
    {
        using var world = new World();

        // Only the type whose PaymentSystemKey is the loyalty key is listed; the card type has no
        // key.
        Assert.Equal([world.LoyaltyType], Card5PaymentProcessor.GetPaymentTypes());
    }
}
