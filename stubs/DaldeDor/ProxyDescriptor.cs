// Stand-in for the simulator's DaldeDor.Reflection package: a descriptor that keeps the name and
// attributes of the one it wraps and hands every get, set and reset to it.
using System.ComponentModel;

namespace DaldeDor.Reflection;

public class ProxyDescriptor(PropertyDescriptor inner) : PropertyDescriptor(inner)
{
    public override Type ComponentType => inner.ComponentType;
    public override bool IsReadOnly => inner.IsReadOnly;
    public override Type PropertyType => inner.PropertyType;
    public override object? GetValue(object? component) => inner.GetValue(component);
    public override void SetValue(object? component, object? value) => inner.SetValue(component, value);
    public override bool CanResetValue(object component) => inner.CanResetValue(component);
    public override void ResetValue(object component) => inner.ResetValue(component);
    public override bool ShouldSerializeValue(object component) => inner.ShouldSerializeValue(component);
}
