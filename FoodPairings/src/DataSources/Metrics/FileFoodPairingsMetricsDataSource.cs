/*
 * Stores two kinds of metric records, item-added events and order info, as one JSON document per
 * line appended to two files in the plugin's data storage directory, and streams them back
 * filtered by a caller predicate. Each file is guarded by its own one-slot semaphore, entered
 * through SemaphoreScope, so access to one file is serialized within this instance while the two
 * files stay independent. Reads keep the semaphore for the whole enumeration. Save failures are
 * logged and not rethrown.
 */
using FoodPairings.Events;
using FoodPairings.Models;
using Microsoft.Extensions.Logging;
using Resto.Front.Api;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using WaiterServer.Shared;

namespace FoodPairings.DataSources.Metrics
{
    internal class FileFoodPairingsMetricsDataSource : IFoodPairingsMetricsDataSource
    {
        private readonly IPluginIntegrationService _integrationService;
        private readonly ILogger<FileFoodPairingsMetricsDataSource> _logger;
        /// <summary>
        /// Separate from the order-info semaphore, so event writes or reads never wait on
        /// order-info activity.
        /// </summary>
        private readonly SemaphoreSlim _eventsFileSemaphore;
        private readonly SemaphoreSlim _orderInfoFileSemaphore;

        public FileFoodPairingsMetricsDataSource(IPluginIntegrationService integrationService, ILogger<FileFoodPairingsMetricsDataSource> logger)
        {
            _integrationService = integrationService;
            _logger = logger;
            _eventsFileSemaphore = new SemaphoreSlim(1, 1);
            _orderInfoFileSemaphore = new SemaphoreSlim(1, 1);
        }

        /// <summary>
        /// Any exception, whether from serialization, file I/O or path lookup, is logged and
        /// swallowed, so callers cannot tell whether the record was written.
        /// </summary>
        public async Task TrySave(FoodPairingItemAddedEvent @event)
        {
            try
            {
                using (await SemaphoreScope.Enter(_eventsFileSemaphore).ConfigureAwait(false))
                {
                    // AppendAllLines creates the file if it is missing and ends the JSON with a
                    // newline, keeping one record per line, which ReadDataFromFile depends on.
                    File.AppendAllLines(GetEventsFilePath(), new[] { JsonSerializer.Serialize(@event) });
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to save event");
            }
        }

        public async IAsyncEnumerable<FoodPairingItemAddedEvent> GetEvents(Func<FoodPairingItemAddedEvent, bool> predicate)
        {
            // The semaphore stays held across each yield until the loop finishes or the enumerator
            // is disposed, so an event TrySave waits while a consumer is still iterating.
            using (await SemaphoreScope.Enter(_eventsFileSemaphore).ConfigureAwait(false))
            {
                await foreach (var @event in ReadDataFromFile<FoodPairingItemAddedEvent>(GetEventsFilePath()).ConfigureAwait(false))
                {
                    // The predicate runs while the lock is held; an exception it throws reaches
                    // the caller, unlike save errors.
                    if (predicate(@event))
                        yield return @event;
                }
            }
        }

        private string GetEventsFilePath() => Path.Combine(_integrationService.GetDataStorageDirectoryPath(), "food-pairings-metrics-raw");

        public async Task TrySave(FoodPairingsOrderInfo orderInfo)
        {
            try
            {
                using (await SemaphoreScope.Enter(_orderInfoFileSemaphore).ConfigureAwait(false))
                {
                    File.AppendAllLines(GetOrderInfoFilePath(), new[] { JsonSerializer.Serialize(orderInfo) });
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to save order info");
            }
        }

        public async IAsyncEnumerable<FoodPairingsOrderInfo> GetOrdersInfo(Func<FoodPairingsOrderInfo, bool> predicate)
        {
            using (await SemaphoreScope.Enter(_orderInfoFileSemaphore).ConfigureAwait(false))
            {
                await foreach (var orderInfo in ReadDataFromFile<FoodPairingsOrderInfo>(GetOrderInfoFilePath()).ConfigureAwait(false))
                {
                    if (predicate(orderInfo))
                        yield return orderInfo;
                }
            }
        }

        private string GetOrderInfoFilePath() => Path.Combine(_integrationService.GetDataStorageDirectoryPath(), "food-pairings-orders-info");

        private static async IAsyncEnumerable<T> ReadDataFromFile<T>(string path)
        {
            // A file that does not exist yet yields an empty sequence instead of throwing.
            if (!File.Exists(path)) yield break;
            using (var fileStream = File.OpenRead(path))
            using (var streamReader = new StreamReader(fileStream))
            {
                var serializedData = await streamReader.ReadLineAsync().ConfigureAwait(false);
                while (serializedData != null)
                {
                    // Each line is parsed on its own; a line containing the JSON literal null
                    // gives null and is skipped, while malformed JSON throws and ends the
                    // enumeration.
                    var dataInstance = JsonSerializer.Deserialize<T>(serializedData);
                    if (dataInstance == null)
                    {
                        serializedData = await streamReader.ReadLineAsync().ConfigureAwait(false);
                        continue;
                    }

                    yield return dataInstance;
                    serializedData = await streamReader.ReadLineAsync().ConfigureAwait(false);
                }
            }
        }
    }
}
