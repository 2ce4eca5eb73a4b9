/*
 * Stores and reads two kinds of food-pairing metrics: events for added items and per-order info.
 * Reads stream, asynchronously, the stored records that the predicate accepts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FoodPairings.Events;
using FoodPairings.Models;

namespace FoodPairings.DataSources.Metrics
{
    internal interface IFoodPairingsMetricsDataSource
    {
        Task TrySave(FoodPairingItemAddedEvent @event);
        IAsyncEnumerable<FoodPairingItemAddedEvent> GetEvents(Func<FoodPairingItemAddedEvent, bool> predicate);
        Task TrySave(FoodPairingsOrderInfo orderInfo);
        IAsyncEnumerable<FoodPairingsOrderInfo> GetOrdersInfo(Func<FoodPairingsOrderInfo, bool> predicate);
    }
}
