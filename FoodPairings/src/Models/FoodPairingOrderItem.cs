/*
 * Carries one suggested order item's final sum and its waiter.
 */
using System;

namespace FoodPairings.Models;

internal record FoodPairingOrderItem(Guid ItemId, decimal ResultSum, Guid WaiterId);
