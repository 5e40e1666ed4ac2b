/*
 * Presents the elements of an Array as individual properties through ICustomTypeDescriptor, so a
 * property grid can expand and edit them. One descriptor is built per index tuple, named like
 * "[1,2]". Because GetPropertyOwner returns the wrapped array, each descriptor receives that array
 * as its instance. Elements of a type that checkPrimitive rejects are handed out wrapped by
 * DynamicItem.GetInstance. GetInstance reuses one wrapper per array object.
 */
using DaldeDor.UI.Utilities;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
namespace DaldeDor.UI.Descriptors.Dynamic.Collection;
[TypeConverter(typeof(ExpandableObjectConverter))]
public class MultiDimensionalArray : ICustomTypeDescriptor
{
    /// <summary>
    /// Keyed by array reference, since Array does not override equality. Two arrays with equal
    /// contents therefore get separate wrappers, and nothing here removes entries.
    /// </summary>
    private static readonly Dictionary<Array, MultiDimensionalArray> _instanceCache = new();
    /// <summary>
    /// caching all instance
    /// </summary>
    public static MultiDimensionalArray GetInstance(Array source)
    {
        if (!_instanceCache.TryGetValue(source, out var sourceResult))
        {
            sourceResult = new MultiDimensionalArray(source);
            _instanceCache[source] = sourceResult;
        }

        return sourceResult;
    }

    private readonly Array _source;

    private readonly int[] _maxIndices;

    public MultiDimensionalArray(Array array)
    {
        _source = array;
        // Used only by ToString. A 3x4 array shows "Array Length : 3*4". Ranks above 4 give an
        // empty list, showing just "Array Length : ".
        _maxIndices = array.Rank switch
        {
            1 => (new int[] { _source.GetLength(0) }),
            2 => (new int[] { array.GetLength(0), array.GetLength(1) }),
            3 => (new int[] { array.GetLength(0), array.GetLength(1), array.GetLength(2) }),
            4 => (new int[]
            {
                array.GetLength(0), array.GetLength(1),
                array.GetLength(2), array.GetLength(3)
            }),
            _ => Array.Empty<int>(),
        };
        // The descriptor set is built once here. This stays valid because an array's lengths
        // cannot change after creation.
        var indices = _source.Indices().ToArray();
        var count = indices.Length;
        var arrayType = _source.GetType();
        var elementType = arrayType.GetElementType();
        var descriptors = new PropertyDescriptor[count];
        for (var i = 0; i < count; i++)
        {
            // The element type is non-null because the type comes from an actual array instance.
            descriptors[i] = new MultiDimensionArrayDescriptor(arrayType, elementType!, indices[i]);
        }
        properties = new PropertyDescriptorCollection(descriptors);
    }

    public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(this, true);

    public string GetClassName() => TypeDescriptor.GetClassName(this, true);

    public string GetComponentName() => TypeDescriptor.GetComponentName(this, true);

    public TypeConverter GetConverter() => TypeDescriptor.GetConverter(this, true);

    public EventDescriptor GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

    public PropertyDescriptor? GetDefaultProperty() => null;

    public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);

    public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(this, true);

    public EventDescriptorCollection GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);

    public PropertyDescriptorCollection GetProperties() => GetProperties(null);

    /// <summary>
    /// The attribute filter is ignored; the same prebuilt collection is returned every time.
    /// </summary>
    public PropertyDescriptorCollection GetProperties(Attribute[]? attributes) => properties;

    /// <summary>
    /// The array itself is the owner for every descriptor, which matches the `instance is Array`
    /// checks in GetValue and SetValue.
    /// </summary>
    public object GetPropertyOwner(PropertyDescriptor? pd) => _source;

    public override string ToString()
    {
        return "Array Length : " + string.Join('*', _maxIndices);
    }

    private sealed class MultiDimensionArrayDescriptor : PropertyDescriptor
    {
        private readonly int[] _indices;

        /// <summary>
        /// The name is the index tuple in brackets; indices {1,2} give "[1,2]".
        /// </summary>
        public MultiDimensionArrayDescriptor(Type arrayType, Type elementType, int[] indices, params Attribute[] attributes)
            : base("[" + string.Join(',', indices) + "]", attributes)
        {
            _indices = indices;
            ComponentType = arrayType;
            PropertyType = elementType;
        }

        public override object GetValue(object? instance)
        {
            object? value = null;
            if (instance is Array array)
            {
                value = array.GetValue(_indices);
            }
            // Primitive element types, as judged by checkPrimitive, are returned raw. Any other
            // element, including a null one, goes through DynamicItem.GetInstance so the grid can
            // expand it.
            return PropertyType!.checkPrimitive() ? value : DynamicItem.GetInstance(value);
        }

        public override void SetValue(object? instance, object? value)
        {
            if (instance is Array array)
            {
                array.SetValue(value, _indices);
            }
            // The change notification is raised even when the instance is not an array and nothing
            // was written.
            OnValueChanged(instance, EventArgs.Empty);
        }

        public override Type ComponentType
        {
            get;
        }

        public override bool IsReadOnly
        {
            // Read-only only when the attributes contain ReadOnly(true). The wrapper passes no
            // attributes, so its descriptors are writable.
            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicParameterlessConstructor | DynamicallyAccessedMemberTypes.PublicFields,
                typeof(ReadOnlyAttribute))]
            [UnconditionalSuppressMessage("ReflectionAnalysis", "IL2026:RequiresUnreferencedCode",
                Justification = "The DynamicDependency ensures the correct members are preserved.")]
            get => Attributes.Contains(ReadOnlyAttribute.Yes);
        }

        public override Type PropertyType
        {
            get;
        }

        public override bool CanResetValue(object component)
        {
            var attribute = (DefaultValueAttribute)Attributes[typeof(DefaultValueAttribute)]!;
            // True only when a DefaultValueAttribute is present and its value equals the current
            // element, as returned by GetValue.
            return attribute != null && attribute.Value!.Equals(GetValue(component));
        }

        public override void ResetValue(object component)
        {
            var attribute = (DefaultValueAttribute)Attributes[typeof(DefaultValueAttribute)]!;

            if (attribute != null)
            {
                SetValue(component, attribute.Value);
            }
        }

        /// <summary>
        /// Element values are never marked for serialization.
        /// </summary>
        public override bool ShouldSerializeValue(object component) => false;

        public override string ToString()
        {
            // Prints this element's index tuple joined by '*'; the "[1,2]" descriptor shows "Array
            // Length : 1*2".
            return "Array Length : " + string.Join('*', _indices);
        }
    }
    /// <summary>
    /// Assigned once in the constructor and shared by both GetProperties overloads.
    /// </summary>
    private readonly PropertyDescriptorCollection properties;
}
