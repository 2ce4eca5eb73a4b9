/*
 * Reports food-pairing activity to the waiter cloud: single upsale events, whole orders and the
 * current pairing configuration, each built from data read through the host Front API. Each
 * tracking method catches any exception and only logs it, so a cloud or lookup failure never
 * reaches the caller. The configuration path loads pairings from the configuration data source and
 * resolves every trigger and suggested product ID to its name, price and category. It wraps each
 * suggested product in a group of its own, so a pairing with suggestions A and B yields two
 * one-item groups. Reading analytics back is not supported here.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FoodPairings.DataSources.Configuration;
using FoodPairings.Models;
using Microsoft.Extensions.Logging;
using Resto.Front.Api.UI;
using WaiterCloudClient.Models;
using WaiterCloudClient.Services;
using OrderDto = WaiterCloudClient.Models.OrderDto;
using ProductDto = WaiterCloudClient.Models.ProductDto;

namespace FoodPairings.Services.Analytics
{
    /// <summary>
    ///     Сервис облачной аналитики пейринга еды
    /// </summary>
    internal class CloudFoodPairingsAnalyticsService : IFoodPairingsAnalyticsService
    {
        private readonly IWaiterCloudService _waiterCloudService;
        private readonly IFoodPairingsConfigurationDataSource _configurationDataSource;
        /// <summary>
        /// Front API used for every lookup in this class: the order, host restaurant, terminal,
        /// terminal group and products.
        /// </summary>
        private readonly Resto.Front.Api.IOperationService _operationService;
        private readonly ILogger<CloudFoodPairingsAnalyticsService> _logger;


        /// <summary>
        ///     Инициализирует экземпляр класса <see cref="CloudFoodPairingsAnalyticsService"/>
        /// </summary>
        /// <param name="waiterCloudService">Сервис работы с облаком</param>
        /// <param name="configurationDataSource">Источник конфигурации пейринга еды</param>
        /// <param name="operationService">Api Iiko</param>
        /// <param name="logger">Логгер</param>
        public CloudFoodPairingsAnalyticsService(
            IWaiterCloudService waiterCloudService,
            IFoodPairingsConfigurationDataSource configurationDataSource,
            Resto.Front.Api.IOperationService operationService,
            ILogger<CloudFoodPairingsAnalyticsService> logger)
        {
            _waiterCloudService = waiterCloudService;
            _configurationDataSource = configurationDataSource;
            _operationService = operationService;
            _logger = logger;
        }

        /// <inheritdoc />
        public Task<Waiter.Shared.Network.DTO.FoodPairingsAnalyticsDto?> GetFoodPairingsAnalytics(
            DateTime from, DateTime to)
        {
            // Always throws; the composite service serves analytics reads from the file service
            // instead.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public async void TrackFoodPairingItemAdded(Guid orderId, Guid itemId)
        {
            // Declared async void, so the caller cannot await it: control returns at the first
            // pending await, and this try/catch is the only place a failure is handled.
            try
            {
                // The order is looked up only to take its waiter's name; the waiter is optional,
                // so the name sent may be null.
                var order = _operationService.GetOrderById(orderId);
                var restaurant = _operationService.GetHostRestaurant();
                // The event is stamped with local time from DateTime.Now, not UTC, and carries the
                // restaurant's department ID and company name.
                await _waiterCloudService.SendUpsale(
                    new UpsaleDto(
                        itemId,
                        orderId,
                        DateTime.Now,
                        restaurant.DepartmentId,
                        restaurant.CompanyName,
                        order.Waiter?.Name));
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to track food pairing item added");
            }
        }

        /// <inheritdoc />
        public async Task TrackFoodPairingOrderInfo(Resto.Front.Api.Data.Orders.IOrder order)
        {
            try
            {
                var restaurant = _operationService.GetHostRestaurant();
                // The order DTO receives the raw order plus the host restaurant, terminal and
                // terminal group; the department ID, company name and restaurant name are also
                // passed separately.
                var orderDto = new OrderDto(
                    restaurant.DepartmentId,
                    restaurant.CompanyName,
                    restaurant.Name,
                    order,
                    restaurant, 
                    _operationService.GetHostTerminal(), 
                    _operationService.GetHostTerminalsGroup());
                
                await _waiterCloudService.SendOrder(orderDto).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error while tracking order");
            }
        }

        /// <inheritdoc />
        public async Task TrackFoodPairingsConfiguration()
        {
            try
            {
                var configurationDto = await BuildConfigurationDto().ConfigureAwait(false);
                // A configuration with no pairings is not sent at all, so this call posts nothing
                // when the local configuration is empty.
                if (configurationDto.FoodPairings.Any())
                    await _waiterCloudService.SendFoodPairingsConfiguration(configurationDto).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to track food pairings configuration");
            }
        }
        
        /// <summary>
        /// Reads the pairings first, then the host context; a failing product lookup inside the
        /// mapping throws out of here and is logged by the caller, so nothing is sent.
        /// </summary>
        private async Task<FoodPairingsConfigurationDto> BuildConfigurationDto()
        {
            var foodPairings = await _configurationDataSource.GetFoodPairings().ConfigureAwait(false);
            var restaurant = _operationService.GetHostRestaurant();
            var terminal = _operationService.GetHostTerminal();
            var terminalsGroup = _operationService.GetHostTerminalsGroup();

            var foodPairingDtos = foodPairings.Select(MapFoodPairingToDto).ToList();
            return new FoodPairingsConfigurationDto(
                terminal.Id,
                terminal.Name,
                restaurant.DepartmentId,
                restaurant.CompanyName,
                foodPairingDtos,
                restaurant.Name,
                terminalsGroup.Name,
                terminalsGroup.Id);
        }
        
        /// <summary>
        /// Each suggested product is sent as a group of its own.
        /// </summary>
        private WaiterCloudClient.Models.FoodPairingDto MapFoodPairingToDto(FoodPairing foodPairing) => 
            new WaiterCloudClient.Models.FoodPairingDto(
                foodPairing.Id,
                foodPairing.TriggerProducts.Select(MapProductIdToProductDto).ToList(),
                foodPairing.SuggestedProducts.Select(MapProductIdToProductDto)
                    .Select(x => new SuggestedGroupDto(x.Id, x.Name, [x])).ToList());

        /// <summary>
        /// Takes the name and price from the product the host returns for the ID; the category is
        /// left null when the product has none.
        /// </summary>
        private ProductDto MapProductIdToProductDto(Guid productId)
        {
            var product = _operationService.GetProductById(productId);
            return new ProductDto(productId, product.Name, product.Price,
                product.Category != null ? new CategoryDto(product.Category.Id, product.Category.Name) : null);
        }
    }
}
