/*
 * Describes a property by member name so that data-binding and designer code can read and write it
 * on any object. Dynamic objects are reached through their TryGetMember and TrySetMember with
 * binders built once per descriptor, and other objects through FastMember's ObjectAccessor
 * indexer. Equality and hashing use only the path, so descriptors differing in type or attributes
 * still match.
 */
using System.ComponentModel;
using System.Dynamic;
using FastMember;

namespace DaldeDor.UI.Descriptors.Dynamic;

public class DynamicObjectPropertyDescriptor : PropertyDescriptor
{
    protected readonly string PropertyPath;
    
    private GetMemberBinder GetMemberBinder { get; set; } 
    
    private SetMemberBinder SetMemberBinder { get; set; }

    public DynamicObjectPropertyDescriptor(string propertyPath,Type propertyType, Attribute[] attributes)
        : base(propertyPath,attributes ?? Array.Empty<Attribute>())
    {
        // Both binders are reused by every GetValue and SetValue call on this descriptor.
        GetMemberBinder = new DynamicGetMemberBinder(propertyPath);
        SetMemberBinder = new DynamicSetMemberBinder(propertyPath);
        PropertyPath = propertyPath;
        PropertyType = propertyType;
    }

    public override bool Equals(object obj)
    {
        if (obj is DynamicObjectPropertyDescriptor d)
        {
            // PropertyType is ignored here: "Count" typed int equals "Count" typed string.
            return d.PropertyPath.Equals(PropertyPath);
        }

        return false;
    }
    
    /// <summary>
    /// Typing the component as object lets this descriptor apply to a component of any type.
    /// </summary>
    public override Type ComponentType { get { return typeof(object); } }
    
    public override Type PropertyType { get; }
    
    public override int GetHashCode()
    {
        return PropertyPath.GetHashCode();
    }

    public override bool IsReadOnly { get { return false; } }

    /// <summary>
    /// A dynamic component that lacks the member gives null; any other component is read by member
    /// name through FastMember, as SetValue writes it.
    /// </summary>
    public override object? GetValue(object component)
    {
        if (component is DynamicObject dyn)
        {
            return dyn.TryGetMember(GetMemberBinder, out var result) ? result : null;
        }

        return ObjectAccessor.Create(component)[PropertyPath];
    }

    public override void SetValue(object component, object value)
    {
        if (component is DynamicObject dyn)
        {
            // A refused write throws here instead of being dropped.
            if (!dyn.TrySetMember(SetMemberBinder, value))
                throw new InvalidOperationException($"{PropertyPath} cannot be set on {component.GetType().Name}.");
            return;
        }
        
        ObjectAccessor.Create(component)[PropertyPath] = value;
    }

    public override void ResetValue(object component)
    {
    }

    /// <summary>
    /// Returning false means serializers treat the value as not needing to be persisted.
    /// </summary>
    public override bool ShouldSerializeValue(object component)
    {
        return false;
    }

    public override bool CanResetValue(object component)
    {
        return false;
    }
}
