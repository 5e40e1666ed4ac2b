using FastMember;
using System.Reflection;
namespace DaldeDor.UI.Descriptors.Dynamic;
/// <summary>
/// Represents a <see cref="MemberInfo"/>, either a <see cref="PropertyInfo"/> or <see cref="FieldInfo"/>
/// </summary>
public sealed class Member
{
    /// <summary>
    /// Holds either a FieldInfo or a PropertyInfo; members of any other kind throw in Type, CanRead
    /// and CanWrite.
    /// </summary>
    private readonly MemberInfo _member;
    internal Member(MemberInfo member)
    {
        _member = member;
    }
    /// <summary>
    /// Gets the ordinal (or <c>-1</c> if not applicable) of a member in the given type
    /// </summary>
    public int Ordinal
    {
        get
        {
            // Reads the first OrdinalAttribute's data without creating the attribute; Single()
            // throws unless it was built with exactly one constructor argument.
            var attributeData = _member.CustomAttributes.FirstOrDefault(p => p.AttributeType == typeof(OrdinalAttribute));
            return attributeData == null ? -1 : Convert.ToInt32(attributeData.ConstructorArguments.Single().Value);
        }
    }

    /// <summary>
    /// Gets the name of the member
    /// </summary>
    public string Name
    {
        get { return _member.Name; }
    }


    /// <summary>
    /// Gets the type of the member
    /// </summary>
    public Type Type
    {
        get
        {
            switch (_member)
            {
                case FieldInfo field:
                    return field.FieldType;
                case PropertyInfo prop:
                    return prop.PropertyType;
                default:
                    // Only fields and properties have a value type here; events, methods and other
                    // members throw.
                    throw new NotSupportedException(_member.GetType().Name);
            }
        }
    }

    /// <summary>
    /// Determines whether the attribute given by <c>attributeType</c> is defined on this member.
    /// </summary>
    /// <param name="attributeType"></param>
    public bool IsDefined(Type attributeType)
    {
        // A null attribute type throws ArgumentNullException rather than returning false.
        return attributeType != null
            ? Attribute.IsDefined(_member, attributeType)
            : throw new ArgumentNullException(nameof(attributeType));
    }

    /// <summary>
    /// Gets the specified attribute associated with this member
    /// </summary>
    /// <param name="attributeType">The <see cref="Type"/> of the attribute</param>
    /// <param name="inherit">whether parent types may also be searched</param>
    public Attribute? GetAttribute(Type attributeType, bool inherit)
    {
        return Attribute.GetCustomAttribute(_member, attributeType, inherit);
    }

    /// <summary>
    /// Gets whether the member can be written to
    /// </summary>
    public bool CanWrite
    {
        get
        {
            // Only properties answer this; a field member throws NotSupportedException.
            return _member.MemberType is MemberTypes.Property
                ? ((PropertyInfo)_member).CanWrite
                : throw new NotSupportedException(_member.MemberType.ToString());
        }
    }

    /// <summary>
    /// Gets whether the member can be read
    /// </summary>
    public bool CanRead
    {
        get
        {
            return _member.MemberType is MemberTypes.Property
                ? ((PropertyInfo)_member).CanRead
                : throw new NotSupportedException(_member.MemberType.ToString());
        }
    }
}
