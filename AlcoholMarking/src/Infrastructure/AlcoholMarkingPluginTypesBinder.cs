/*
 * Maps the type names in the companion plugin's BinaryFormatter replies onto the same-named models
 * in this assembly, so ExecuteExternalOperation can cast them to local types.
 */
using System;
using System.Runtime.Serialization;
using AlcoholMarking.Models;

namespace AlcoholMarking.Infrastructure;

/// <summary>
/// Binds the companion plugin's types, also as generic arguments, to the models of the same names
/// here.
/// </summary>
internal class AlcoholMarkingPluginTypesBinder : SerializationBinder
{
    private const string PluginAssembly = "AlcoholMarkingPlugin";
    private const string PluginNamespace = "AlcoholMarkingPlugin.Models.";

    private static readonly string ModelsAssembly = typeof(AlcoholMarkingPluginConfig).Assembly.GetName().Name!;
    private static readonly string ModelsNamespace = typeof(AlcoholMarkingPluginConfig).Namespace + ".";

    public override Type? BindToType(string assemblyName, string typeName)
    {
        // Both replaces run over the whole name, so plugin types inside generic arguments, such as
        // a List of TapKegEntityItem, are rewritten too.
        var name = typeName.Replace(PluginNamespace, ModelsNamespace).Replace(PluginAssembly + ",", ModelsAssembly + ",");
        // Other assemblies, such as the one that holds List, stay unchanged.
        var assembly = assemblyName.StartsWith(PluginAssembly + ",") ? ModelsAssembly : assemblyName;
        return Type.GetType($"{name}, {assembly}");
    }
}
