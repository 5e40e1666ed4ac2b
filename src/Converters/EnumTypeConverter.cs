/*
 * Displays enum values through their DescriptionAttribute text and parses that text back into enum
 * values. ConvertTo uses the description when the value's field has one. Otherwise it writes the
 * name followed by the underlying number. ConvertFrom first matches descriptions against the
 * fields, then falls back to ordinary enum parsing. Both directions accept only string as the
 * other type.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace DaldeDor.UI.Converters;
/// <summary>
/// EnumにDescriptionAttributeを追加して UI表示の時 Descriptionへ変換する
/// </summary>
public class EnumTypeConverter : EnumConverter
{
    public EnumTypeConverter(Type enumType) : base(enumType)
    {
    }

    /// <summary>
    /// 指定した型への変換をサポートしているかを判断し
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
    {
        // Only string is supported as a target; every other type is reported as unsupported.
        return destinationType == typeof(string);
    }

    /// <summary>
    /// 指定したオブジェクトを、指定した型に変換します。
    /// </summary>
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
    {
        if (value == null) return base.ConvertTo(context, culture, value, destinationType);
        
        // GetName returns null for a value with no single matching named member, such as an
        // undefined number, so that case skips the description lookup.
        if (Enum.GetName(EnumType, value) is string name && EnumType.GetField(name) is FieldInfo fi)
            if (Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute)) is DescriptionAttribute attr)
                return attr.Description;

        // Fallback text is the enum text plus the numeric value. For example, Red with underlying
        // value 2 and no description gives "Red(2)".
        return $"{value}({Convert.ChangeType(value, Enum.GetUnderlyingType(EnumType))})";
    }

    /// <summary>
    /// 指定した型のオブジェクトを、列挙型の値へ変換できるかを判断します。
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
    {
        return sourceType == typeof(string);
    }

    /// <summary>
    /// 指定した値を列挙型の値へ変換します。
    /// </summary>
    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
    {
        object? result = null;
        if (value is string v)
        {
            foreach (var fi in EnumType.GetFields())
            {
                // The match is an exact string comparison against each field's description. The
                // field name, not the description, is then parsed into the value.
                if (Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute)) is DescriptionAttribute attr &&
                    v == attr.Description &&
                    Enum.TryParse(EnumType, fi.Name, out result))
                {
                    return result;
                }
            }
            // With no description match, the text is parsed as an enum name or number, and
            // whatever TryParse leaves in result is returned.
            Enum.TryParse(EnumType, v, out result);
            return result;
        }

        // Non-string input yields null.
        return result;
    }
}
