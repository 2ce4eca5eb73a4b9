/*
 * Base for per-order storage. Get returns the stored value, or the caller's default when the
 * lookup yields null, and Save writes under the same key. Both go through the one operation
 * service given at construction.
 */
using System;
using AlcoholMarking.Extensions;
using AlcoholMarking.Infrastructure;
using Resto.Front.Api;

namespace AlcoholMarking.Repositories;

/// <summary>
/// Each subclass keeps one T per order under its own ExternalDataKey.
/// </summary>
public abstract class ExternalDataRepository<T>
{
    protected abstract string ExternalDataKey { get; }

    private readonly IOperationService operationService;

    protected ExternalDataRepository(IOperationService operationService)
    {
        this.operationService = operationService;
    }

    protected T Get(Guid orderId, T defaultValue)
    {
        return operationService.GetExternalData<T>(orderId, ExternalDataKey) ?? defaultValue;
    }

    protected void Save(T data, Guid orderId)
    {
        operationService.SaveExternalData(orderId, ExternalDataKey, data);
    }
}
