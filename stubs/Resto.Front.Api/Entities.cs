// Plain entities of the in-memory POS host stand-in (see InMemoryHost.cs).
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api.InMemory;

public class Restaurant : IRestaurant
{
    public string Name { get; set; } = string.Empty;
    public string CompanyName { get; set; } = string.Empty;
    public Guid DepartmentId { get; set; } = Guid.NewGuid();
}

public class Terminal : ITerminal
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
}

public class TerminalsGroup : ITerminalsGroup
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
}

public class User : IUser
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
}

public class ProductCategory : IProductCategory
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
}

public class ProductSize : IProductSize
{
    public Guid Id { get; set; } = Guid.NewGuid();
}

public class Product : IProduct
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Number { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public decimal Price { get; set; }
    public IProductCategory? Category { get; set; }
}

public class OrderType : IOrderType
{
    public Guid Id { get; set; } = Guid.NewGuid();
}

public record OrderItemComment(string Comment) : IOrderItemComment;

public class OrderModifierItem : IOrderModifierItem
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public IProduct Product { get; set; } = null!;
    public decimal Amount { get; set; } = 1;
    public decimal Cost { get; set; }
    public decimal ResultSum { get; set; }
}

public abstract class OrderRootItem : IOrderRootItem
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public decimal Amount { get; set; } = 1;
    public bool Deleted { get; set; }
    public DateTime? PrintTime { get; set; }
    public IOrderItemComment? Comment { get; set; }
    public IUser? Waiter { get; set; }
}

public class OrderProductItem : OrderRootItem, IOrderProductItem
{
    public IProduct Product { get; set; } = null!;
    public IProductSize? Size { get; set; }
    public decimal Cost { get; set; }
    public decimal ResultSum { get; set; }
    public IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; set; } = [];
}

public class OrderCompoundItemComponent : IOrderCompoundItemComponent
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public IProduct Product { get; set; } = null!;
    public decimal Cost { get; set; }
    public decimal ResultSum { get; set; }
    public IReadOnlyList<IOrderModifierItem> Modifiers { get; set; } = [];
}

public class OrderCompoundItem : OrderRootItem, IOrderCompoundItem
{
    public IOrderCompoundItemComponent PrimaryComponent { get; set; } = null!;
    public IOrderCompoundItemComponent? SecondaryComponent { get; set; }
    public IReadOnlyList<IOrderModifierItem> CommonModifiers { get; set; } = [];
}

public class Order : IOrder
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public int Number { get; set; }
    public DateTime OpenTime { get; set; } = DateTime.Now;
    public DateTime? CloseTime { get; set; }
    public IOrderType? OrderType { get; set; }
    public IUser? Waiter { get; set; }
    public IReadOnlyList<IOrderRootItem> Items { get; set; } = [];
    public IReadOnlyList<IPaymentItem> Payments { get; set; } = [];
}

public class PaymentType : IPaymentType
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// The key of the payment system this type is bound to, if any.
    /// </summary>
    public string? PaymentSystemKey { get; set; }
}

public class PaymentItem : IPaymentItem
{
    public IPaymentType Type { get; set; } = null!;
    public object? AdditionalData { get; set; }
}
