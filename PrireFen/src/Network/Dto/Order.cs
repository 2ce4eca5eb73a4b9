/*
 * Order whose open and close times are read from the openTimeString and closeTimeString JSON
 * fields in a custom date format. CloseTime may be null, and Items defaults to an empty list
 * rather than null.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PrireFen.Network.Dto;

/// <summary>
///  Заказ в POS-системе iiko
/// </summary>
internal sealed class Order
{
	public Guid Id { get; set; }

	public Guid? OrderTypeId { get; set; }

	public int Number { get; set; }

	[JsonPropertyName("openTimeString")]
	[JsonDateTimeFormat]
	public DateTime OpenTime { get; set; }

	[JsonPropertyName("closeTimeString")]
	[JsonDateTimeFormat]
	public DateTime? CloseTime { get; set; }

	public string? PointOfSaleGroupName { get; set; } = null;

	public IReadOnlyList<OrderItem> Items { get; set; } = Array.Empty<OrderItem>();
}
