/*
 * Order item whose serialized itemType is always CommonModifier.
 */
using System.Diagnostics.CodeAnalysis;

namespace PrireFen.Network.Dto;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class CommonModifierItem : OrderItem
{
	public override OrderItemType Type => OrderItemType.CommonModifier;
}
