/*
 * Manages the local food-pairing configuration: it lists, creates, updates and deletes pairings
 * through the configuration data source and maps them to network DTOs. Create and update copy the
 * request's trigger and suggested product lists into a new FoodPairing; create assigns a fresh ID,
 * while update keeps the caller's. Synchronization pulls the master configuration for this
 * restaurant's department and terminal group from the cloud and hands its pairings to the data
 * source. Unlike the analytics services, nothing here catches exceptions, so data source and cloud
 * failures reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FoodPairings.DataSources.Configuration;
using FoodPairings.Models;
using Microsoft.Extensions.Logging;
using WaiterCloudClient.Services;
using Waiter.Shared.Network.DTO.FoodPairings;
using FoodPairingDto = Waiter.Shared.Network.DTO.FoodPairings.FoodPairingDto;

namespace FoodPairings.Services
{
    /// <summary>
    ///     Реализация сервиса completely-food-pairings
    /// </summary>
    internal class FoodPairingsService : IFoodPairingsService
    {
        private readonly IFoodPairingsConfigurationDataSource _configurationDataSource;
        private readonly IWaiterCloudService _waiterCloudService;
        private readonly Resto.Front.Api.IOperationService _operationService;
        private readonly ILogger<FoodPairingsService> _logger;

        /// <summary>
        ///     Инициализирует экземпляр класса <see cref="FoodPairingsService"/>
        /// </summary>
        /// <param name="configurationDataSource">Источник данных конфигурации пейринга еды</param>
        /// <param name="waiterCloudService">Сервис общения с облаком</param>
        /// <param name="operationService">Api Iiko</param>
        /// <param name="logger">Логгер</param>
        public FoodPairingsService(
            IFoodPairingsConfigurationDataSource configurationDataSource,
            IWaiterCloudService waiterCloudService,
            Resto.Front.Api.IOperationService operationService,
            ILogger<FoodPairingsService> logger)
        {
            _configurationDataSource = configurationDataSource;
            _waiterCloudService = waiterCloudService;
            _logger = logger;
            _operationService = operationService;
        }

        /// <inheritdoc />
        public async Task<IReadOnlyList<FoodPairingDto>?> GetFoodPairings()
        {
            var foodPairings = await _configurationDataSource
                .GetFoodPairings().ConfigureAwait(false);
            // Each stored pairing is mapped to a DTO; an empty configuration yields an empty list
            // rather than null.
            return foodPairings.Select(ToDto).ToList();
        }

        /// <inheritdoc />
        public async Task<FoodPairingDto> CreateFoodPairing(FoodPairingRequestDto requestDto)
        {
            // A new GUID is generated on every call, so posting the same products twice creates
            // two separate pairings.
            var foodPairing = new FoodPairing(
                Guid.NewGuid(),
                requestDto.TriggerProducts.ToList(),
                requestDto.SuggestedProducts.ToList());

            await _configurationDataSource
                .AddFoodPairing(foodPairing).ConfigureAwait(false);
            
            // Logged only after the data source has taken the pairing; a failing add throws before
            // this point.
            _logger.LogInformation("Created food pairing with id: {Id}", foodPairing.Id);
            return ToDto(foodPairing);
        }

        /// <inheritdoc />
        public async Task<bool> UpdateFoodPairing(Guid id, FoodPairingRequestDto requestDto)
        {
            var updatedFoodPairing = new FoodPairing(
                id,
                requestDto.TriggerProducts.ToList(),
                requestDto.SuggestedProducts.ToList());
            
            // The data source's bool decides the outcome; false is returned as-is, without a log
            // entry.
            var wasUpdated = await _configurationDataSource
                .UpdateFoodPairing(updatedFoodPairing).ConfigureAwait(false);
            
            if (wasUpdated)
                _logger.LogInformation("Updated food pairing with id: {Id}", id);

            return wasUpdated;
        }

        /// <inheritdoc />
        public async Task<bool> DeleteFoodPairing(Guid id)
        {
            var wasDeleted = await _configurationDataSource
                .DeleteFoodPairing(id).ConfigureAwait(false);
            
            // Same pattern as update: only a true result is logged.
            if (wasDeleted)
                _logger.LogInformation("Deleted food pairing with id: {Id}", id);

            return wasDeleted;
        }

        /// <summary>
        /// ToList gives the DTO its own lists, independent of the model's collections.
        /// </summary>
        private static FoodPairingDto ToDto(FoodPairing foodPairing) => 
            new FoodPairingDto(
                foodPairing.Id,
                foodPairing.TriggerProducts.ToList(),
                foodPairing.SuggestedProducts.ToList());

        /// <inheritdoc />
        public async Task SynchronizeWithMasterConfiguration()
        {
            var restaurant = _operationService.GetHostRestaurant();
            var terminalsGroup = _operationService.GetHostTerminalsGroup();
            var masterConfiguration = await _waiterCloudService
                .GetMasterConfiguration(restaurant.DepartmentId, terminalsGroup.Id)
                .ConfigureAwait(false);

            // With no master configuration in the cloud, the local pairings are left untouched.
            if (masterConfiguration is null)
            {
                _logger.LogInformation("Master configuration not found");
                return;
            }
            
            // The master's pairings are passed whole to the data source in one call.
            await _configurationDataSource
                .SetConfiguration(masterConfiguration.FoodPairings)
                .ConfigureAwait(false);
            
            _logger.LogInformation("Master food-pairings configuration has applied");
        }
    }
}
