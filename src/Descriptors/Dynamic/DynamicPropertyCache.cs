/*
 * Keeps static registries of DynamicPropertyManager objects, one per Type and one per object
 * instance. Get creates and registers a manager under a lock on first request and returns the same
 * one afterwards. Release removes it and disposes it, which takes its description provider off
 * TypeDescriptor.
 */
using System.Collections.Concurrent;

namespace DaldeDor.UI.Descriptors.Dynamic;

public class DynamicPropertyCache
{
    private static readonly ConcurrentDictionary<Type, DynamicPropertyManager> TypeCache = new ConcurrentDictionary<Type, DynamicPropertyManager>();
    
    /// <summary>
    /// Instances are keyed by reference, so two equal but separate objects get separate managers.
    /// </summary>
    private static readonly ConcurrentDictionary<object, DynamicPropertyManager> InstanceCache = new ConcurrentDictionary<object, DynamicPropertyManager>(ReferenceEqualityComparer.Instance);

    public static DynamicPropertyManager Get(Type type)
    {
        // One caller at a time creates, so no second manager is registered and lost.
        lock (TypeCache)
        {
            if (!TypeCache.TryGetValue(type, out var manager))
            {
                manager = new DynamicPropertyManager(type);
                TypeCache.TryAdd(type, manager);
            }
            return manager;
        }
    }
    
    public static bool Release(Type type)
    {
        if (TypeCache.TryRemove(type,out var manager))
        {
            manager.Dispose();
            return true;
        }
        return false;
    }
    
    public static DynamicPropertyManager Get(object instance,Action<DynamicPropertyManager> initialize)
    {
        // initialize runs only when the manager is first made; later calls ignore their delegate.
        lock (InstanceCache)
        {
            if (!InstanceCache.TryGetValue(instance, out var manager))
            {
                manager = new DynamicPropertyManager(instance);
                InstanceCache.TryAdd(instance, manager);
                initialize.Invoke(manager);
            }
            return manager;
        }
    }
    
    public static bool Release(object instance)
    {
        if (InstanceCache.TryRemove(instance,out var manager))
        {
            manager.Dispose();
            return true;
        }
        return false;
    }
}
