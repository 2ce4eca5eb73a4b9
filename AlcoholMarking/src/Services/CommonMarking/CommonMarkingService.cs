/*
 * Records GTINs for order items and checks that every marked drink in an order has one.
 * SetGtinForItem adds a GTIN entry for the item's product to the order's packed-drinks data. When
 * common marking is enabled in the plugin config, EnsureGtinsAreFilled scans the order and throws
 * OperationCanceledException naming the first item without such an entry.
 */
using System;
using System.Linq;
using AlcoholMarking.Models;
using AlcoholMarking.Repositories.AlcoholMarkingPlugin;
using AlcoholMarking.Repositories.PackedDrinks;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace AlcoholMarking.Services.CommonMarking;

internal class CommonMarkingService(
    IOperationService operationService,
    IAlcoholMarkingPluginRepository pluginRepository,
    IPackedDrinksRepository packedDrinksRepository)
    : ICommonMarkingService
{
    public void SetGtinForItem(Guid orderId, Guid itemId, string gtin)
    {
        // Single throws if the order has no product item with this id, or more than one.
        var orderItem = operationService.GetOrderById(orderId).Items
            .OfType<IOrderProductItem>()
            .Single(x => x.Id == itemId);
        var data = packedDrinksRepository.GetData(orderId);
        // EnsureGtinsAreFilled matches only on product id, so this one entry satisfies every item
        // of the same product.
        data.Items.Add(new AlcoholMarkingPluginDataItem(orderItem.Product.Id) { Gtin = gtin });
        packedDrinksRepository.SaveData(data, orderId);
    }

    /// <summary>
    /// Every non-deleted product item whose menu entry is a marked drink in use must have a GTIN for
    /// its product.
    /// </summary>
    public void EnsureGtinsAreFilled(Guid orderId)
    {
        if (!pluginRepository.GetAlcoholMarkingPluginConfig().IsUseCommonMark)
            return;

        var menuItems = pluginRepository.GetAllMenuItemProductInfos();
        var data = packedDrinksRepository.GetData(orderId);
        var itemWithoutGtin = operationService.GetOrderById(orderId).Items
            .OfType<IOrderProductItem>()
            .Where(x => !x.Deleted)
            .Where(x => menuItems
                .Any(i => i.MenuItemId == x.Product.Id && i is { AlcoholProductType: AlcoholProductType.CommonMark, IsUse: true }))
            .FirstOrDefault(x => data.Items.All(i => i.ProductId != x.Product.Id));

        if (itemWithoutGtin != null)
            throw new OperationCanceledException($"Не указан GTIN для {itemWithoutGtin.Product.Name}. Отсканируйте марку на терминале");
    }
}
