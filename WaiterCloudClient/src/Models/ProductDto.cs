/*
 * Immutable record for a priced product linked to its category.
 */
using System;

namespace WaiterCloudClient.Models;

public record ProductDto(Guid Id,
	string Name,
	decimal Price,
	CategoryDto Category);
