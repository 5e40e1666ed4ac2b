/*
 * Binding converter that renders any value's text in upper or lower case according to TargetCase.
 * Conversion back returns the edited value unchanged.
 */
using MVVMToolKit.Hosting.Extensions;
using System.Globalization;
namespace DaldeDor.UI.Converters;
public class StringCaseConverter : MarkupConverterExtension<StringCaseConverter>
{
    public StringCase TargetCase
    {
        get;
        set;
    }
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null value becomes an empty string before casing.
        var text = value?.ToString() ?? string.Empty;
        // Only Upper gives upper case; every other TargetCase value lowercases. Both use the
        // current culture, not the culture argument.
        return TargetCase switch
        {
            StringCase.Upper => text.ToUpper(),
            _ => text.ToLower(),
        };
    }

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
public enum StringCase
{
    Upper,
    Lower
}
