// Stand-in for the Arbus.Network HTTP client library (see ApiEndpoint.cs).
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Arbus.Network;

public interface IHttpClientContext
{
    Task RunEndpoint(ApiEndpoint endpoint);

    Task<T?> RunEndpoint<T>(ApiEndpoint<T> endpoint);
}

/// <summary>
/// Sends endpoints through one native client. A plain context has no base address, so its
/// endpoints' paths must be absolute.
/// </summary>
public class HttpClientContext(INativeHttpClient nativeHttpClient) : IHttpClientContext
{
    public async Task RunEndpoint(ApiEndpoint endpoint)
    {
        using var _ = await RunEndpointInternal(endpoint).ConfigureAwait(false);
    }

    public async Task<T?> RunEndpoint<T>(ApiEndpoint<T> endpoint)
    {
        using var responseMessage = await RunEndpointInternal(endpoint).ConfigureAwait(false);
        return await endpoint.GetResponse(responseMessage).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds, sends and validates the request within the endpoint's timeout.
    /// </summary>
    public virtual async Task<HttpResponseMessage> RunEndpointInternal(ApiEndpoint endpoint)
    {
        var uri = GetBaseUri() is { } baseUri ? new Uri(baseUri, endpoint.Path) : new Uri(endpoint.Path);
        using var request = new HttpRequestMessage(endpoint.Method, uri) { Content = endpoint.CreateContent() };
        AddHeaders(request.Headers);
        endpoint.AddRequestHeaders(request.Headers);

        using var timeout = new CancellationTokenSource(endpoint.Timeout);
        var responseMessage = await nativeHttpClient.SendAsync(request, timeout.Token).ConfigureAwait(false);
        try
        {
            await endpoint.ValidateResponse(responseMessage).ConfigureAwait(false);
            return responseMessage;
        }
        catch
        {
            responseMessage.Dispose();
            throw;
        }
    }

    public virtual Uri? GetBaseUri() => null;

    protected virtual void AddHeaders(HttpRequestHeaders headers) { }
}
