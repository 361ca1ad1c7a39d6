/*
 * A hardware entry one level below Device that holds DEVICE_INFO records and notifies listeners
 * when its item count or root check state changes. ItemCount is stored separately, and nothing
 * here keeps it equal to Items.Count.
 */
using System.Collections.Generic;
using System.ComponentModel;
using MiviTix.Utils;

namespace MiviTix
{
    public class MyDeviceInfo : INotifyPropertyChanged
    {
        private bool _IsRootChecked;
        public MyDeviceInfo()
        {
            // Starts empty rather than null, so callers may add records without a check.
            Items = new List<DEVICE_INFO>();
        }
        public List<DEVICE_INFO> Items { get; set; }
        private int _itemcount { get; set; }
        public int ItemCount
        {
            get { return _itemcount; }
            set { _itemcount = value; OnPropertyRaised("ItemCount"); }
        }
        public string HardwareName { get; set; }
        public bool IsRootChecked
        {
            get
            {
                return _IsRootChecked;
            }
            set
            {
                _IsRootChecked = value;
                OnPropertyRaised("IsRootChecked");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyRaised(string propertyname)
        {
            // With no subscribers the new value is stored and no event is raised.
            if (PropertyChanged != null)
            { PropertyChanged(this, new PropertyChangedEventArgs(propertyname)); }
        }
    }
}
