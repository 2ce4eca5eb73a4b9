/*
 * Sends a payment for an order that charges each cached wallet its full MaxPayment, under a
 * transaction id. The endpoint declares no typed response body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Arbus.Network;
using PrireFen.Entities;
using PrireFen.Network.Dto;

namespace PrireFen.Network.Endpoints.Pay
{
    internal class PayEndpoint : ApiEndpoint
    {
        private readonly RequestDto _requestDto;

        public PayEndpoint(RequestDto requestDto) : base(HttpMethod.Post, "v1/pay") => _requestDto = requestDto;
        
        public override TimeSpan Timeout => TimeSpan.FromSeconds(5);
        
        /// <summary>
        /// Serialized as a Request object containing OrderId, TransactionId and Payments.
        /// </summary>
        public override HttpContent CreateContent() => ToJson(new { Request = _requestDto });
        
        public class RequestDto
        {
            public RequestDto(Guid orderId, Guid transactionId, IEnumerable<CachedWallet> wallets)
            {
                OrderId = orderId;
                TransactionId = transactionId;
                // Materialized here, so the wallets sequence is enumerated only once, at
                // construction. For example, wallets A with MaxPayment 100 and B with 50 give
                // Payments [{Sum 100, A}, {Sum 50, B}].
                Payments = wallets.Select(ToWalletPayment).ToList();
            }
            
            public Guid OrderId { get; }
            public Guid TransactionId { get; }
            public List<WalletPayment> Payments { get; }
            
            private static WalletPayment ToWalletPayment(CachedWallet cachedWallet) => new()
            {
                Sum = cachedWallet.MaxPayment,
                WalletId = cachedWallet.WalletId
            };
        }
    }
}
