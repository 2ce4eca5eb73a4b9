using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.Json;
using Resto.Front.Api;

namespace AlcoholMarking.Extensions;

internal static class OperationServiceExtensions
{
    /// <summary>
    /// Calls another plugin's operation with the argument serialized and reads its reply through the
    /// binder; no reply gives null.
    /// </summary>
    public static TResult? ExecuteExternalOperation<TArg, TResult>(this IOperationService operationService, int moduleId,
        string pluginName, string operationName, TArg arg, SerializationBinder binder)
    {
#pragma warning disable SYSLIB0011 // the companion plugin speaks BinaryFormatter
        using var argument = new MemoryStream();
        new BinaryFormatter().Serialize(argument, arg!);
        var reply = operationService.CallExternalOperation(moduleId, pluginName, operationName, argument.ToArray());
        if (reply is null)
            return default;
        using var result = new MemoryStream(reply);
        return (TResult)new BinaryFormatter { Binder = binder }.Deserialize(result);
#pragma warning restore SYSLIB0011
    }

    /// <summary>
    /// The order's data under the key, or null when there is none.
    /// </summary>
    public static T? GetExternalData<T>(this IOperationService operationService, Guid orderId, string key) =>
        operationService.GetOrderExternalData(orderId, key) is { } json ? JsonSerializer.Deserialize<T>(json) : default;

    public static void SaveExternalData<T>(this IOperationService operationService, Guid orderId, string key, T data) =>
        operationService.SetOrderExternalData(orderId, key, JsonSerializer.Serialize(data));
}
