/*
 * Builds draught beer records for an order and saves them once. FillDraughtBeerData runs a chain
 * of guards. It goes on only if the plugin config enables draught beer, and then only if the order
 * has no stored draught items yet. Only then does it build the list from the order's live beer
 * lines and the keg taps, and save it. A missing or ambiguous tap aborts the whole build, so
 * nothing is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlcoholMarking.Models;
using AlcoholMarking.Repositories.AlcoholMarkingPlugin;
using AlcoholMarking.Repositories.DraughtBeer;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace AlcoholMarking.Services.DraughtBeer;

internal class DraughtBeerService(
    IAlcoholMarkingPluginRepository pluginRepository,
    IDraughtBeerRepository draughtBeerRepository)
    : IDraughtBeerService
{
    private readonly IAlcoholMarkingPluginRepository pluginRepository = pluginRepository;
    private readonly IDraughtBeerRepository draughtBeerRepository = draughtBeerRepository;

    public void FillDraughtBeerData(Guid orderId, IOperationService operationService)
    {
        EnsureDraughtBeerEnabled(
            () => EnsureExternalDataIsNotFilled(orderId,
                () => draughtBeerRepository.SaveDraughtBeerExternalData(
                    CreateBeerExternalData(orderId, operationService), orderId, operationService)));
    }

    private void EnsureDraughtBeerEnabled(Action onEnabled)
    {
        var config = pluginRepository.GetAlcoholMarkingPluginConfig();
        if (config.IsUseDraughtBeer)
            onEnabled();
    }

    private void EnsureExternalDataIsNotFilled(Guid orderId, Action onNotFilled)
    {
        var externalData = draughtBeerRepository.GetDraughtBeerExternalData(orderId);
        // Any stored item counts as filled, so later calls leave the saved list unchanged even if
        // the order changes.
        if (externalData.Items.Any())
            return;

        onNotFilled();
    }

    private DraughtBeerExternalData CreateBeerExternalData(Guid orderId, IOperationService operationService)
    {
        var taps = draughtBeerRepository.GetAllKegTaps();
        var menuItems = pluginRepository.GetAllMenuItemProductInfos();
        var operationOrder = operationService.GetOrderById(orderId);
        // Keeps non-deleted product lines whose menu item is marked as an in-use beer; all other
        // lines are dropped.
        var orderItems = operationOrder.Items
            .OfType<IOrderProductItem>()
            .Where(x => !x.Deleted)
            .Where(x => menuItems
                .Any(i => i.MenuItemId == x.Product.Id && i is { AlcoholProductType: AlcoholProductType.Beer, IsUse: true }))
            .Select(x => ToDraughtBeerItem(x, menuItems, taps))
            .ToList();

        return new DraughtBeerExternalData(orderItems);
    }

    private static DraughtBeerItem ToDraughtBeerItem(IOrderProductItem orderItem,
        IReadOnlyList<MenuItemProductInfoEntityItem> menuItems,
        IReadOnlyList<TapKegEntityItem> taps)
    {
        // Takes the first match by menu item id; taps are then matched on its raw product id.
        var menuItem = menuItems.First(x => x.MenuItemId == orderItem.Product.Id);
        var tapsForItem = taps
            .Where(x => x.ProductId == menuItem.RawProductId)
            .ToList();
        
        // Both checks throw OperationCanceledException before anything is saved, with a message
        // telling staff to set up or choose a tap on the terminal.
        if (tapsForItem.Count == 0)
            throw new OperationCanceledException($"Не найден кран для {orderItem.Product.Name}. Настройте кран на терминале");
        if (tapsForItem.Count > 1)
            throw new OperationCanceledException($"Найдено более одного крана для {orderItem.Product.Name}. Выберите кран на терминале");

        // Poured quantity is the ordered amount times the unit volume, kept to three decimals: 1.5
        // × 0.333 = 0.4995 rounds to 0.500.
        var beerAmount = Math.Round(orderItem.Amount * menuItem.Volume, 3, MidpointRounding.AwayFromZero);
        var tap = tapsForItem.Single();
        // Amount keeps the ordered count while Quantity carries the rounded poured volume.
        return new DraughtBeerItem(orderItem.Id, orderItem.Product.Id, 
            CommodityMark: tap.CommodityMark,
            Amount: orderItem.Amount, 
            Volume: menuItem.Volume, 
            SizeId: orderItem.Size?.Id, 
            Quantity: beerAmount, 
            0, 0);
    }
}
