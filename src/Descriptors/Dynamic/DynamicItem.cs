/*
 * Wraps any object so property grids and dynamic code can read and write its members by path
 * string. The constructor takes a path-to-member map from TypeInspector and creates one get/set
 * binder pair per path. When the source is an array, it also maps element keys such as "[1,2]" to
 * index arrays. GetValue and SetValue do all reading and writing, and the string indexer,
 * TryGetMember/TrySetMember and the descriptors built in GetProperties all route through them.
 * Non-primitive members are handed out as wrappers from a static cache keyed by object reference,
 * so a child object keeps one wrapper until Dispose removes it.
 */
using DaldeDor.Reflection;
using FastMember;
using System.ComponentModel;
using System.Dynamic;
using System.Text.Json;
using System.Runtime.CompilerServices;
using DaldeDor.UI.Utilities;
using DaldeDor.UI.Descriptors.Dynamic.Collection;
using CommunityToolkit.Mvvm.Input;
using DaldeDor.UI.Converters;
using System.ComponentModel.DataAnnotations;
using DevExpress.Mvvm.DataAnnotations;

namespace DaldeDor.UI.Descriptors.Dynamic
{
    /// <summary>
    /// Being a DynamicObject lets the same paths work through dynamic member access, and being an
    /// ICustomTypeDescriptor makes grids list the mapped paths instead of the wrapper's own CLR
    /// properties.
    /// </summary>
    [Browsable(true)]
    public class DynamicItem : DynamicObject, ICustomTypeDescriptor, IDisposable
    {
        /// <summary>
        /// Keyed by reference, so each source object has its own wrapper, even when it equals another.
        /// </summary>
        private static readonly Dictionary<object, DynamicItem> _instanceCache = new(ReferenceEqualityComparer.Instance);
        /// <summary>
        /// Shared by all wrappers and filled only by GetTypeConverter.
        /// </summary>
        private static readonly Dictionary<Type, TypeConverterAttribute?> _converterCache = new();

        static DynamicItem()
        {
            // Registers ExpandableObjectConverter for the wrapper type, so a DynamicItem value
            // shown in a grid can be expanded into its own members; GetProperties relies on this
            // when it shows non-primitive members as DynamicItem.
            TypeDescriptor.AddAttributes(typeof(DynamicItem), new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
        }

        /// <summary>
        /// Returns an EnumTypeConverter attribute for enum types and null for every other type;
        /// only enum results are stored, so other types are tested again on each call.
        /// </summary>
        public static TypeConverterAttribute? GetTypeConverter(Type type)
        {
            if (_converterCache.TryGetValue(type, out var converter) == false)
            {
                if (type.IsEnum)
                {
                    converter = new TypeConverterAttribute(typeof(EnumTypeConverter));
                }

                if (converter != null)
                {
                    _converterCache[type] = converter;
                }
            }
            return converter;
        }

        private DynamicItem? _parent;

        public DynamicItem? Parent => _parent;

        public object? Source { get; private set; }
        public string? TypeName => Source?.GetType()?.Name;

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));


        /// <summary>
        /// Reads go through GetValue, so an unknown path or a member holding null gives null rather
        /// than an error.
        /// </summary>
        public object? this[string key]
        {
            get => GetValue(key);

            // SetValue raises PropertyChanged.
            set => SetValue(key, value);
        }

        /// <summary>
        /// Wrappers created here have no parent. A null source has no wrapper, so the result is null.
        /// </summary>
        public static DynamicItem? GetInstance(object? source)
        {
            if (source == null)
                return null;
            // The first request for an object creates the wrapper; later requests for the same
            // reference return that one.
            if (_instanceCache.TryGetValue(source, out var item) == false)
            {
                item = new DynamicItem(source);
                _instanceCache[source] = item;
            }

            return item;
        }

        /// <summary>
        /// One binder pair per path, built by the constructor and reused by the descriptor
        /// callbacks in GetProperties; each binder's name is the path itself.
        /// </summary>
        private readonly Dictionary<string, (GetMemberBinder getter, SetMemberBinder setter)> _binderCache = new();
        /// <summary>
        /// Element keys such as "[1,2]" mapped to the index array handed to Array.GetValue and
        /// Array.SetValue; filled only when the source is an array.
        /// </summary>
        private readonly Dictionary<string, int[]> _indexerCache = new();
        private ObjectAccessor _accessor;
        /// <summary>
        /// Path-to-member data from TypeInspector; its keys decide which names GetValue, SetValue
        /// and the member overrides accept.
        /// </summary>
        private readonly Dictionary<string, TypeInspectionData> propertyMap;

