/*
 * Immutable record describing one drinks-round event for an order, including sums, send time and
 * optional names.
 */
using System;
using WaiterCloudClient.Enums;

namespace WaiterCloudClient.Models;

public record AnotherRoundOfDrinksEventDto(
    Guid OrderId,
    AnotherRoundOfDrinksEventType EventType,
    decimal DrinksSum,
    decimal FullSum,
    DateTime SentAt,
    Guid DepartmentId,
    string? CompanyName,
    string? WaiterName
);
