// Stand-in for the POS host's plug-in API (Resto.Front.Api): only the members the back end calls.
// The host itself is not rebuilt; InMemoryHost.cs beside this file is a plain in-memory host that
// the example and the tests seed.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>
    /// The host's services, set by the host before it loads a plug-in.
    /// </summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; } = null!;

        public static IPluginIntegrationService Integration { get; set; } = null!;
    }

    public interface IOperationService
    {
        IOrder GetOrderById(Guid orderId);
        IUser GetUserById(Guid userId);
        IProduct GetProductById(Guid productId);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        IPaymentType GetPaymentTypeById(Guid paymentTypeId);
        /// <summary>
        /// The key of the payment system the payment type is bound to, or null.
        /// </summary>
        string? GetPaymentSystemKey(IPaymentType paymentType);
        IRestaurant GetHostRestaurant();
        ITerminal GetHostTerminal();
        ITerminalsGroup GetHostTerminalsGroup();
        /// <summary>
        /// Registers a payment system under its key; disposing the result removes it.
        /// </summary>
        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor);
        /// <summary>
        /// A plug-in's data kept with the order under a key, or null.
        /// </summary>
        string? GetOrderExternalData(Guid orderId, string key);
        void SetOrderExternalData(Guid orderId, string key, string value);
        /// <summary>
        /// Calls an operation that another plug-in registered; null when it gives no reply.
        /// </summary>
        byte[]? CallExternalOperation(int moduleId, string pluginName, string operationName, byte[] argument);
    }

    public interface IPluginIntegrationService
    {
        string GetDataStorageDirectoryPath();
    }

    public interface IPaymentDataContext
    {
        string? GetCustomData();
    }

    /// <summary>
    /// A payment system that the host calls to pay with the payment types bound to its key.
    /// </summary>
    public interface IPaymentProcessor : IDisposable
    {
        string PaymentSystemKey { get; }
        string PaymentSystemName { get; }
        bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context);
        void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale,
            IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
        void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager,
            IPaymentDataContext context);
    }
}

namespace Resto.Front.Api.V7
{
    /// <summary>
    /// The class the host loads; it is disposed when the host unloads it.
    /// </summary>
    public interface IFrontPlugin : IDisposable { }
}

namespace Resto.Front.Api.Exceptions
{
    /// <summary>
    /// A payment failure the host shows to the user.
    /// </summary>
    public class PaymentActionFailedException(string message) : Exception(message);
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager { }
}

namespace Resto.Front.Api.Data.Common
{
    public interface IReceiptPrinter { }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
        Guid Id { get; }
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IRestaurant
    {
        string Name { get; }
        string CompanyName { get; }
        Guid DepartmentId { get; }
    }

    public interface ITerminal
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface ITerminalsGroup
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IPointOfSale { }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IPaymentItem
    {
        IPaymentType Type { get; }
        object? AdditionalData { get; }
    }

    /// <summary>
    /// Marks a payment item paid with the host's own loyalty-card payment.
    /// </summary>
    public class IikoCard51PaymentItemAdditionalData { }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IProductCategory
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IProductSize
    {
        Guid Id { get; }
    }

    public interface IProduct
    {
        Guid Id { get; }
        string Number { get; }
        string Name { get; }
        decimal Price { get; }
        IProductCategory? Category { get; }
    }

    public interface IOrderType
    {
        Guid Id { get; }
    }

    public interface IOrderItemComment
    {
        string Comment { get; }
    }

    public interface IOrderModifierItem
    {
        Guid Id { get; }
        IProduct Product { get; }
        decimal Amount { get; }
        decimal Cost { get; }
        decimal ResultSum { get; }
    }

    public interface IOrderRootItem
    {
        Guid Id { get; }
        decimal Amount { get; }
        bool Deleted { get; }
        DateTime? PrintTime { get; }
        IOrderItemComment? Comment { get; }
        IUser? Waiter { get; }
    }

    public interface IOrderProductItem : IOrderRootItem
    {
        IProduct Product { get; }
        IProductSize? Size { get; }
        decimal Cost { get; }
        decimal ResultSum { get; }
        IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; }
    }

    public interface IOrderCompoundItemComponent
    {
        Guid Id { get; }
        IProduct Product { get; }
        decimal Cost { get; }
        decimal ResultSum { get; }
        IReadOnlyList<IOrderModifierItem> Modifiers { get; }
    }

    public interface IOrderCompoundItem : IOrderRootItem
    {
        IOrderCompoundItemComponent PrimaryComponent { get; }
        IOrderCompoundItemComponent? SecondaryComponent { get; }
        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
    }

    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        DateTime OpenTime { get; }
        DateTime? CloseTime { get; }
        IOrderType? OrderType { get; }
        IUser? Waiter { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
    }
}
