using System;

namespace Waiter.Shared.Domain;

/// <summary>
/// A wallet of a guest as the loyalty POS server returns it.
/// </summary>
public record ClientWallet(Guid Id, string Name, decimal Balance);
