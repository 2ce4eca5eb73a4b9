using System;
using Microsoft.Extensions.Hosting;

namespace FoodPairings.Events {
    /// <summary>
    /// Queues the events and saves them in the background, as the host's hosted service.
    /// </summary>
    internal interface IFoodPairingsEventsSaver : IHostedService {
        void EnqueueFoodPairingItemAddedEvent(Guid orderId, Guid itemId);
    }
}
