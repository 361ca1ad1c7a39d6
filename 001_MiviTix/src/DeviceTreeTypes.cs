using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;

namespace MiviTix
{
    public class Category
    {
        public bool all
        { get; set; }
        public bool ip
        { get; set; }
        public bool onvif
        { get; set; }
    }

    public class DeviceInfo
    {
        public DeviceInfo()
        {
            Items = new List<MiviTix.Utils.DEVICE_INFO>();
        }

        public string HardwareName
        { get; set; }

        public List<MiviTix.Utils.DEVICE_INFO> Items
        { get; set; }

        public int ItemCount
        { get; set; }
    }



    internal class TreeViewLineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var item = (TreeViewItem)value;
            var ic = ItemsControl.ItemsControlFromItemContainer(item);
            return ic.ItemContainerGenerator.IndexFromContainer(item) == ic.Items.Count - 1;
        }



        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return false;
        }
    }

    internal class TreeViewRootNodeLineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var item = (TreeViewItem)value;

            var ic = ItemsControl.ItemsControlFromItemContainer(item);
            if (ic != null && ic.Items != null && ic.Items.Count > 0 && ic.Items[0] is Device)
            {
                item.IsExpanded = true;
                return true;
            }
            else
                return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return false;
        }
    }
}
