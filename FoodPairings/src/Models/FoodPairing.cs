using System;
using System.Collections.Generic;

namespace FoodPairings.Models;

/// <summary>
///     Сущность конфигурации подбора блюд
/// </summary>
/// <param name="id">Идентификатор мероприятия</param>
/// <param name="triggerProducts">Блюда-Триггеры</param>
/// <param name="suggestedProducts">Блюда-рекомендации</param>
public record FoodPairing(Guid Id,
                          IReadOnlyList<Guid> TriggerProducts,
                          IReadOnlyList<Guid> SuggestedProducts);
