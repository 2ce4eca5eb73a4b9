/*
 * Handles payments under a fixed payment system key, and only silent payment does real work.
 * PaySilently first rejects orders that already hold a native Card5 payment item. It then reads
 * the selected wallets as JSON from the payment context's custom data and has a per-call scoped
 * POS server service pay the order, blocking until the call finishes. Any exception on that path
 * is logged and rethrown as PaymentActionFailedException carrying only the original message.
 * GetPaymentTypes finds the payment types registered under this processor's key.
 */
using Microsoft.Extensions.Logging;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Arbus.Network;
using Waiter.Shared;

namespace PrireFen;
using Microsoft.Extensions.DependencyInjection;

public class Card5PaymentProcessor : IPaymentProcessor
{
    public const string Card5PaymentKey = "iikoCard5 (iikoWaiter)";
    public const string Card5PaymentName = "Card5 (Waiter)";

    /// <summary>
    /// Used to open a fresh dependency scope for each payment, so the POS server service and what
    /// it depends on live only for that call.
    /// </summary>
    private readonly IServiceProvider _services;
    /// <summary>
    /// Constructor-injected service used by EnsureNoNativeCard5PaymentItems; the interface methods
    /// that take an operationService parameter shadow this field inside their bodies.
    /// </summary>
    private readonly IOperationService operationService;
    private readonly ILogger<Card5PaymentProcessor> _logger;

    public Card5PaymentProcessor(
        IServiceProvider services,
        IOperationService operationService,
        ILogger<Card5PaymentProcessor> logger)
    {
        _services = services;
        this.operationService = operationService;
        _logger = logger;
    }

    /// <summary>
    /// Set from outside after registration; Dispose releases it.
    /// </summary>
    public IDisposable? RegistrationDisposable { get; set; }

    public string PaymentSystemKey => Card5PaymentKey;

    public string PaymentSystemName => Card5PaymentName;

    /// <summary>
    /// Reports that a silent payment is possible for any sum, order and payment type.
    /// </summary>
    public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
    {
        return true;
    }

    public void EmergencyCancelPayment(
        decimal sum,
        Guid? orderId,
        Guid paymentTypeId,
        Guid transactionId,
        IPointOfSale pointOfSale,
        IUser cashier,
        IReceiptPrinter printer,
        IViewManager viewManager,
        IPaymentDataContext context)
    {
        throw new NotImplementedException();
    }

    public void EmergencyCancelPaymentSilently(
        decimal sum,
        Guid? orderId,
        Guid paymentTypeId,
        Guid transactionId,
        IPointOfSale pointOfSale,
        IUser cashier,
        IReceiptPrinter printer,
        IPaymentDataContext context)
    {
        _logger.LogInformation("Emergency cancel {sum} payment (transaction {id}) for order {id}", sum, transactionId,
            orderId);
        throw new NotImplementedException();
    }

    public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier,
        IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
    {
        return false;
    }

    public void Pay(
        decimal sum,
        IOrder order,
        IPaymentItem paymentItem,
        Guid transactionId,
        IPointOfSale pointOfSale,
        IUser cashier,
        IOperationService operationService,
        IReceiptPrinter printer,
        IViewManager viewManager,
        IPaymentDataContext context)
    {
        // Forwards the payment item's type id to the overload below, which throws
        // NotImplementedException.
        Pay(sum, order, paymentItem.Type.Id, transactionId, pointOfSale, cashier, operationService, printer, viewManager, context);
    }

    public void Pay(
        decimal sum,
        IOrder order,
        Guid paymentTypeId,
        Guid transactionId,
        IPointOfSale pointOfSale,
        IUser cashier,
        IOperationService operationService,
        IReceiptPrinter printer,
        IViewManager viewManager,
        IPaymentDataContext context)
    {
        throw new NotImplementedException();
    }

    public void PaySilently(
        decimal sum,
        IOrder order,
        IPaymentItem paymentItem,
        Guid transactionId,
        IPointOfSale pointOfSale,
        IUser cashier,
        IReceiptPrinter printer,
        IPaymentDataContext context)
    {
        // Forwards the order id to the silent overload that does the work.
        PaySilently(sum, order.Id, paymentItem.Type.Id, transactionId, pointOfSale, cashier, printer, context);
    }