        public DynamicItem(object source, DynamicItem? parent = null)
        {
            _parent = parent;
            Source = source;
            _accessor = ObjectAccessor.Create(source);
            propertyMap = TypeInspector.GetTypePath(source);

            // Every mapped path gets its binder pair; for entries whose TargetType is an array,
            // the element keys of the source array are registered as well.
            foreach (var (path, property) in propertyMap)
            {
                if (property.TargetType.IsArray)
                {
                    if (source is Array array)
                    {
                        var indexes = array.Indices().ToArray();
                        for (int i = 0, j = array.Length; i < j; i++)
                        {
                            var indexer = indexes[i];
                            // An index array {1,2} becomes the key "[1,2]", the form GetValue and
                            // SetValue look up later; a second array entry in the map rewrites the
                            // same keys.
                            var indexerName = $"[{string.Join(',', indexer)}]";
                            _indexerCache[indexerName] = indexer;
                        }
                    }
                }

                _binderCache[path] = (new DynamicGetMemberBinder(path), new DynamicSetMemberBinder(path));
            }


        }

        private object? GetValue(string propertyPath)
        {
            object? value = null;

            if (propertyMap.TryGetValue(propertyPath, out var property))
            {
                // Array entries are read by element key, so the path must be one of the "[i,j]"
                // keys registered by the constructor; a source that is not an array gives null.
                if (property.TargetType.IsArray)
                {
                    if (this.Source is not Array array)
                        return null;
                    var element = array.GetValue(_indexerCache[propertyPath]);
                    // Primitive element types come back as they are; others come back wrapped, or
                    // as null when the element is null.
                    value = property.PropertyType.checkPrimitive() ? element : GetInstance(element);
                }
                else
                {
                    value = _accessor[propertyPath];
                    // A non-primitive member is returned as its wrapper; when the member holds
                    // null there is no wrapper, and the null read above is kept.
                    if (property.isPrimitve == false)
                    {
                        var item = GetInstance(_accessor[propertyPath]);
                        if (item != null)
                        {
                            value = item;
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Raises PropertyChanged even when the path is not in the map. A non-primitive member is
        /// replaced by the value, or by the object it wraps when it is a DynamicItem.
        /// </summary>
        private void SetValue(string propertyPath, object? value)
        {
            if (propertyMap.TryGetValue(propertyPath, out var property))
            {
                if (property.TargetType.IsArray)
                {
                    if (this.Source is not Array array)
                        return;
                    // Writes the element at the indices cached for this key.
                    array.SetValue(value, _indexerCache[propertyPath]);
                }
                else if (property.isPrimitve)
                {
                    _accessor[propertyPath] = value;
                }
                else
                {
                    _accessor[propertyPath] = value is DynamicItem item ? item.Source : value;
                }
            }
            OnPropertyChanged(propertyPath);
        }

        #region [TryGet/TrySet]
        /// <summary>
        /// A member that holds null is found, with a null result; an unknown name is not found.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object? result)
        {
            result = GetValue(binder.Name);
            if (result != null || propertyMap.ContainsKey(binder.Name))
            {
                return true;
            }
            else
            {
                // DynamicObject's base implementation returns false, which reports the name as
                // missing to dynamic callers.
                return base.TryGetMember(binder, out result);
            }
        }

        /// <summary>
        /// True when the member is in the map, so the write happened.
        /// </summary>
        public override bool TrySetMember(SetMemberBinder binder, object? value)
        {
            SetValue(binder.Name, value);
            return propertyMap.ContainsKey(binder.Name);
        }
        #endregion

        #region [Mapping]

        public PropertyDescriptorCollection GetProperties() => GetProperties(null);
        /// <summary>
        /// Builds one descriptor per mapped member inside the callback given to
        /// DynamicPropertyCache.Get for this source, and Dispose releases that entry. Each
        /// descriptor reads and writes through TryGetMember/TrySetMember on the component it
        /// receives, using this wrapper's cached binders.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[]? attributes)
        {
            return new PropertyDescriptorCollection(DynamicPropertyCache.Get(this.Source!, manager =>
             {
                 foreach (var property in propertyMap.Values)
                 {
                     // Each descriptor starts from its own copy of the caller's filter attributes
                     // and then gets its own additions.
                     List<Attribute> attributeList = new(attributes ?? Array.Empty<Attribute>());
                     var propertyType = property.PropertyType;


                     if (property.PropertyType.IsArray)
                     {
                         // A char[] is edited as a whole with a dedicated template. Other arrays
                         // are shown as MultiDimensionalArray, with their size in the description.
                         if (property.PropertyType == typeof(char[]))
                         {
                             attributeList.Add(new PropertyGridEditorAttribute()
                             {
                                 TemplateKey = "CharArrayEditTemplate"
                             });
                         }
                         else
                         {
                             attributeList.Add(new DisplayAttribute()
                             {
                                 Description = "Array Length : " + ((Array?)_accessor[property.PropertyPath])?.ToStringArraySize(),
                             });
                             propertyType = typeof(MultiDimensionalArray);
                         }
                     }
                     else if (property.isPrimitve == false)
                     {
                         // Shown as DynamicItem so the grid can expand it through the converter
                         // registered in the static constructor.
                         propertyType = typeof(DynamicItem);
                     }

                     if (property.PropertyType.IsEnum)
                     {
                         // Non-null here, since GetTypeConverter returns a converter for every
                         // enum type.
                         attributeList.Add(GetTypeConverter(property.PropertyType)!);
                     }

                     var descriptor = new ProxyDescriptor(DynamicPropertyManager.CreateProperty<DynamicObject>(
                         property.PropertyPath,
                         propertyType,
                         component =>
                         {
                             if (component == null)
                                 return null;

                             // DynamicObject에서 값을 가져옴
                             if (component.TryGetMember(_binderCache[property.PropertyPath].getter, out var value))
                             {
                                 // 배열이면 MultiDimensionalArray 객체로 변환
                                 if (value is Array array && array.GetType() != typeof(char[]))
                                 {
                                     return MultiDimensionalArray.GetInstance(array);
                                 }
                                 else
                                     return value;
                             }
                             return null;
                         },
                         (component, value) =>
                         {
                             component?.TrySetMember(_binderCache[property.PropertyPath].setter, value);
                         },
                                 attributeList.ToArray()
                             ));

                     manager.Properties.Add(descriptor);
                 }
             }).Properties.ToArray());

        }

        /// <summary>
        /// For a dotted name such as "Settings.Port", returns the wrapper of the Settings member,
        /// using only the text before the first dot. An undotted name, a null descriptor or a
        /// Settings member holding null all give this wrapper.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor? pd)
        {
            if (pd == null)
                return this;

            var name = pd.Name;
            var index = name.IndexOf('.');

            if (index == -1)
            {
                return this;
            }
            var parentPath = name.Substring(0, index);

            var parent = GetInstance(_accessor[parentPath]);

            return parent ?? (this);
        }

        /// <summary>
        /// No class-level attributes are reported for the wrapper.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return new AttributeCollection(Array.Empty<Attribute>());
        }
        #endregion

        #region [TypeDesc_Functions]
        /// <summary>
        /// Passing true tells TypeDescriptor to skip custom type descriptors, so these calls do not
        /// re-enter this class's own ICustomTypeDescriptor methods.
        /// </summary>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string? GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor? GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor? GetDefaultProperty()
        {
            // No member is reported as the default property.
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true)!;
        }

        public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(this, true);

        public EventDescriptorCollection GetEvents(Attribute[]? attributes) => TypeDescriptor.GetEvents(this, attributes, true);
        #endregion

        public override string ToString()
        {
            return Source!.GetType().Name;
        }

        #region [Serialize]
        /// <summary>
        /// Source is passed as object, so System.Text.Json writes the members of its runtime type.
        /// </summary>
        public string Save(JsonSerializerOptions? options = null)
        {
            return JsonSerializer.Serialize(Source, options);
        }
        /// <summary>
        /// Deserializes into the runtime type of the current source and replaces Source with the
        /// new object, which later reads and writes through this item reach.
        /// </summary>
        public void Load(string value)
        {
            // Only the accessor is rebuilt. The path map, binders and element keys stay as they
            // were built for the previous object of the same type, and the instance cache still
            // lists this wrapper under the previous object.
            this.Source = JsonSerializer.Deserialize(value, Source!.GetType());
            _accessor = ObjectAccessor.Create(Source!);
        }

        #endregion

        public void Dispose()
        {
            // Releases the descriptors cached for this source, and the source's wrapper when it is this one.
            DynamicPropertyCache.Release(Source!);
            // The reference check matters because the constructor is public: a wrapper made with
            // new is not in the cache, and disposing it must not remove the cached wrapper of the
            // same source.
            if (_instanceCache.TryGetValue(Source!, out var item) && item == this)
                _instanceCache.Remove(Source!);
        }
    }
}
