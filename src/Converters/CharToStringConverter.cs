/*
 * Converts between a char array and a string for WPF bindings, returning the instance itself as a
 * XAML markup extension. Convert remembers the last array's length so that ConvertBack can cut
 * edited text back to that size.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
namespace DaldeDor.UI.Converters;
public class CharToStringConverter : MarkupExtension, IValueConverter
{
    private int CharLength;
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is char[] chars)
        {
            // Only char-array input updates the stored length; string input leaves it unchanged.
            CharLength = chars.Length;
            return new string(chars);
        }
        else if (value is string text)
        {
            return text;
        }
        return "";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string result)
        {
            // Truncates to the stored length. After converting a 4-char array, "abcdef" comes back
            // as a, b, c, d. Before any array conversion the length is 0, so the result is empty.
            return result[..Math.Min(result.Length, CharLength)].ToArray();
        }
        return null;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