    public void PaySilently(
        decimal sum,
        Guid orderId,
        Guid paymentTypeId,
        Guid transactionId,
        IPointOfSale pointOfSale,
        IUser cashier,
        IReceiptPrinter printer,
        IPaymentDataContext context)
    {
        _logger.LogInformation("Pay order {id} silently. Sum {sum}. (transaction {id})", orderId, sum, transactionId);

        // The native-item check runs before the server call, so a mixed order is refused without
        // contacting the POS server.
        try
        {
            EnsureNoNativeCard5PaymentItems(orderId, paymentTypeId);
            PayOrderOnPosServer(sum, orderId, transactionId, context);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Pay order {id} silently failed.", orderId);
            // Keeps only the message; the stack trace and inner exception survive only in the log
            // entry above. A PaymentActionFailedException raised inside the try is rewrapped with
            // the same message.
            throw new PaymentActionFailedException(ex.Message);
        }
    }

    public void EnsureNoNativeCard5PaymentItems(Guid orderId, Guid paymentTypeId)
    {
        var order = operationService.GetOrderById(orderId);
        // A native Card5 item is recognised only by its AdditionalData type, and the first match
        // is the one named in the error.
        var nativeCard5PaymentItem =
            order.Payments.FirstOrDefault(x => x.AdditionalData is IikoCard51PaymentItemAdditionalData);

        if (nativeCard5PaymentItem != null)
        {
            var paymentType = operationService.GetPaymentTypeById(paymentTypeId);
            // The message names the payment type being paid, then the type of the conflicting
            // native item.
            string errorMsg = 
                string.Format(Waiter.Shared.Resources.Translate.TheUseOfPaymentTypeTogetherWithIsProhibited, paymentType.Name,
                    nativeCard5PaymentItem.Type.Name);
            
            throw new PaymentActionFailedException(errorMsg);
        }
    }
    
    public void PayOrderOnPosServer(decimal sum, Guid orderId, Guid transactionId, IPaymentDataContext context)
    {
        // Disposing the scope at the end of the method also disposes the scoped POS server
        // resolved from it.
        using var scope = _services.CreateScope();
        var posServer = scope.ServiceProvider.GetRequiredService<ICard5PosServer>();
        
        var customData = context.GetCustomData();
        // Null custom data is replaced by an empty string, which the deserializer rejects with an
        // exception. PaySilently then reports that exception as a payment failure.
        var wallets = JsonSerializer.Deserialize<List<Entities.CachedWallet>>(customData ?? string.Empty, GlobalJsonSerializerOptions.Options);
        
        // An empty wallet list is refused here, before PayOrder reads the first wallet's program
        // type.
        if (wallets.Any())
            posServer.PayOrder(sum, orderId, transactionId, wallets).GetAwaiter().GetResult();
        else
            throw new PaymentActionFailedException("Unable to process payment: Waiter (Card5) payment items' custom data not found.");
    }

    /// <summary>
    /// Returns without doing anything for every input, so a return reports success without reaching
    /// the POS server.
    /// </summary>
    public void ReturnPayment(
        decimal sum,
        Guid? orderId,
        Guid paymentTypeId,
        Guid transactionId,
        IPointOfSale pointOfSale,
        IUser cashier,
        IReceiptPrinter printer,
        IViewManager viewManager,
        IPaymentDataContext context)
    {

    }

    public void ReturnPaymentWithoutOrder(
        decimal sum,
        Guid? orderId,
        Guid paymentTypeId,
        IPointOfSale pointOfSale,
        IUser cashier,
        IReceiptPrinter printer,
        IViewManager viewManager)
    {
        // The order id is dropped, and the call goes to the overload below, which throws.
        ReturnPaymentWithoutOrder(
            sum,
            paymentTypeId,
            pointOfSale,
            cashier,
            printer,
            viewManager);
    }

    public void ReturnPaymentWithoutOrder(
        decimal sum,
        Guid paymentTypeId,
        IPointOfSale pointOfSale,
        IUser cashier,
        IReceiptPrinter printer,
        IViewManager viewManager)
    {
        throw new NotImplementedException();
    }

    public void CollectData(
        Guid orderId,
        Guid paymentTypeId,
        IUser cashier,
        IReceiptPrinter printer,
        IViewManager viewManager,
        IPaymentDataContext context)
    {
        // Any attempt to collect payment data outside the silent path is refused with this
        // message.
        throw new PaymentActionFailedException("Payment type may only be used within Waiter app.");
    }

    public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer,
        IViewManager viewManager, IPaymentDataContext context)
    {
        throw new NotImplementedException();
    }

    public void Dispose()
    {
        // Does nothing when no registration was assigned.
        RegistrationDisposable?.Dispose();
    }

    public static IEnumerable<IPaymentType> GetPaymentTypes()
    {
        var paymentTypes = PluginContext.Operations.GetPaymentTypes();
        // Keys are compared by exact string equality with Card5PaymentKey.
        return paymentTypes.Where(x => PluginContext.Operations.GetPaymentSystemKey(x) == Card5PaymentKey);
    }
}
