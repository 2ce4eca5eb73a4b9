/*
 * Posts to v1/posConfiguration/forceSynchronize without overriding CreateContent, with a
 * two-second timeout.
 */
using System;
using System.Net.Http;
using Arbus.Network;

namespace PrireFen.Network.Endpoints
{
    internal class SyncWithBizEndpoint : ApiEndpoint
    {
        public SyncWithBizEndpoint() : base(HttpMethod.Post, "v1/posConfiguration/forceSynchronize") { }
        
        public override TimeSpan Timeout => TimeSpan.FromSeconds(2);
    }
}
