// Stand-in for the Arbus.Network HTTP client library (see ApiEndpoint.cs).
using System;
using System.Net;
using System.Text.Json;

namespace Arbus.Network.Exceptions
{
    /// <summary>
    /// A reply whose status is not a success; the message is the body text.
    /// </summary>
    public class NetworkException(HttpStatusCode statusCode, string message) : Exception(message)
    {
        public HttpStatusCode StatusCode { get; } = statusCode;
    }
}

namespace Arbus.Network
{
    /// <summary>
    /// camelCase names, case-insensitive reading, enums as numbers.
    /// </summary>
    public static class GlobalJsonSerializerOptions
    {
        public static JsonSerializerOptions Options { get; } = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true
        };
    }
}
