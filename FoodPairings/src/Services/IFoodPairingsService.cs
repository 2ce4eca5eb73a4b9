using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Waiter.Shared.Network.DTO.FoodPairings;

namespace FoodPairings.Services
{
    /// <summary>
    ///     Сервис правил подбора блюд
    /// </summary>
    public interface IFoodPairingsService
    {
        Task<IReadOnlyList<FoodPairingDto>?> GetFoodPairings();
        Task<FoodPairingDto> CreateFoodPairing(FoodPairingRequestDto requestDto);
        Task<bool> UpdateFoodPairing(Guid id, FoodPairingRequestDto requestDto);
        Task<bool> DeleteFoodPairing(Guid id);
        /// <summary>
        ///     Заменяет локальные правила мастер-конфигурацией облака, если она есть
        /// </summary>
        Task SynchronizeWithMasterConfiguration();
    }
}
