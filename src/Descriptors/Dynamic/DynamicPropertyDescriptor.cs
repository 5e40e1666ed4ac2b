/*
 * Property descriptor that reads and writes a member through delegates instead of reflection, so
 * property grids can show members reachable only by name. The non-generic class holds object-typed
 * delegates. The generic subclasses take typed delegates and pass the base constructor wrappers
 * that cast the component, and the value, before calling them. Descriptors compare and hash by
 * name alone.
 */
using FastMember;
using System.ComponentModel;
using System.Dynamic;

namespace DaldeDor.UI.Descriptors.Dynamic
{

    public class DynamicPropertyDescriptor : PropertyDescriptor
    {
        protected readonly string PropertyName;
        /// <summary>
        /// One slot per descriptor, filled by each SetValue with the value read just before the
        /// write. ResetValue writes it back, and CanResetValue is true only while it is non-null.
        /// </summary>
        protected object? _oldValue;
        protected Type TargetType { get; }

        protected virtual Func<object, object?>? Getter { get; }
        protected virtual Action<object, object?>? Setter { get; }

        public DynamicPropertyDescriptor(string propertyName,
            Type targetType,
            Type propertyType,
            Func<object, object?> getter,
            Action<object, object?>? setter,
            Attribute[]? attributes) : base(propertyName, attributes ?? Array.Empty<Attribute>())
        {
            PropertyName = propertyName;
            TargetType = targetType;
            PropertyType = propertyType;
            Getter = getter;
            Setter = setter;
        }

        public override bool Equals(object? obj)
        {
            if (obj is DynamicPropertyDescriptor descriptor)
                return descriptor.PropertyName.Equals(this.PropertyName);
            return false;
        }

        public override Type ComponentType => TargetType;

        public override Type PropertyType { get; }

        public override int GetHashCode()
        {
            return PropertyName.GetHashCode();
        }
        public override bool CanResetValue(object component) => _oldValue != null;

        /// <summary>
        /// A descriptor built without a setter is read-only.
        /// </summary>
        public override bool IsReadOnly => (Setter == null);

        public override object? GetValue(object? component) => Getter!.Invoke(component!);

        public override void SetValue(object? component, object? value)
        {
            this._oldValue = GetValue(component);
            Setter?.Invoke(component!, value);
        }

        public override void ResetValue(object component) => SetValue(component, this._oldValue);

        /// <summary>
        /// Always false, so no value is reported as needing to be persisted.
        /// </summary>
        public override bool ShouldSerializeValue(object? component) => false;
    }

    public class DynamicPropertyDescriptor<TTarget, TProperty> : DynamicPropertyDescriptor
    {
        /// <summary>
        /// These hide the base delegates; the base GetValue and SetValue use the casting wrappers
        /// passed to the base constructor, not these fields.
        /// </summary>
        protected new Func<TTarget, TProperty>? Getter;
        protected new Action<TTarget, TProperty?>? Setter;

        public DynamicPropertyDescriptor(
            string propertyName,
            Func<TTarget, TProperty> getter,
            Action<TTarget, TProperty?>? setter,
            Attribute[]? attributes) : base(propertyName, typeof(TTarget), typeof(TProperty),
                component => getter((TTarget)component),
                setter == null ? null : (component, value) => setter((TTarget)component, (TProperty)value!),
                attributes
            )
        {
            this.Setter = setter;
            this.Getter = getter;
        }
    }

    public class DynamicPropertyDescriptor<TTarget> : DynamicPropertyDescriptor
    {
        protected new Func<TTarget, object?>? Getter;
        protected new Action<TTarget, object?>? Setter;

        public DynamicPropertyDescriptor(
            string propertyName,
            Type propertyType,
            Func<TTarget, object?> getter,
            Action<TTarget, object?>? setter,
            Attribute[]? attributes) : base(propertyName, typeof(TTarget), propertyType,
                component => getter((TTarget)component),
                setter == null ? null : (component, value) => setter((TTarget)component, value),
                attributes
            )
        {
            this.Setter = setter;
            this.Getter = getter;
        }
    }
}
