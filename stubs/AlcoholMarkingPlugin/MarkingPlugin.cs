// Stand-in for the companion alcohol-marking plug-in, which can't be had here: its own serializable
// types, and the external operations GetConfig, GetAllMenuItemProductInfos and GetAllKegTaps that it
// registers with the in-memory POS host, answering with the data it is given, serialized with
// BinaryFormatter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using AlcoholMarkingPlugin.Models;
using Resto.Front.Api.InMemory;

namespace AlcoholMarkingPlugin
{
    public class MarkingPlugin
    {
        public const int ModuleId = 21059501;
        public const string PluginName = "AlcoholMarkingPlugin";

        public AlcoholMarkingPluginConfig Config { get; set; } = new(false, false, false);
        public List<MenuItemProductInfoEntityItem> MenuItemProductInfos { get; } = [];
        public List<TapKegEntityItem> KegTaps { get; } = [];

        public void Register(InMemoryHost host)
        {
            host.RegisterExternalOperation(ModuleId, PluginName, "GetConfig", _ => Serialize(Config));
            host.RegisterExternalOperation(ModuleId, PluginName, "GetAllMenuItemProductInfos", _ => Serialize(MenuItemProductInfos));
            host.RegisterExternalOperation(ModuleId, PluginName, "GetAllKegTaps", _ => Serialize(KegTaps));
        }

        private static byte[] Serialize(object value)
        {
            using var stream = new MemoryStream();
#pragma warning disable SYSLIB0011
            new BinaryFormatter().Serialize(stream, value);
#pragma warning restore SYSLIB0011
            return stream.ToArray();
        }
    }
}

namespace AlcoholMarkingPlugin.Models
{
    [Serializable]
    public record AlcoholMarkingPluginConfig(bool IsUseDraughtBeer, bool IsUseCommonMark, bool IsUsePackedBeer);

    [Serializable]
    public record MenuItemProductInfoEntityItem(Guid MenuItemId, Guid RawProductId, AlcoholProductType AlcoholProductType, bool IsUse, decimal Volume);

    public enum AlcoholProductType
    {
        Beer,
        CommonMark
    }

    [Serializable]
    public record TapKegEntityItem(Guid ProductId, string CommodityMark);
}
