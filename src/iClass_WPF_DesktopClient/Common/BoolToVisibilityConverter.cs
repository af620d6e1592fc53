/*
 * Maps a bool to Visibility for WPF bindings and back: true shows, false collapses, and only
 * Visible converts back to true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MicroCourse.Common
{
    /// <summary>  
    /// Define Value Converter.  bool convert to Visibility
    /// </summary>  
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
            {
                return Visibility.Visible;
            }
            else
            {
                // Collapsed rather than Hidden, so the element takes no layout space when the
                // value is false.
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both Hidden and Collapsed turn into false.
            return ((Visibility)value) == Visibility.Visible;
        }
    }
}
