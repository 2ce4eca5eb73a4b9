// Stand-in for the Arbus.Network HTTP client library, which can't be had here: only the members
// the back end calls, written from those callers, doing real HTTP through HttpClient.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Arbus.Network.Exceptions;

namespace Arbus.Network;

/// <summary>
/// One HTTP call: its method and path, absolute or relative to the context's base address.
/// </summary>
public abstract class ApiEndpoint
{
    protected ApiEndpoint(HttpMethod method, string path)
    {
        Method = method;
        Path = path;
    }

    public HttpMethod Method { get; }

    public string Path { get; }

    public virtual TimeSpan Timeout => TimeSpan.FromSeconds(30);

    /// <summary>
    /// The request body; none by default.
    /// </summary>
    public virtual HttpContent? CreateContent() => null;

    protected virtual StringContent ToJson(object value) =>
        new(JsonSerializer.Serialize(value, GlobalJsonSerializerOptions.Options), Encoding.UTF8, "application/json");

    protected internal virtual void AddRequestHeaders(HttpRequestHeaders headers) { }

    /// <summary>
    /// Throws <see cref="NetworkException"/> with the status code and the body text when the status
    /// is not a success.
    /// </summary>
    public virtual async Task ValidateResponse(HttpResponseMessage responseMessage)
    {
        if (!responseMessage.IsSuccessStatusCode)
            throw new NetworkException(responseMessage.StatusCode,
                await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false));
    }
}

/// <summary>
/// A call whose answer is read as T: a string as the body text, anything else as JSON.
/// </summary>
public abstract class ApiEndpoint<T> : ApiEndpoint
{
    protected ApiEndpoint(HttpMethod method, string path) : base(method, path) { }

    public virtual async ValueTask<T?> GetResponse(HttpResponseMessage responseMessage)
    {
        var body = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (string.IsNullOrEmpty(body))
            return default;
        if (typeof(T) == typeof(string))
            return (T)(object)body;
        return JsonSerializer.Deserialize<T>(body, GlobalJsonSerializerOptions.Options);
    }
}
