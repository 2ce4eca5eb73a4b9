/*
 * Posts an order as JSON, using its own Newtonsoft.Json serializer.
 */
using Arbus.Network;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using WaiterCloudClient.Models;

namespace WaiterCloudClient.Network.Endpoints;

internal class PostOrderEndpoint(OrderDto order) : ApiEndpoint<object>(HttpMethod.Post, "order/on-pay")
{
    public override HttpContent CreateContent()
    {
        return ToJson(order);
    }

    /// <summary>
    /// With the Ignore setting, a property that points back to an object already being serialized
    /// is left out instead of throwing.
    /// </summary>
    protected override StringContent ToJson(object value)
    {
        var settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };
        
        var json = JsonConvert.SerializeObject(value, settings);
        return new StringContent(json, Encoding.UTF8, "application/json");
    }
}
