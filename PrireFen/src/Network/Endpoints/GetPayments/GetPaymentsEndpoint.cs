/*
 * Requests the marketing campaigns that apply to an order and an optional wallet list, with a
 * four-second timeout. Callers then split the answer into bonus and deposit programs. Both filters
 * keep only entries that have a payment limit and a non-empty Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Arbus.Network;
using PrireFen.Entities;
using PrireFen.Network.Dto;

namespace PrireFen.Network.Endpoints.GetPayments
{
    internal sealed class GetPaymentsEndpoint : ApiEndpoint<GetPaymentsEndpoint.ResponseDto>
    {
        private Guid _orderId;
        private List<Guid> _wallets;

        /// <summary>
        /// wallets may be null, and it is stored and serialized as given.
        /// </summary>
        public GetPaymentsEndpoint(Guid orderId, List<Guid>? wallets) : base(HttpMethod.Post, "v1/getPayments")
        {
            _orderId = orderId;
            _wallets = wallets;
        }

        public override TimeSpan Timeout => TimeSpan.FromSeconds(4);
        public override HttpContent CreateContent() => ToJson(new { Request = new { OrderId = _orderId, Wallets = _wallets } });
        public class ResponseDto
        {
            /// <summary>
            /// Defaults to an empty array, so the filters still work when the response omits this
            /// field.
            /// </summary>
            public CardApplicableMarketingCampaignInfo[] ApplicableMarketingCampaignInfos { get; set; } = Array.Empty<CardApplicableMarketingCampaignInfo>();
            
            /// <summary>
            /// Filtering is deferred, so each enumeration walks the array again.
            /// </summary>
            public IEnumerable<CardApplicableMarketingCampaignInfo> GetBonusPrograms() =>
                ApplicableMarketingCampaignInfos.Where(IsBonusProgramType);
            
            /// <summary>
            /// The property pattern also rejects null entries. For example, a Bonus entry with a
            /// limit and an Id passes. A Bonus entry with a null PaymentLimit, or a Deposit entry
            /// with Guid.Empty as Id, is dropped.
            /// </summary>
            private static bool IsBonusProgramType(CardApplicableMarketingCampaignInfo program) =>
                program is
                {
                    ProgramType: ProgramType.Bonus, PaymentLimit: not null
                } && program.Id != Guid.Empty;

            public IEnumerable<CardApplicableMarketingCampaignInfo> GetDepositPrograms() => 
                ApplicableMarketingCampaignInfos.Where(IsDepositProgramType);

            private static bool IsDepositProgramType(CardApplicableMarketingCampaignInfo program) =>
                program is
                {
                    ProgramType: ProgramType.Deposit, PaymentLimit: not null
                } && program.Id != Guid.Empty;
        }
    }
}
