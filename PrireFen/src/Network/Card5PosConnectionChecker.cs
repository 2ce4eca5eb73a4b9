/*
 * Tests whether a POS server address is reachable by requesting an access token from it. The
 * request uses the user name and secret from the configured CardLoyaltySystem options. The address
 * is validated first, then an AccessTokenEndpoint aimed at it is run through the shared HTTP
 * context.
 */
using System;
using System.Threading.Tasks;
using Arbus.Network;
using PrireFen.Config;
using PrireFen.Network.Endpoints;
using Microsoft.Extensions.Options;

namespace PrireFen.Network
{
    public class Card5PosConnectionChecker
    {
        private readonly IOptionsMonitor<CardLoyaltySystem> _configuration;
        private readonly IHttpClientContext _serverContext;

        public Card5PosConnectionChecker(IOptionsMonitor<CardLoyaltySystem> configuration, IHttpClientContext serverContext)
        {
            _configuration = configuration;
            _serverContext = serverContext;
        }

        /// <summary>
        /// The method is not async, so a bad address throws ArgumentException straight to the
        /// caller. Network failures surface only when the returned task is awaited, and the plain
        /// Task return type hands the caller no token.
        /// </summary>
        public Task CheckConnection(string address)
        {
            ValidateServerAddress(address);

            var accessTokenEndpoint = new AccessTokenEndpoint(address, 
                _configuration.CurrentValue.UserName, 
                _configuration.CurrentValue.UserSecret);

            return _serverContext.RunEndpoint(accessTokenEndpoint);
        }

        private static void ValidateServerAddress(string address)
        {
            if (string.IsNullOrEmpty(address))
                throw new ArgumentException("Pos address is empty" );
            // Only absolute URIs pass, so a bare host such as pos1 is rejected because it has no
            // scheme.
            if (!Uri.IsWellFormedUriString(address, UriKind.Absolute))
                throw new ArgumentException("Pos address in invalid format");
        }
    }
}
