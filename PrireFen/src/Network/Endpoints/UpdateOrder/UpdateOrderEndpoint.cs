/*
 * Sends the current state of a front order to the loyalty server and reads back its loyalty
 * result. The request body is built from PluginContext during serialization, when the order is
 * looked up by id and deleted items are dropped. Each remaining item becomes a flat list of
 * products, compound components and modifiers, each child pointing to its parent through ParentId.
 * Products with their modifiers come first, then compound items with their component and common
 * modifiers.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Serialization;
using Arbus.Network;
using PrireFen.Network.Dto;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Waiter.Shared.Network.DTO.LegacyLoyalty;
using Order = PrireFen.Network.Dto.Order;

namespace PrireFen.Network.Endpoints.UpdateOrder
{
    internal sealed class UpdateOrderEndpoint : ApiEndpoint<UpdateOrderEndpoint.ResponseDto>
    {
        private Guid _orderId;

        public UpdateOrderEndpoint(Guid orderId) : base(HttpMethod.Post, "v1/updateOrder") => _orderId = orderId;

        public override TimeSpan Timeout => TimeSpan.FromSeconds(2);
        /// <summary>
        /// RequestDto stores only the id, and the order itself is read when ToJson serializes the
        /// Order property.
        /// </summary>
        public override HttpContent CreateContent() => ToJson(new { Request = new RequestDto(_orderId) });

        public sealed class ResponseDto
        {
            /// <summary>
            /// Binds to the exact response key loyatyResult, so changing this string stops the
            /// result from being read.
            /// </summary>
            [JsonPropertyName("loyatyResult")]
            public LoyaltyResult? LoyaltyResult { get; set; }
        }
        
        public class RequestDto
        {
            private readonly Guid _orderId;

            public RequestDto(Guid orderId) => _orderId = orderId;

            /// <summary>
            /// Computed on every read, so each serialization re-queries the plugin and reflects the
            /// order as it is at that moment.
            /// </summary>
            public Order Order => GetCardOrder(_orderId);
            
            private static Order GetCardOrder(Guid orderId)
            {
                IOrder order = PluginContext.Operations.GetOrderById(orderId);
                // OrderTypeId is null when the order has no type. PointOfSaleGroupName comes from
                // this terminal's group, not from the order.
                return new Order
                {
                    Id = order.Id, Items = GetOrderItems(order.Items.ToList()).ToList(), Number = order.Number,
                    CloseTime = order.CloseTime, OpenTime = order.OpenTime,
                    OrderTypeId = order.OrderType?.Id, PointOfSaleGroupName = PluginContext.Operations.GetHostTerminalsGroup().Name
                };
            }
            
            private static System.Collections.Generic.IEnumerable<OrderItem> GetOrderItems(System.Collections.Generic.List<IOrderRootItem> items)
            {
                // Materialized once so both OfType passes share one filtered list. A deleted root
                // item is dropped together with all its modifiers, since modifiers are only
                // emitted under their root.
                var notDeletedItems = items.Where(x => !x.Deleted).ToList();
                // Products are listed before compound items regardless of their position in the
                // order. Root items of any other type are not sent.
                return GetCommonOrderItems(notDeletedItems.OfType<IOrderProductItem>())
                    .Concat(GetCompoundOrderItems(notDeletedItems.OfType<IOrderCompoundItem>()));
            }
            
            private static System.Collections.Generic.IEnumerable<OrderItem> GetCommonOrderItems(System.Collections.Generic.IEnumerable<IOrderProductItem> items)
            {
                // Each product is followed immediately by its assigned modifiers, e.g. burger,
                // cheese, bacon, then the next product.
                foreach (var orderItem in items)
                {
                    yield return CreateOrderItem(orderItem);
                    foreach (IOrderModifierItem modifier in orderItem.AssignedModifiers)
                        yield return CreateModifier(orderItem, modifier);
                }
            }

            private static System.Collections.Generic.IEnumerable<OrderItem> GetCompoundOrderItems(System.Collections.Generic.IEnumerable<IOrderCompoundItem> compoundItems)
            {
                foreach (var compoundItem in compoundItems)
                {
                    // For each component, the component comes first, then its own modifiers. After
                    // all components, the compound item's common modifiers follow.
                    foreach (IOrderCompoundItemComponent component in GetComponents(compoundItem))
                    {
                        yield return CreateCompoundComponent(compoundItem, component);
                        foreach (IOrderModifierItem modifier in component.Modifiers)
                            yield return CreateModifier(compoundItem, component, modifier);
                    }
                    foreach (IOrderModifierItem modifier in compoundItem.CommonModifiers)
                        yield return CreateCommonModifier(compoundItem, modifier);
                }
            }
            
            /// <summary>
            /// Always yields PrimaryComponent, and yields SecondaryComponent only when it is
            /// present.
            /// </summary>
            private static System.Collections.Generic.IEnumerable<IOrderCompoundItemComponent> GetComponents(IOrderCompoundItem compoundItem)
            {
                yield return compoundItem.PrimaryComponent;
                if (compoundItem.SecondaryComponent != null)
                    yield return compoundItem.SecondaryComponent;
            }
            
            /// <summary>
            /// A null category or comment becomes an empty string.
            /// </summary>
            private static OrderItem CreateOrderItem(IOrderProductItem orderItem) => 
                new ProductItem
                {
                    Id = orderItem.Id,
                    Amount = orderItem.Amount,
                    ProductCode = orderItem.Product.Number,
                    ProductName = orderItem.Product.Name,
                    ProductCategory = orderItem.Product.Category?.Name ?? string.Empty,
                    Comment = orderItem.Comment?.Comment ?? string.Empty,
                    PrintTime = orderItem.PrintTime,
                    Sum = orderItem.Cost,
                    SumAfterDiscount = orderItem.ResultSum
                };
            
            /// <summary>
            /// Comment and PrintTime come from the compound item, while Sum and SumAfterDiscount
            /// come from the component itself.
            /// </summary>
            private static OrderItem CreateCompoundComponent(IOrderCompoundItem orderItem, IOrderCompoundItemComponent component) => 
                new CompoundItem
                {
                    Id = component.Id,
                    Amount = orderItem.SecondaryComponent == null
                        ? orderItem.Amount
                        : orderItem.Amount / 2, // Если вторым компонентом добавили пиццу, то "вес" половинки равен амаунту первой половинки
                    ProductCode = component.Product.Number,
                    ProductName = component.Product.Name,
                    ProductCategory = component.Product.Category?.Name ?? string.Empty,
                    Comment = orderItem.Comment?.Comment ?? string.Empty,
                    PrintTime = orderItem.PrintTime,
                    Sum = component.Cost,
                    SumAfterDiscount = component.ResultSum,
                    ParentId = orderItem.Id
                };

            /// <summary>
            /// Used for product modifiers, whose parent is the root item. Modifier entries carry no
            /// Comment.
            /// </summary>
            private static OrderItem CreateModifier(IOrderRootItem orderItem, IOrderModifierItem modifier) => 
                new ModifierItem
                {
                    Id = modifier.Id,
                    Amount = modifier.Amount,
                    ProductCode = modifier.Product.Number,
                    ProductName = modifier.Product.Name,
                    ProductCategory = modifier.Product.Category?.Name ?? string.Empty,
                    PrintTime = orderItem.PrintTime,
                    Sum = modifier.Cost,
                    SumAfterDiscount = modifier.ResultSum,
                    ParentId = orderItem.Id
                };
 
            /// <summary>
            /// For a component's modifiers, ParentId is the component, so a modifier on one half
            /// links to that half rather than to the whole item.
            /// </summary>
            private static OrderItem CreateModifier(IOrderCompoundItem orderItem, IOrderCompoundItemComponent component, IOrderModifierItem modifier) => 
                new ModifierItem
                {
                    Id = modifier.Id,
                    Amount = modifier.Amount,
                    ProductCode = modifier.Product.Number,
                    ProductName = modifier.Product.Name,
                    ProductCategory = modifier.Product.Category?.Name ?? string.Empty,
                    PrintTime = orderItem.PrintTime,
                    Sum = modifier.Cost,
                    SumAfterDiscount = modifier.ResultSum,
                    ParentId = component.Id
                };
            
            /// <summary>
            /// Common modifiers belong to the whole compound item, but their ParentId is the
            /// primary component's id, not the compound item's id.
            /// </summary>
            private static OrderItem CreateCommonModifier(IOrderCompoundItem orderItem, IOrderModifierItem modifier) => 
                new CommonModifierItem
                {
                    Id = modifier.Id,
                    Amount = modifier.Amount,
                    ProductCode = modifier.Product.Number,
                    ProductName = modifier.Product.Name,
                    ProductCategory = modifier.Product.Category?.Name ?? string.Empty,
                    PrintTime = orderItem.PrintTime,
                    Sum = modifier.Cost,
                    SumAfterDiscount = modifier.ResultSum,
                    ParentId = orderItem.PrimaryComponent.Id
                };
        }
    }
}
