/*
 * Layers extra property descriptors on top of whatever provider was registered for a type. Each
 * type descriptor it hands out lists the base properties first, then those in Properties, read at
 * the time of the call. So descriptors added after registration still show up.
 */
using System.ComponentModel;
using Exception = System.Exception;

namespace DaldeDor.UI.Descriptors.Dynamic;

public class DynamicTypeDescriptionProvider : TypeDescriptionProvider
{
    private readonly TypeDescriptionProvider _provider;
    
    private readonly List<PropertyDescriptor> _properties = [];
    
    public DynamicTypeDescriptionProvider(Type type)
    {
        // This runs before DynamicPropertyManager registers this provider, so the captured
        // provider is the earlier one, not this one.
        _provider = TypeDescriptor.GetProvider(type);
    }

    public IList<PropertyDescriptor> Properties
    {
        get { return _properties; }
    }

    public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object? instance)
    {
        var descriptor = _provider.GetTypeDescriptor(objectType, instance);
        return new DynamicCustomTypeDescriptor(this, descriptor);
    }

    private class DynamicCustomTypeDescriptor : CustomTypeDescriptor
    {
        private readonly DynamicTypeDescriptionProvider _provider;
        public DynamicCustomTypeDescriptor(DynamicTypeDescriptionProvider provider, ICustomTypeDescriptor descriptor) : base(descriptor) { _provider = provider; }
        public override PropertyDescriptorCollection GetProperties()
        { return GetProperties(null); }
        public override PropertyDescriptorCollection GetProperties(Attribute[]? attributes)
        {
             var propertyInfos = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor p in base.GetProperties(attributes))
            {
                propertyInfos.Add(p);
            }

            // Added properties are not filtered by the attributes argument; all of them are always
            // appended.
            foreach (var p in _provider.Properties)
            {
                propertyInfos.Add(p);
            }
            return propertyInfos;
        }
    }
}
