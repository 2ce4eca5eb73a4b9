/*
 * Posts AuthData to v1/authorize to find a guest and reads an AuthorizeResult, with a two-second
 * timeout.
 */
using System;
using System.Net.Http;
using Arbus.Network;
using PrireFen.Network.Dto;

namespace PrireFen.Network.Endpoints
{
    internal sealed class FindGuestEndpoint : ApiEndpoint<AuthorizeResult>
    {
        private AuthDataDto _authData;

        public FindGuestEndpoint(AuthDataDto authData) : base(HttpMethod.Post, "v1/authorize") => _authData = authData;

        public override TimeSpan Timeout => TimeSpan.FromSeconds(2);

        /// <summary>
        /// Unlike the wallet, payment and order calls, this body is not wrapped in a Request
        /// object.
        /// </summary>
        public override HttpContent CreateContent() => ToJson(new { AuthData = _authData });
    }
}
