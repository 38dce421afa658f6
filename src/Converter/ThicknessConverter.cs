using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Dial.PlugIns.Gold.Offline.Converter
{
    /// <summary>
    /// Entfernt den oberen und unteren Abstand einer Thickness, der linke und rechte Abstand bleiben erhalten.
    /// </summary>
    public class ThicknessConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws if the value is not a Thickness. For example, (4,2,4,2) becomes
            // (4,0,4,0).
            var thickness = (Thickness)value;
            return new Thickness(thickness.Left, 0, thickness.Right, 0);
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
