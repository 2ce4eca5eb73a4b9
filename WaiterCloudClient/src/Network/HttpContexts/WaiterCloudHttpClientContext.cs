using Arbus.Network;
using System;
using System.Net.Http.Headers;

namespace WaiterCloudClient.Network.HttpContexts;

/// <summary>
/// Provides the base address (the WAITER_CLOUD_URL environment variable when set) and the
/// Authorization header (the key, or WAITER_CLOUD_API_KEY when set) that every request sent through this
/// context carries.
/// </summary>
internal class WaiterCloudHttpClientContext(INativeHttpClient httpClientHandler) : HttpClientContext(httpClientHandler)
{
    private const string _waiterCloudUrl = "https://service-api.example/";
    private const string _waiterCloudApiKey = "<API_KEY>";

    public override Uri GetBaseUri()
    {
        return new Uri(Environment.GetEnvironmentVariable("WAITER_CLOUD_URL") ?? _waiterCloudUrl);
    }

    protected override void AddHeaders(HttpRequestHeaders headers)
    {
        // The key is sent as the raw header value, with no scheme prefix.
        headers.Add("Authorization", Environment.GetEnvironmentVariable("WAITER_CLOUD_API_KEY") ?? _waiterCloudApiKey);
    }
}
