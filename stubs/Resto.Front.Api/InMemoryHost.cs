// Stand-in for the POS host (not rebuilt here): a plain in-memory host that the example and the
// tests seed with a restaurant, its terminal, users, products, orders and payment types. It keeps
// the per-order external data and the external operations of plug-ins, holds the payment systems
// registered with it, and plays the host's side of paying through them.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;

namespace Resto.Front.Api.InMemory;

public class InMemoryHost(string dataStorageDirectoryPath) : IOperationService, IPluginIntegrationService
{
    private readonly Dictionary<(Guid OrderId, string Key), string> _externalData = new();
    private readonly Dictionary<(int, string, string), Func<byte[], byte[]?>> _externalOperations = new();
    private readonly Dictionary<string, IPaymentProcessor> _paymentSystems = new();

    public Restaurant Restaurant { get; set; } = new();
    public Terminal Terminal { get; set; } = new();
    public TerminalsGroup TerminalsGroup { get; set; } = new();
    public List<User> Users { get; } = [];
    public List<Product> Products { get; } = [];
    public List<Order> Orders { get; } = [];
    public List<PaymentType> PaymentTypes { get; } = [];

    public IOrder GetOrderById(Guid orderId) => Orders.Single(x => x.Id == orderId);
    public IUser GetUserById(Guid userId) => Users.Single(x => x.Id == userId);
    public IProduct GetProductById(Guid productId) => Products.Single(x => x.Id == productId);
    public IReadOnlyList<IPaymentType> GetPaymentTypes() => PaymentTypes;
    public IPaymentType GetPaymentTypeById(Guid paymentTypeId) => PaymentTypes.Single(x => x.Id == paymentTypeId);
    public string? GetPaymentSystemKey(IPaymentType paymentType) => ((PaymentType)paymentType).PaymentSystemKey;
    public IRestaurant GetHostRestaurant() => Restaurant;
    public ITerminal GetHostTerminal() => Terminal;
    public ITerminalsGroup GetHostTerminalsGroup() => TerminalsGroup;
    public string GetDataStorageDirectoryPath() => dataStorageDirectoryPath;

    public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor)
    {
        _paymentSystems.Add(paymentProcessor.PaymentSystemKey, paymentProcessor);
        return new Registration(() => _paymentSystems.Remove(paymentProcessor.PaymentSystemKey));
    }

    public string? GetOrderExternalData(Guid orderId, string key) =>
        _externalData.GetValueOrDefault((orderId, key));

    public void SetOrderExternalData(Guid orderId, string key, string value) =>
        _externalData[(orderId, key)] = value;

    /// <summary>
    /// What another plug-in does when it registers an operation with the host.
    /// </summary>
    public void RegisterExternalOperation(int moduleId, string pluginName, string operationName, Func<byte[], byte[]?> operation) =>
        _externalOperations[(moduleId, pluginName, operationName)] = operation;

    public byte[]? CallExternalOperation(int moduleId, string pluginName, string operationName, byte[] argument) =>
        _externalOperations.TryGetValue((moduleId, pluginName, operationName), out var operation)
            ? operation(argument)
            : throw new InvalidOperationException($"No operation {operationName} of {pluginName}.");

    /// <summary>
    /// The payment system registered under the payment type's key.
    /// </summary>
    public IPaymentProcessor GetPaymentProcessor(Guid paymentTypeId) =>
        GetPaymentSystemKey(GetPaymentTypeById(paymentTypeId)) is { } key && _paymentSystems.TryGetValue(key, out var processor)
            ? processor
            : throw new PaymentActionFailedException("No payment system for this payment type.");

    /// <summary>
    /// The host's side of a silent payment: the payment system pays the sum with a new payment item,
    /// given the custom data, and the item is added to the order.
    /// </summary>
    public void PaySilently(Guid orderId, Guid paymentTypeId, decimal sum, string? customData)
    {
        var processor = GetPaymentProcessor(paymentTypeId);
        var context = new PaymentDataContext(customData);
        if (!processor.CanPaySilently(sum, orderId, paymentTypeId, context))
            throw new PaymentActionFailedException("The payment system can't pay silently.");

        var order = Orders.Single(x => x.Id == orderId);
        var paymentItem = new PaymentItem { Type = GetPaymentTypeById(paymentTypeId) };
        processor.PaySilently(sum, order, paymentItem, Guid.NewGuid(), null!, order.Waiter!, null!, context);
        order.Payments = [.. order.Payments, paymentItem];
    }

    private sealed class Registration(Action dispose) : IDisposable
    {
        public void Dispose() => dispose();
    }
}

public record PaymentDataContext(string? CustomData) : IPaymentDataContext
{
    public string? GetCustomData() => CustomData;
}
