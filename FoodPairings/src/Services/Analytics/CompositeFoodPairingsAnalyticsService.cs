/*
 * Fans each analytics call out to a file-based and a cloud-based service, or routes it to just one
 * of them. Analytics reads come only from the file service, and configuration tracking goes only
 * to the cloud service. Order tracking starts both; the returned task, from Task.WhenAll,
 * completes when both have finished and faults if either does.
 */
using System;
using System.Threading.Tasks;
using Resto.Front.Api.UI;
using Waiter.Shared.Network.DTO;

namespace FoodPairings.Services.Analytics
{
    /// <summary>
    ///     Сервис аналитики пейринга еды
    /// </summary>
    internal class CompositeFoodPairingsAnalyticsService : IFoodPairingsAnalyticsService
    {
        private readonly FileFoodPairingsAnalyticsService _fileAnalytics;
        private readonly CloudFoodPairingsAnalyticsService _cloudAnalytics;
        
        /// <summary>
        ///     Инициализирует экземпляр класса <see cref="CompositeFoodPairingsAnalyticsService"/>
        /// </summary>
        /// <param name="fileAnalytics">Сервис файловой аналитики пейринга еды</param>
        /// <param name="cloudAnalytics">Сервис облачной аналитики пейринга еды</param>
        public CompositeFoodPairingsAnalyticsService(
            FileFoodPairingsAnalyticsService fileAnalytics,
            CloudFoodPairingsAnalyticsService cloudAnalytics)
        {
            _fileAnalytics = fileAnalytics;
            _cloudAnalytics = cloudAnalytics;
        }

        /// <inheritdoc />
        public Task<FoodPairingsAnalyticsDto?> GetFoodPairingsAnalytics(DateTime from, DateTime to) =>
            _fileAnalytics.GetFoodPairingsAnalytics(from, to);

        /// <inheritdoc />
        public void TrackFoodPairingItemAdded(Guid orderId, Guid itemId) {
            // The file call runs first; the cloud call is async void and returns at its first
            // pending await, so this method does not wait for the upload.
            _fileAnalytics.TrackFoodPairingItemAdded(orderId, itemId);
            _cloudAnalytics.TrackFoodPairingItemAdded(orderId, itemId);
        }

        /// <inheritdoc />
        public Task TrackFoodPairingOrderInfo(Resto.Front.Api.Data.Orders.IOrder order) =>
            Task.WhenAll(
                _fileAnalytics.TrackFoodPairingOrderInfo(order),
                _cloudAnalytics.TrackFoodPairingOrderInfo(order));

        /// <inheritdoc />
        public Task TrackFoodPairingsConfiguration() =>
            _cloudAnalytics.TrackFoodPairingsConfiguration();
    }
}
