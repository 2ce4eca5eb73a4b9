/*
 * Tracks food-pairing activity and reports on it. Added items are recorded without a task to
 * await; order info and the rule configuration are tracked asynchronously. Analytics for a period
 * may be null.
 */
using System;
using System.Threading.Tasks;
using Resto.Front.Api.Data.Orders;
using Waiter.Shared.Network.DTO;

namespace FoodPairings.Services.Analytics
{
    /// <summary>
    ///     Сервис аналитики подбора блюд
    /// </summary>
    public interface IFoodPairingsAnalyticsService
    {
        Task<FoodPairingsAnalyticsDto?> GetFoodPairingsAnalytics(DateTime from, DateTime to);
        void TrackFoodPairingItemAdded(Guid orderId, Guid itemId);
        Task TrackFoodPairingOrderInfo(IOrder order);
        Task TrackFoodPairingsConfiguration();
    }
}
