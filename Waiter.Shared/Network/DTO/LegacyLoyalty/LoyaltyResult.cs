namespace Waiter.Shared.Network.DTO.LegacyLoyalty;

/// <summary>
/// The loyalty server's totals for an updated order.
/// </summary>
public record LoyaltyResult(decimal OrderSum, decimal DiscountSum, decimal ResultSum);
