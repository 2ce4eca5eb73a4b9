/*
 * Immutable record pairing a category identifier with its display name.
 */
using System;

namespace WaiterCloudClient.Models;

public record CategoryDto(
    Guid Id,
    string Name
);
