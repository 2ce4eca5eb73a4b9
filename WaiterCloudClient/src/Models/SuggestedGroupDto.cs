/*
 * Immutable record naming a group and the products suggested within it.
 */
using System;
using System.Collections.Generic;

namespace WaiterCloudClient.Models;

public record SuggestedGroupDto(Guid Id,
	string Name,
	IReadOnlyList<ProductDto> SuggestedProducts);
