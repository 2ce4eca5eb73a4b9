/*
 * A food-pairing rule as trigger and suggested product ids; the request form, used to create and
 * update, has no id.
 */
using System;
using System.Collections.Generic;

namespace Waiter.Shared.Network.DTO.FoodPairings;

public record FoodPairingDto(Guid Id, IReadOnlyList<Guid> TriggerProducts, IReadOnlyList<Guid> SuggestedProducts);

public record FoodPairingRequestDto(IReadOnlyList<Guid> TriggerProducts, IReadOnlyList<Guid> SuggestedProducts);
