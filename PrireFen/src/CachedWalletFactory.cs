/*
 * Turns a marketing campaign DTO into a cached wallet by copying its wallet id and program type,
 * with a missing payment limit giving a maximum payment of zero.
 */
using PrireFen.Entities;
using PrireFen.Network.Dto;

namespace PrireFen
{
    internal static class CachedWalletFactory
    {
        public static CachedWallet Create(CardApplicableMarketingCampaignInfo dto) =>
            new()
            {
                WalletId = dto.WalletId,
                MaxPayment = dto.PaymentLimit?.MaxSum ?? 0,
                ProgramType = dto.ProgramType
            };
    }
}
