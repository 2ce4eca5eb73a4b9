using System;

namespace WaiterCloudClient.Models;

/// <summary>
/// A suggested item added to an order. Only CompanyName and WaiterName may be null.
/// </summary>
public record UpsaleDto(
    Guid ItemId,
    Guid OrderId,
    DateTime SentAt,
    Guid DepartmentId,
    string? CompanyName,
    string? WaiterName
);
