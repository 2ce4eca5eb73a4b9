/*
 * Queues item-added events in memory and writes them to the metrics data source on a background
 * loop. Callers enqueue without waiting, and the hosted-service loop reads events one at a time in
 * arrival order and passes each to TrySave.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using FoodPairings.DataSources.Metrics;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FoodPairings.Events {
    internal class FoodPairingsEventsSaver : BackgroundService, IFoodPairingsEventsSaver {
        private IFoodPairingsMetricsDataSource _dataSource;
        private readonly Channel<FoodPairingItemAddedEvent> _channel;
        private readonly ILogger<FoodPairingsEventsSaver> _logger;

        public FoodPairingsEventsSaver(IFoodPairingsMetricsDataSource dataSource, ILogger<FoodPairingsEventsSaver> logger) {
            _dataSource = dataSource;
            // Unbounded, so TryWrite never has to wait for room and producers never block.
            _channel = Channel.CreateUnbounded<FoodPairingItemAddedEvent>();
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken) {
            try {
                await HandleEventsQueue(stoppingToken).ConfigureAwait(false);
            } catch (Exception e) {
                _logger.LogError(e, "Failed to handle events queue");
            }
        }

        private async Task HandleEventsQueue(CancellationToken stoppingToken) {
            while (!stoppingToken.IsCancellationRequested) {
                await _channel.Reader.WaitToReadAsync(stoppingToken).ConfigureAwait(false);
                var eventInfo = await _channel.Reader.ReadAsync(stoppingToken).ConfigureAwait(false);
                await _dataSource.TrySave(eventInfo).ConfigureAwait(false);
                _logger.LogInformation("Food pairing event saved");
            }
        }

        /// <summary>
        /// The timestamp is local time taken at enqueue, not when the event is saved.
        /// </summary>
        public void EnqueueFoodPairingItemAddedEvent(Guid orderId, Guid itemId) =>
            _channel.Writer.TryWrite(new FoodPairingItemAddedEvent(orderId, itemId, DateTime.Now));
    }
}
