/*
 * Gives alternating row backgrounds in WPF bindings: odd integers get a light grey brush, and
 * everything else, including null, gets white. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace MicroCourse.Common
{
    /// <summary>  
    /// Define Value Converter.  int convert to background color
    /// </summary>  
    [ValueConversion(typeof(int), typeof(Brush))]
    public class BackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Example: 3 % 2 is 1, so 3 gets #FAFAFA, and 4 gets white. In C#, -3 % 2 is -1,
                // so negative odd values also get white.
                if ((int)value % 2 == 1)
                {
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FAFAFA"));
                }
            }
            return Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
