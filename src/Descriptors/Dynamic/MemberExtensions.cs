using System.Reflection;
namespace DaldeDor.UI.Descriptors.Dynamic;
public static class MemberExtensions
{
    /// <summary>
    /// Gets all properties from a type combined with all properties from interfaces that it
    /// implements (because System.Type only returns properties from an interface it
    /// directly inherits)
    /// </summary>
    public static IEnumerable<PropertyInfo> GetTypeAndInterfaceProperties(
        this Type type,
        BindingFlags flags)
    {
        // For an interface, its own properties come first, then those of every interface from
        // GetInterfaces; a property re-declared down that chain can therefore appear more than
        // once.
        return type.IsInterface
            ? new[] { type }.Concat(type.GetInterfaces()).SelectMany(i => i.GetProperties(flags))
            : type.GetProperties(flags);
    }

    /// <summary>
    /// Get the public members of a type. This will include fields
    /// and properties.
    /// </summary>
    public static MemberInfo[] GetPropertyMembers(this Type type, BindingFlags flags)
    {
        // Fields come before properties in the returned array.
        return type.GetFields(flags).Concat(
            type.GetTypeAndInterfaceProperties(flags).Cast<MemberInfo>()).ToArray();
    }

    /// <summary>
    /// Set the value of a field or property
    /// </summary>
    public static void SetValue(this MemberInfo member, object obj, object value)
    {
        // Members that are neither a property nor a field are ignored without error.
        if (member is PropertyInfo property)
        {
            property.SetValue(obj, value);
        }
        if (member is FieldInfo field)
        {
            field.SetValue(obj, value);
        }
    }

    /// <summary>
    /// Gets the value of a field or property
    /// </summary>
    public static object GetValue(this MemberInfo member, object source)
    {
        if (member is PropertyInfo property)
        {
            return property.GetValue(source, null);
        }
        else if (member is FieldInfo field)
        {
            return field.GetValue(source);
        }
        // Unlike SetValue, any other member kind throws here.
        throw new Exception("Property must be of type FieldInfo or PropertyInfo");
    }

    /// <summary>
    /// Return the type of the field or property
    /// </summary>
    public static Type GetActualType(this MemberInfo member)
    {
        return member.MemberType switch
        {
            MemberTypes.Field => ((FieldInfo)member).FieldType,
            MemberTypes.Property => ((PropertyInfo)member).PropertyType,
            _ => throw new ArgumentException("member must be of type FieldInfo or PropertyInfo"),
        };
    }
}
