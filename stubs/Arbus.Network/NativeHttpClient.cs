// Stand-in for the Arbus.Network HTTP client library (see ApiEndpoint.cs).
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Arbus.Network;

public interface INativeHttpClient
{
    Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);
}

public sealed class NativeHttpClient : INativeHttpClient, IDisposable
{
    private readonly HttpClient _httpClient = new() { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

    public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
        _httpClient.SendAsync(request, cancellationToken);

    public void Dispose() => _httpClient.Dispose();
}
