using System;

namespace WaiterServer.Shared;

/// <summary>
/// The name under which a setting is written to the log.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class NameInLogAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}
