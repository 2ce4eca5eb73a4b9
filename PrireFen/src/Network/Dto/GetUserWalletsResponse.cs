/*
 * Response body carrying the list of a user's client wallets.
 */
using System.Collections.Generic;
using Waiter.Shared.Domain;

namespace PrireFen.Network.Dto;

internal record GetUserWalletsResponse(List<ClientWallet> UserWallets);
