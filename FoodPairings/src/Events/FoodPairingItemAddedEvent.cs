/*
 * Immutable event recording one item added to an order, with its timestamp.
 */
using System;

namespace FoodPairings.Events {
    internal record FoodPairingItemAddedEvent(
        Guid OrderId,
        Guid ItemId,
        DateTime AddedAt
    );
}
