/*
 * Issues a GET to a full guest URL on the advanced server and reads a CardAdvancedResult, allowing
 * five seconds.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Arbus.Network;
using PrireFen.Network.Dto;

namespace PrireFen.Network.Endpoints
{
    internal class GetGuestFromAdvancedServerApiEndpoint : ApiEndpoint<CardAdvancedResult>
    {
        private string _token;

        public GetGuestFromAdvancedServerApiEndpoint(Uri uri, string token) : base(HttpMethod.Get, uri.ToString()) => _token = token;

        public override TimeSpan Timeout => TimeSpan.FromSeconds(5);

        /// <summary>
        /// TryAddWithoutValidation sends the configured header value exactly as given, with no
        /// scheme parsing or format check.
        /// </summary>
        protected override void AddRequestHeaders(HttpRequestHeaders headers) => 
            headers.TryAddWithoutValidation("Authorization", _token);
    }
}
