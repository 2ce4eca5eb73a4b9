/*
 * Serializable record of three on/off flags for the plugin's marking modes.
 */
namespace AlcoholMarking.Models;

using System;

[Serializable]
internal record AlcoholMarkingPluginConfig(bool IsUseDraughtBeer, bool IsUseCommonMark, bool IsUsePackedBeer);
