/*
 * Ties one DynamicTypeDescriptionProvider to TypeDescriptor, either for a whole type or for a
 * single object. Callers add descriptors to Properties, which is the provider's own list, so they
 * appear in that target's property list. Dispose removes the registration with the same key it was
 * added under, type or object. The static CreateProperty overloads only build descriptors and do
 * not add them to any manager.
 */
using System.ComponentModel;

namespace DaldeDor.UI.Descriptors.Dynamic;

public class DynamicPropertyManager : IDisposable
{
    private readonly DynamicTypeDescriptionProvider? _provider = null;
    
    private readonly Type? _targetType = null;
    
    private readonly object? _target = null;
    
    public DynamicPropertyManager(Type type)
    {
        _targetType = type;
        _provider = new DynamicTypeDescriptionProvider(_targetType);
        TypeDescriptor.AddProvider(_provider, _targetType);
    }

    public DynamicPropertyManager(object target)
    {
        if (target is null)
        {
            // With a null target all fields stay null: Properties then hands out a new empty list
            // on each call, so items added to it are lost, and Dispose does nothing.
            return;
        }

        _target = target;
        _targetType = _target.GetType();
        _provider = new DynamicTypeDescriptionProvider(_targetType);
        TypeDescriptor.AddProvider(_provider, target);
    }

    public IList<PropertyDescriptor> Properties
    {
        get { return _provider?.Properties ?? new List<PropertyDescriptor>(); }
    }

    public void Dispose()
    {
        if (_provider is not null && _targetType is not null)
        {
            // A null _target means the Type constructor was used, so the provider was registered
            // for the type.
            if (_target is null)
            {
                TypeDescriptor.RemoveProvider(_provider, _targetType);
            }
            else
            {
                TypeDescriptor.RemoveProvider(_provider, _target);
            }
        }
    }

    public static DynamicPropertyDescriptor CreateProperty<TTargetType, TPropertyType>(string displayName, Func<TTargetType, TPropertyType>? getter, Action<TTargetType, TPropertyType>? setter, params Attribute[] attributes)
    {
        return new DynamicPropertyDescriptor<TTargetType, TPropertyType>(displayName, getter, setter,attributes);
    }
    
    public static DynamicPropertyDescriptor CreateProperty<TTargetType>(string displayName,Type propertyType, Func<TTargetType, object>? getter, Action<TTargetType, object>? setter, params Attribute[] attributes)
    {
        return new DynamicPropertyDescriptor<TTargetType>(displayName, propertyType, getter, setter,attributes);
    }
    
    public static DynamicPropertyDescriptor CreateProperty(string displayName,Type targetType,Type propertyType, Func<object, object>? getter, Action<object, object>? setter, params Attribute[] attributes)
    {
        return new DynamicPropertyDescriptor(displayName, targetType, propertyType, getter, setter,attributes);
    }
    
    /// <summary>
    /// Getter-only overload: it passes null as the setter.
    /// </summary>
    public static DynamicPropertyDescriptor CreateProperty<TTargetType, TPropertyType>(string displayName, Func<TTargetType, TPropertyType> getHandler, params Attribute[] attributes)
    {
        return new DynamicPropertyDescriptor<TTargetType, TPropertyType>(displayName,getHandler,null,attributes);
    }
}
