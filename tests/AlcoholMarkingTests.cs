/*
 * Tests of the alcohol-marking services, run against a seeded World that holds a host order with
 * Lager and Cola items and a companion marking plug-in. Draught beer is filled at most once per
 * order, skipped when switched off, and refused without exactly one keg tap. Marked packed drinks
 * must have a GTIN before paying, and packed beer and packed drinks keep their data apart.
 */
using System;
using System.Linq;
using AlcoholMarking.Models;
using AlcoholMarking.Repositories.DraughtBeer;
using AlcoholMarking.Repositories.PackedBeer;
using AlcoholMarking.Repositories.PackedDrinks;
using AlcoholMarking.Services.CommonMarking;
using AlcoholMarking.Services.DraughtBeer;
using Xunit;
using Companion = AlcoholMarkingPlugin.Models;

namespace Tests;

public class AlcoholMarkingTests
{
    /// <summary>
    /// The raw product that links the Lager menu item's marking info to its keg taps, so every tap
    /// below must use it to be found.
    /// </summary>
    private static readonly Guid RawLager = Guid.NewGuid();

    /// <summary>
    /// The companion marks Lager as draught beer in use, poured from raw lager, 0.3335 l a portion.
    /// </summary>
    private static World DraughtBeerWorld(bool enabled = true, params string[] kegMarks)
    {
        var world = new World();
        world.Marking.Config = new Companion.AlcoholMarkingPluginConfig(enabled, false, false);
        world.Marking.MenuItemProductInfos.Add(new(world.Lager.Id, RawLager, Companion.AlcoholProductType.Beer, true, 0.3335m));
        world.Marking.KegTaps.AddRange(kegMarks.Select(x => new Companion.TapKegEntityItem(RawLager, x)));
        // Three portions, so the poured volume is 3 × 0.3335 = 1.0005 litres.
        world.LagerItem.Amount = 3;
        return world;
    }

    private static DraughtBeerExternalData DraughtBeerData(World world) =>
        world.Get<IDraughtBeerRepository>().GetDraughtBeerExternalData(world.Order.Id);

    [Fact]
    public void FillsDraughtBeerDataOnce()
    {
        using var world = DraughtBeerWorld(kegMarks: "KEG-1");
        var service = world.Get<IDraughtBeerService>();

        service.FillDraughtBeerData(world.Order.Id, world.Host);
        // The tap now points at another keg; a second fill must keep KEG-1, because data already
        // filled for the order is not filled again.
        world.Marking.KegTaps[0] = new Companion.TapKegEntityItem(RawLager, "KEG-2");
        service.FillDraughtBeerData(world.Order.Id, world.Host);

        // Assert.Single also checks that the second fill added no duplicate item.
        var item = Assert.Single(DraughtBeerData(world).Items);
        // 3 × 0.3335 = 1.0005, rounded away from zero.
        Assert.Equal(new DraughtBeerItem(world.LagerItem.Id, world.Lager.Id, "KEG-1", 3, 0.3335m, null, 1.001m, 0, 0), item);
    }

    [Fact]
    public void FillsNothingWhenDraughtBeerIsDisabled()
    {
        // With the config's first flag off, filling writes nothing.
        using var world = DraughtBeerWorld(enabled: false, "KEG-1");

        world.Get<IDraughtBeerService>().FillDraughtBeerData(world.Order.Id, world.Host);

        Assert.Empty(DraughtBeerData(world).Items);
    }

    /// <summary>
    /// The empty InlineData gives no keg marks, so there are no taps; the other case gives two taps
    /// for the same raw product.
    /// </summary>
    [Theory]
    [InlineData]
    [InlineData("KEG-1", "KEG-2")]
    public void RefusesBeerWithoutExactlyOneTap(params string[] kegMarks)
    {
        using var world = DraughtBeerWorld(kegMarks: kegMarks);

        // Either way the fill is cancelled and nothing is saved, so a cashier can't go on with an
        // ambiguous or unknown keg.
        Assert.Throws<OperationCanceledException>(() =>
            world.Get<IDraughtBeerService>().FillDraughtBeerData(world.Order.Id, world.Host));
        Assert.Empty(DraughtBeerData(world).Items);
    }

    [Fact]
    public void EnsuresMarkedDrinksHaveGtins()
    {
        using var world = new World();
        world.Marking.Config = new Companion.AlcoholMarkingPluginConfig(false, true, false);
        world.Marking.MenuItemProductInfos.Add(new(world.Cola.Id, Guid.NewGuid(), Companion.AlcoholProductType.CommonMark, true, 0.5m));
        var service = world.Get<ICommonMarkingService>();

        // Cola is marked but has no GTIN yet, so the check cancels.
        Assert.Throws<OperationCanceledException>(() => service.EnsureGtinsAreFilled(world.Order.Id));
        service.SetGtinForItem(world.Order.Id, world.ColaItem.Id, "4601234567890");
        service.EnsureGtinsAreFilled(world.Order.Id);

        var gtin = Assert.Single(world.Get<IPackedDrinksRepository>().GetData(world.Order.Id).Items);
        // The 13-digit code given is saved as 14 digits, padded with a leading zero.
        Assert.Equal(new AlcoholMarkingPluginDataItem(world.Cola.Id) { Gtin = "04601234567890" }, gtin);
    }

    [Fact]
    public void KeepsPackedBeerUnderItsOwnKey()
    {
        using var world = new World();
        var data = new AlcoholMarkingPluginData([new AlcoholMarkingPluginDataItem(world.Lager.Id) { Gtin = "04601234567890" }]);

        world.Get<IPackedBeerRepository>().SaveData(data, world.Order.Id);

        Assert.Equal(data, world.Get<IPackedBeerRepository>().GetData(world.Order.Id));
        // Packed beer is saved under its own key, so the packed-drinks data for the same order
        // stays empty.
        Assert.Empty(world.Get<IPackedDrinksRepository>().GetData(world.Order.Id).Items);
    }
}
