/*
 * Immutable record wrapping an order together with its restaurant, terminal and terminals group.
 */
using System;

using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;

namespace WaiterCloudClient.Models;

/// <summary>
/// Reading DepartmentId, CompanyName or RestaurantName produces Obsolete warnings.
/// </summary>
public record OrderDto([property: Obsolete("Will be deleted")]
Guid DepartmentId,
[property: Obsolete("Will be deleted")]
string CompanyName,
[property: Obsolete("Will be deleted")]
string RestaurantName,
IOrder Order,
IRestaurant Restaurant,
ITerminal Terminal,
ITerminalsGroup TerminalsGroup);
