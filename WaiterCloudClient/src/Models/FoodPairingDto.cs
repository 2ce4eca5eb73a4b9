/*
 * Immutable record linking trigger products to the suggested groups offered alongside them.
 */
using System;
using System.Collections.Generic;

namespace WaiterCloudClient.Models;

public record FoodPairingDto
(
    Guid Id,
    IReadOnlyList<ProductDto> TriggerProducts,
    IReadOnlyList<SuggestedGroupDto> SuggestedGroups
);
