using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System;
using Resto.Front.Api.V7;
using System.Text.Json.Serialization;

namespace PrireFen.Network.Dto;

/// <summary>
///  Позиция заказа в POS-системе iiko
/// </summary>
[DebuggerDisplay("{Amount} x {ProductName} ({ProductCode})")]
[SuppressMessage("ReSharper", "InconsistentNaming")]
public abstract class OrderItem
{
	/// <summary>
	///  Тип позиции заказа
	/// </summary>
	[JsonPropertyName("itemType")]
	public abstract OrderItemType Type { get; }

	/// <summary>
	/// Nullable, and a child item's ParentId holds this value.
	/// </summary>
	public Guid? Id { get; set; }

	/// <summary>
	/// ProductCode, ProductName and Amount are init-only, while Id, sums and Comment stay settable.
	/// </summary>
	public string? ProductCode { get; init; } = null;

	public string? ProductName { get; init; } = null;

	/// <summary>Количество</summary>
	public decimal Amount { get; init; }

	/// <summary>Итоговая сумма позиции как посетитель её видит. Скидки/бонусы, если он их видит, учтены, если нет, то нет</summary>
	public decimal Sum { get; set; }

	/// <summary>Сумма со скидками</summary>
	public decimal SumAfterDiscount { get; set; }

	/// <summary>
	/// Nullable, sent as printTimeString through JsonDateTimeFormat like the order times.
	/// </summary>
	[JsonPropertyName("printTimeString")]
	[JsonDateTimeFormat]
	public DateTime? PrintTime { get; set; }

	/// <summary>
	/// Комментарий
	/// </summary>
	public string? Comment { get; set; } = null;

	/// <summary>
	///  Id родительской позиции заказа
	/// </summary>
	public Guid? ParentId { get; set; }

	public string? ProductCategory { get; set; } = null;
}
