/*
 * Holds the log and serialize services passed to the constructor, plus a map of further services
 * keyed by the generic type argument; adding a second service under the same type throws.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using JetBrains.Annotations;

public class Services
{
    public ILogService mLogService;
    public ISerializeService mSerializeService;
    private readonly Dictionary<Type, object> mServiceMap = new Dictionary<Type, object>();
    public Services(ILogService logService,
        ISerializeService serializeService
        )
    {
        mLogService = logService;
        mSerializeService = serializeService;
    }

    public void AddService<T>(T service)
    {
        mServiceMap.Add(typeof(T), service);
    }
}
