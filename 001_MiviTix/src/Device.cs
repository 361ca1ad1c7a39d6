/*
 * A named node that groups MyDeviceInfo entries and tells bound listeners when its checked state
 * or parent item count changes. Name and Items raise no notification, so replacing them goes
 * unseen by listeners.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MiviTix
{
    public class Device : INotifyPropertyChanged
    {
        private bool _IsNodeChecked;
        public string Name { get; set; } = "Name";
        public Device()
        {
            Items = new List<MyDeviceInfo>();
        }
        public List<MyDeviceInfo> Items { get; set; }
        public bool IsNodeChecked {
            get { return _IsNodeChecked; }
            set { _IsNodeChecked = value; OnPropertyRaised("IsNodeChecked"); }
        }
        private int _parentItemcount { get; set; }
        public int ParentItemCount {
            get { return _parentItemcount; }
            // Raises the event on every set, even when the value is unchanged.
            set { _parentItemcount = value; OnPropertyRaised("ParentItemCount"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyRaised(string propertyname) {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyname)); }
        }
    }
}
