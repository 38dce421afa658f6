using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dial.PlugIns.Gold.Offline.Converter
{
    /// <summary>
    /// Dieser Converter prüft, ob das Element des übergebenen Containers dem Element vor dem übergebenen Index
    /// im ItemsControl entspricht, z.B. ob es sich um das letzte Element der Liste handelt.
    /// Solange nicht alle Werte gesetzt sind, wird UnsetValue zurückgegeben.
    /// </summary>
    internal class LastItemConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values are expected as [ItemsControl, ContentPresenter, int index]. An index of 0,
            // or any value of another type or still unset, yields UnsetValue.
            if (values != null && values.Length == 3 && values[0] is ItemsControl itemsControl
                && values[1] is ContentPresenter container && values[2] is int itemIndex && itemIndex > 0)
            {
                var item = container.DataContext;
                
                // For example, index 3 compares Items[2] with the container's data item.
                return Equals(itemsControl.Items[itemIndex - 1], item);
            }

            return DependencyProperty.UnsetValue;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
