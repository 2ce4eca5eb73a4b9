/*
 * Posts one drinks-round event, serialized to JSON by the base helper, with no typed response.
 */
using Arbus.Network;
using System.Net.Http;
using WaiterCloudClient.Models;

namespace WaiterCloudClient.Network.Endpoints;

internal class PostAnotherRoundOfDrinksEndpoint(AnotherRoundOfDrinksEventDto dto) : ApiEndpoint(HttpMethod.Post, "drinks/another")
{
    public override HttpContent CreateContent()
    {
        return ToJson(dto);
    }
}
