/*
 * Exposes the companion alcohol-marking plugin's settings: its configuration and the marking
 * settings of all menu items.
 */
using System.Collections.Generic;
using AlcoholMarking.Models;

namespace AlcoholMarking.Repositories.AlcoholMarkingPlugin;

internal interface IAlcoholMarkingPluginRepository
{
    AlcoholMarkingPluginConfig GetAlcoholMarkingPluginConfig();
    IReadOnlyList<MenuItemProductInfoEntityItem> GetAllMenuItemProductInfos();
}
