/*
 * WPF binding converter that shows an element only when the bound string has visible text. Null,
 * empty or whitespace-only strings collapse it, and any non-string value throws.
 */
using Localization;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TELRAVIO.ScenarioCloud.Converters
{
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null passes this check and is then treated as empty.
            if (value != null && !(value is string))
            {
                throw new ArgumentException(StringTable.GetText192());
            }

            string stringValue = value as string;

            // Example: "  " gives Collapsed, while "a" gives Visible.
            return string.IsNullOrEmpty(stringValue) || string.IsNullOrWhiteSpace(stringValue)
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Works one way only; binding back throws.
            throw new NotSupportedException();
        }
    }
}
