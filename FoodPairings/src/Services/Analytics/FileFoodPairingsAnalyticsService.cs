/*
 * Collects analytics on dishes added through food pairing suggestions. When an order is tracked,
 * the stored item-added events for that order are matched against the order's non-deleted items.
 * The matching items' final sums and waiter ids are saved as one order record through the metrics
 * data source. Reports read those records back for a close-time window and total revenue and dish
 * count, overall and per waiter. Both paths log failures instead of throwing; a failed report
 * returns zero totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FoodPairings.DataSources.Metrics;
using FoodPairings.Events;
using FoodPairings.Models;
using Microsoft.Extensions.Logging;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Waiter.Shared.Network.DTO;

namespace FoodPairings.Services.Analytics;

internal class FileFoodPairingsAnalyticsService : IFoodPairingsAnalyticsService
{
    private readonly IFoodPairingsMetricsDataSource _metricsDataSource;
    private readonly IOperationService _operationService;
    private readonly IFoodPairingsEventsSaver _eventsSaver;
    private readonly ILogger<FileFoodPairingsAnalyticsService> _logger;

    public FileFoodPairingsAnalyticsService(
        IFoodPairingsMetricsDataSource metricsDataSource,
        IOperationService operationService,
        IFoodPairingsEventsSaver eventsSaver,
        ILogger<FileFoodPairingsAnalyticsService> logger)
    {
        _metricsDataSource = metricsDataSource;
        _operationService = operationService;
        _eventsSaver = eventsSaver;
        _logger = logger;
    }

    /// <summary>
    /// Сбор аналитики использования подбора блюд за указанный период.
    /// </summary>
    public async Task<FoodPairingsAnalyticsDto> GetFoodPairingsAnalytics(DateTime from, DateTime to)
    {
        try
        {
            var ordersInfo = new List<FoodPairingsOrderInfo>();
            // The window is half-open, so an order closed exactly at "to" belongs to the next
            // period and adjacent periods never count it twice.
            await foreach (var orderInfo in _metricsDataSource.GetOrdersInfo(x => x.CloseTime >= from && x.CloseTime < to))
            {
                ordersInfo.Add(orderInfo);
            }

            // Revenue adds each saved item's final ResultSum, and the dish count counts saved
            // items rather than quantities.
            var totalRevenue = ordersInfo.Sum(x => x.Items.Sum(i => i.ResultSum));
            var totalDishes = ordersInfo.Sum(x => x.Items.Count);

            // Items with no waiter all share the Guid.Empty key and are reported as one group with
            // an empty waiter name.
            var analyticsByWaiters = ordersInfo
                .SelectMany(x => x.Items)
                .GroupBy(x => x.WaiterId)
                .Select(GenerateAnalyticsByWaiter);

            return new FoodPairingsAnalyticsDto(
                TotalRevenue: totalRevenue,
                TotalDishes: totalDishes,
                StatisticsByWaiters: analyticsByWaiters.ToList());
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to collect food pairings analytics");
            // A failed report has zero totals and an empty waiter list, just like a period with no
            // suggested dishes.
            return new FoodPairingsAnalyticsDto(0, 0, Array.Empty<FoodPairingsAnalyticsDto.AnalyticsByWaiter>());
        }
    }

    /// <summary>
    /// Builds one waiter's totals from the flattened items, looking up the user's name only when
    /// the group key is not Guid.Empty.
    /// </summary>
    private FoodPairingsAnalyticsDto.AnalyticsByWaiter GenerateAnalyticsByWaiter(
        IGrouping<Guid, FoodPairingOrderItem> group)
    {
        var waiterName = group.Key == Guid.Empty ? string.Empty : _operationService.GetUserById(group.Key).Name;
        var totalRevenue = group.Sum(x => x.ResultSum);
        var totalDishes = group.Count();

        return new FoodPairingsAnalyticsDto.AnalyticsByWaiter(
            WaiterName: waiterName,
            TotalRevenue: totalRevenue,
            TotalDishes: totalDishes);
    }

    /// <summary>
    /// Сохранение информации об успешном подобранном блюде.
    /// </summary>
    public void TrackFoodPairingItemAdded(Guid orderId, Guid itemId)
    {
        // Only enqueues the order and item ids; no totals are computed at this point.
        _eventsSaver.EnqueueFoodPairingItemAddedEvent(orderId, itemId);
    }

    /// <summary>
    /// Фиксирует подобранные блюда в заказе и их конечную стоимость.
    /// </summary>
    public async Task TrackFoodPairingOrderInfo(IOrder order)
    {
        try
        {
            // Calculation runs before saving, so if reading events or summing items fails, nothing
            // is saved for this order.
            var orderInfo = await CalculateFoodPairingsOrderInfo(order).ConfigureAwait(false);
            await _metricsDataSource.TrySave(orderInfo).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to track  food pairing order info");
        }
    }

    private async Task<FoodPairingsOrderInfo> CalculateFoodPairingsOrderInfo(IOrder order)
    {
        var events = new List<FoodPairingItemAddedEvent>();
        await foreach (var eventInfo in _metricsDataSource.GetEvents(x => x.OrderId == order.Id))
        {
            events.Add(eventInfo);
        }

        return new FoodPairingsOrderInfo(
            OrderId: order.Id,
            Items: GetFoodPairingOrderItems(events, order).ToList(),
            CloseTime: order.CloseTime ?? DateTime.Now);
    }

    /// <summary>
    /// Yields plain product items first and then compound items, keeping each one only if its id
    /// appears among the events and it is not deleted. Each order item is visited once, so
    /// duplicate events for the same item still produce a single entry.
    /// </summary>
    internal static IEnumerable<FoodPairingOrderItem> GetFoodPairingOrderItems(
        IReadOnlyList<FoodPairingItemAddedEvent> events,
        IOrder order)
    {
        // Because this is a list, each Contains check below scans every event id.
        var productItemsIdsSuggestedByFoodPairings = events.Select(x => x.ItemId).ToList();

        foreach (var item in order.Items.OfType<IOrderProductItem>())
        {
            if (productItemsIdsSuggestedByFoodPairings.Contains(item.Id) && !item.Deleted)
            {
                yield return new FoodPairingOrderItem(
                    ItemId: item.Id,
                    ResultSum: item.ResultSum,
                    WaiterId: item.Waiter?.Id ?? Guid.Empty);
            }
        }

        foreach (var item in order.Items.OfType<IOrderCompoundItem>())
        {
            if (productItemsIdsSuggestedByFoodPairings.Contains(item.Id) && !item.Deleted)
            {
                // Adds the common modifiers, the primary component and the optional secondary
                // component. For example, modifiers worth 20 with a primary of 150 and no
                // secondary give 170.
                var compoundItemResultSum = item.CommonModifiers.Sum(x => x.ResultSum)
                                            + item.PrimaryComponent.ResultSum
                                            + (item.SecondaryComponent?.ResultSum ?? 0);
                yield return new FoodPairingOrderItem(
                    ItemId: item.Id,
                    ResultSum: compoundItemResultSum,
                    WaiterId: item.Waiter?.Id ?? Guid.Empty);
            }
        }
    }

    /// <summary>
    /// Фиксирует конфигурацию подбора блюд.
    /// </summary>
    public Task TrackFoodPairingsConfiguration()
    {
        throw new NotSupportedException();
    }
}
