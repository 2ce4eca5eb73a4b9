using System.Collections.Generic;

namespace Waiter.Shared.Network.DTO;

/// <summary>
/// Revenue and count of the suggested dishes sold in a period, in all and by waiter.
/// </summary>
public record FoodPairingsAnalyticsDto(decimal TotalRevenue, int TotalDishes, IReadOnlyList<FoodPairingsAnalyticsDto.AnalyticsByWaiter> StatisticsByWaiters)
{
    public record AnalyticsByWaiter(string WaiterName, decimal TotalRevenue, int TotalDishes);
}
