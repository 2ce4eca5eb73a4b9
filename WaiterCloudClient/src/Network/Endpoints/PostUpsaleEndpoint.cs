/*
 * Posts one upsale record as JSON via the base serializer, expecting no typed response.
 */
using Arbus.Network;
using System.Net.Http;
using WaiterCloudClient.Models;

namespace WaiterCloudClient.Network.Endpoints;

internal class PostUpsaleEndpoint(UpsaleDto upsale) : ApiEndpoint(HttpMethod.Post, "upsale")
{
    public override HttpContent CreateContent()
    {
        return ToJson(upsale);
    }
}
