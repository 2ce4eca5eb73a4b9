/*
 * Posts AuthData wrapped in a Request object to v1/getUserWallets and reads a
 * GetUserWalletsResponse, with a two-second timeout.
 */
using System;
using System.Net.Http;
using Arbus.Network;
using PrireFen.Network.Dto;

namespace PrireFen.Network.Endpoints
{
    internal sealed class GetUserWalletsEndpoint : ApiEndpoint<GetUserWalletsResponse>
    {
        private AuthDataDto _authData;

        public GetUserWalletsEndpoint(AuthDataDto authData) : base(HttpMethod.Post, "v1/getUserWallets") => _authData = authData;

        public override TimeSpan Timeout => TimeSpan.FromSeconds(2);

        public override HttpContent CreateContent() => ToJson(new { Request = new { AuthData = _authData } });
    }
}
