/*
 * Picks a background brush for a ListView row so that rows alternate in colour, based on the row's
 * position in its owning list.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace MiviTix.Utils
{
    public sealed class BackgroundConv : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Get the item position from value
            ListViewItem item = (ListViewItem)value;
            int position = (ItemsControl.ItemsControlFromItemContainer(item) as ListView).ItemContainerGenerator.IndexFromContainer(item);

            // Position 0 gives Lavender, 1 gives White, 2 gives Lavender again.
            if (position % 2 == 0)
            {
                return Brushes.Lavender;
            }
            return Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding is one-way; converting back is not supported.
            throw new NotSupportedException();
        }
    }
}
