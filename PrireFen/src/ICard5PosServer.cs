/*
 * Async loyalty calls: find a client, get an order's payment limits as wallets, pay the order from
 * such wallets, list a credential's wallets and update an order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrireFen.Entities;
using Waiter.Shared.Domain;
using Waiter.Shared.Network.DTO.LegacyLoyalty;

namespace PrireFen;

public interface ICard5PosServer
{
    Task<Card5Client> FindClient(string value);
    Task<List<CachedWallet>> GetPaymentLimits(Guid orderId);
    Task PayOrder(decimal paymentSum, Guid orderId, Guid transactionId, List<CachedWallet> wallets);
    Task<List<ClientWallet>> GetWallets(string credential);
    Task<LoyaltyResult> UpdateOrder(Guid orderId);
}
