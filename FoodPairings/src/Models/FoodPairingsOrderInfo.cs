/*
 * Snapshot of a closed order: its id, items and closing time.
 */
using System.Collections.Generic;

namespace FoodPairings.Models {
    internal record FoodPairingsOrderInfo(
        System.Guid OrderId,
        IReadOnlyList<FoodPairingOrderItem> Items,
        System.DateTime CloseTime
    );
}
