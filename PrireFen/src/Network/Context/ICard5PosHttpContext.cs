using Arbus.Network;

namespace PrireFen.Network.Context;

/// <summary>
/// The HTTP context of the loyalty POS server, which keeps its access token.
/// </summary>
internal interface ICard5PosHttpContext : IHttpClientContext
{
}
