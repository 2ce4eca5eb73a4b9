/*
 * Posts a menu for one department, sending the given string verbatim as UTF-8 JSON, so callers
 * must supply already-serialized JSON.
 */
using Arbus.Network;
using System;
using System.Net.Http;
using System.Text;

namespace WaiterCloudClient.Network.Endpoints;

public class PostMenuEndpoint(Guid departmentId, string menuJsonString)
    : ApiEndpoint(HttpMethod.Post, $"departments/{departmentId}/menu")
{
    public override HttpContent CreateContent()
    {
        return new StringContent(menuJsonString, Encoding.UTF8, "application/json");
    }
}
