/*
 * Holds one discovered device's network settings, identity, credentials and firmware state as an
 * object a view can bind to, raising PropertyChanged when a property is set. Most setters compare
 * the old and new value and notify only on a change, but IsChildChecked, ParentItemsCount,
 * FirmwareStructurePattern, IsAuthorized, DeviceNotAuthorized, IsFirmwareUpgrade and
 * IsFirmwareAvailableInLibrary notify on every assignment. Several read-only properties turn
 * isAuthorized, deviceNotAuthorized, isFirmwareUpgrade and ipAddress1 into display strings. The
 * setters of those fields also raise notices under the derived names, so the derived values are
 * re-read whenever their inputs change.
 */
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using VIManager;
using CameraManufacturer = VIManager.CameraManufacturer;

namespace MiviTix.Utils
{
    public class DEVICE_INFO : INotifyPropertyChanged
    {
        private string serverName;
        private string productName;
        private PhysicalAddress macAddress;
        private IPAddress ipAddress1;
        private IPAddress subnet1;
        private IPAddress gateway1;
        private IPAddress ipAddress2;
        private IPAddress subnet2;
        private IPAddress gateway2;
        private string codeVersion;
        private string bootTime;
        private string manufacturer;
        /// <summary>
        /// Numeric address kept apart from ipAddress1; setting either property never updates the
        /// other.
        /// </summary>
        private long ipAddress;
        private string strMacAddress;
        private CameraManufacturer.ManufactureType manufactureType;

        private string model;
        private string firmwareVersion;
        private string serialNumber;
        private string hardwareId;
        private bool isAuthorized;
        /// <summary>
        /// Status message read by the DeviceNotAuthorized, ImageVisibility and
        /// InProcessIconVisibility getters, which compare it against fixed texts.
        /// </summary>
        private string deviceNotAuthorized;
        private string deviceUserName;
        private string devicePassword;
        private string port;
        private string ipMode;
        private bool isFirmwareUpgrade;
        private bool isFirmwareAvailableInLibrary;
        /// <summary>
        /// Starts as empty rather than null, so FirmwareStructurePattern returns "" until it is
        /// set.
        /// </summary>
        private string firmwareStructurePattern = string.Empty;
        private string remark;
        private bool _ChildChk;
        private int m_ParentItemsCount;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Leaves every field at its default, so isAuthorized is false and DeviceNotAuthorized
        /// reads "Not Authorized" until the fields are filled in.
        /// </summary>
        public DEVICE_INFO()
        {

        }

        /// <summary>
        /// Writes the fields directly, so no PropertyChanged events are raised during construction.
        /// deviceNotAuthorized, _ChildChk and m_ParentItemsCount keep their defaults and
        /// firmwareStructurePattern stays empty. manufacturerType falls back to UNKNOWN when the
        /// caller leaves it out.
        /// </summary>
        public DEVICE_INFO(string serverName, string productName, PhysicalAddress macAddress, IPAddress ipAddress1, IPAddress subnet1, IPAddress gateway1, IPAddress ipAddress2, IPAddress subnet2, IPAddress gateway2, string codeVersion, string bootTime, string manufacturer1, long ipAddress, string strMacAddress, string model, string firmwareVersion, string serialNumber, string hardwareId, bool isAuthorized, string deviceUserName, string devicePassword, string port, string ipMode, bool isFirmwareUpgrade, bool isFirmwareAvailableInLibrary, string remark, CameraManufacturer.ManufactureType manufacturerType = CameraManufacturer.ManufactureType.UNKNOWN)
        {
            this.serverName = serverName;
            this.productName = productName;
            this.macAddress = macAddress;
            this.ipAddress1 = ipAddress1;
            this.subnet1 = subnet1;
            this.gateway1 = gateway1;
            this.ipAddress2 = ipAddress2;
            this.subnet2 = subnet2;
            this.gateway2 = gateway2;
            this.codeVersion = codeVersion;
            this.bootTime = bootTime;
            this.manufacturer = manufacturer1;
            this.ipAddress = ipAddress;
            this.strMacAddress = strMacAddress;
            this.model = model;
            this.firmwareVersion = firmwareVersion;
            this.serialNumber = serialNumber;
            this.hardwareId = hardwareId;
            this.isAuthorized = isAuthorized;
            this.deviceUserName = deviceUserName;
            this.devicePassword = devicePassword;
            this.port = port;
            this.ipMode = ipMode;
            this.isFirmwareUpgrade = isFirmwareUpgrade;
            this.isFirmwareAvailableInLibrary = isFirmwareAvailableInLibrary;
            this.remark = remark;
            this.manufactureType = manufacturerType;

        }

        public string ServerName
        {
            get { return serverName; }
            set
            {
                // The flag is taken before the store so that the old value is compared, and the
                // event is raised after the store so that handlers read the new value.
                bool fire = false;
                if (this.serverName != value)
                    fire = true;
                this.serverName = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ServerName"));
                }
            }
        }

        public string ProductName
        {
            get { return productName; }
            set
            {
                bool fire = false;
                if (this.productName != value)
                    fire = true;
                this.productName = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProductName"));
                }
            }
        }

        public PhysicalAddress MacAddress
        {
            get { return macAddress; }
            set
            {
                bool fire = false;
                // PhysicalAddress is compared with != here, so whether an equal but separate
                // instance counts as a change depends on how that operator is defined for the
                // type.
                if (this.macAddress != value)
                    fire = true;
                this.macAddress = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MacAddress"));
                }
            }
        }

        public IPAddress IpAddress1
        {
            get { return ipAddress1; }
            set
            {
                bool fire = false;
                // Only the IpAddress1 notice depends on this comparison. The strIpAddress notice
                // below is raised on every assignment.
                if (this.ipAddress1 != value)
                    fire = true;
                this.ipAddress1 = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IpAddress1"));
                }

                // strIpAddress has no setter and is computed from ipAddress1, so this notice is
                // what refreshes views bound to it.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("strIpAddress"));
            }
        }

        public string strIpAddress
        {
            get { return ipAddress1.ToString(); }
        }

        public IPAddress Subnet1
        {
            get { return subnet1; }
            set
            {
                bool fire = false;
                if (this.subnet1 != value)
                    fire = true;
                this.subnet1 = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Subnet1"));
                }
            }
        }

        public IPAddress Gateway1
        {
            get { return gateway1; }
            set
            {
                bool fire = false;
                if (this.gateway1 != value)
                    fire = true;
                this.gateway1 = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Gateway1"));
                }
            }
        }

        public IPAddress IpAddress2
        {
            get { return ipAddress2; }
            set
            {
                bool fire = false;
                if (this.ipAddress2 != value)
                    fire = true;
                this.ipAddress2 = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IpAddress2"));
                }
            }
        }

        public IPAddress Subnet2
        {
            get { return subnet2; }
            set
            {
                bool fire = false;
                if (this.subnet2 != value)
                    fire = true;
                this.subnet2 = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Subnet2"));
                }
            }
        }

        public IPAddress Gateway2
        {
            get { return gateway2; }
            set
            {
                bool fire = false;
                if (this.gateway2 != value)
                    fire = true;
                this.gateway2 = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Gateway2"));
                }
            }
        }

        public string CodeVersion
        {
            get { return codeVersion; }
            set
            {
                bool fire = false;
                if (this.codeVersion != value)
                    fire = true;
                this.codeVersion = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CodeVersion"));
                }
            }
        }

        public string BootTime
        {
            get { return bootTime; }
            set
            {
                bool fire = false;
                if (this.bootTime != value)
                    fire = true;
                this.bootTime = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BootTime"));
                }
            }
        }

        public string Manufacturer
        {
            get { return manufacturer; }
            set
            {
                bool fire = false;
                if (this.manufacturer != value)
                    fire = true;
                this.manufacturer = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Manufacturer"));
                }
            }
        }

        /// <summary>
        /// A long is compared by value, so assigning the same number raises nothing.
        /// </summary>
        public long IpAddress
        {
            get { return ipAddress; }
            set
            {
                bool fire = false;
                if (this.ipAddress != value)
                    fire = true;
                this.ipAddress = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IpAddress"));
                }
            }
        }

        public string StrMacAddress
        {
            get { return strMacAddress; }
            set
            {
                bool fire = false;
                if (this.strMacAddress != value)
                    fire = true;
                this.strMacAddress = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StrMacAddress"));
                }
            }
        }

        /// <summary>
        /// The enum is compared by value. The constructor sets it to UNKNOWN when no type is given.
        /// </summary>
        public CameraManufacturer.ManufactureType ManufactureType
        {
            get { return manufactureType; }
            set
            {
                bool fire = false;
                if (this.manufactureType != value)
                    fire = true;
                this.manufactureType = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ManufactureType"));
                }
            }
        }

        /// <summary>
        /// Raises its notice on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsChildChecked
        {
            get { return this._ChildChk; }
            set
            {
                this._ChildChk = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChildChecked"));
            }
        }

        /// <summary>
        /// Like IsChildChecked, this stores the value and notifies without comparing it to the old
        /// one.
        /// </summary>
        public int ParentItemsCount
        {
            get { return this.m_ParentItemsCount; }
            set
            {
                this.m_ParentItemsCount = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ParentItemsCount"));
            }
        }

        public string Model
        {
            get { return model; }
            set
            {
                bool fire = false;
                if (this.model != value)
                    fire = true;
                this.model = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Model"));
                }
            }
        }

        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set
            {
                bool fire = false;
                if (this.firmwareVersion != value)
                    fire = true;
                this.firmwareVersion = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FirmwareVersion"));
                }
            }
        }

        /// <summary>
        /// Notifies on every set, including when the same pattern is assigned again.
        /// </summary>
        public string FirmwareStructurePattern
        {
            get { return firmwareStructurePattern; }
            set
            {
                this.firmwareStructurePattern = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FirmwareStructurePattern"));
            }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set
            {
                bool fire = false;
                if (this.serialNumber != value)
                    fire = true;
                this.serialNumber = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SerialNumber"));
                }
            }
        }

        public string HardwareId
        {
            get { return hardwareId; }
            set
            {
                bool fire = false;
                if (this.hardwareId != value)
                    fire = true;
                this.hardwareId = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HardwareId"));
                }
            }
        }

        /// <summary>
        /// The three extra notices are needed because DeviceNotAuthorized, ImageVisibility and
        /// InProcessIconVisibility all read isAuthorized in their getters.
        /// </summary>
        public bool IsAuthorized
        {
            get
            {
                return isAuthorized;
            }

            // Stores the value and notifies without a change check, so assigning the same flag
            // again still makes every bound view re-read the four names.
            set
            {
                isAuthorized = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsAuthorized"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DeviceNotAuthorized"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImageVisibility"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("InProcessIconVisibility"));
            }
        }

        /// <summary>
        /// The getter shows a different text than the stored one depending on authorization.
        /// Unauthorized with the in-process message gives "". Unauthorized with "Failed to change
        /// device credentials" gives that message unchanged. Unauthorized with any other message
        /// gives "Not Authorized". Authorized gives the stored message, which may be null.
        /// </summary>
        public string DeviceNotAuthorized
        {
            get
            {
                // The in-process case is tested first and returns empty text, leaving
                // InProcessIconVisibility to show that state as an icon.
                if (!isAuthorized && deviceNotAuthorized == "Device InProcess For Credential Verification")
                    return "";
                else if (!isAuthorized && deviceNotAuthorized == "Failed to change device credentials")
                    return deviceNotAuthorized;
                else if (!isAuthorized)
                    return "Not Authorized";
                else
                    return deviceNotAuthorized;
            }

            // Changing the message alters all three derived getters, so each one is notified here
            // along with the property itself.
            set
            {
                deviceNotAuthorized = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DeviceNotAuthorized"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImageVisibility"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("InProcessIconVisibility"));
            }
        }

        /// <summary>
        /// Returns "Visible" only when the device is authorized and no status message is set. For
        /// example, isAuthorized true with a null message gives "Visible", while the same flag with
        /// "Failed to change device credentials" stored gives "Collapsed". Any unauthorized state
        /// gives "Collapsed".
        /// </summary>
        public string ImageVisibility
        {
            get
            {
                // Uses string.IsNullOrEmpty, so a null and an empty message are both treated as
                // having no message.
                if (isAuthorized && !string.IsNullOrEmpty(deviceNotAuthorized))
                    return "Collapsed";
                else if (isAuthorized)
                    return "Visible";
                else
                    return "Collapsed";
            }
        }

        /// <summary>
        /// Returns "Visible" only while the device is not authorized and the message equals the
        /// in-process text exactly; a different case or added spaces give "Collapsed".
        /// </summary>
        public string InProcessIconVisibility
        {
            get
            {
                if (!isAuthorized && deviceNotAuthorized == "Device InProcess For Credential Verification")
                    return "Visible";
                else
                    return "Collapsed";
            }
        }

        public string DeviceUserName
        {
            get
            {
                return deviceUserName;
            }
            set
            {
                // Strings are compared by value, so assigning an equal user name raises nothing.
                bool fire = false;
                if (this.deviceUserName != value)
                    fire = true;
                this.deviceUserName = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DeviceUserName"));
                }
            }
        }

        public string DevicePassword
        {
            get
            {
                return devicePassword;
            }
            set
            {
                // Same change check as the other string setters: the value is stored either way,
                // and the notice goes out only when it differs.
                bool fire = false;
                if (this.devicePassword != value)
                    fire = true;
                this.devicePassword = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DevicePassword"));
                }
            }

        }

        /// <summary>
        /// The port is held as text, not as a number, and compared by value before notifying.
        /// </summary>
        public string Port
        {
            get
            {
                return port;
            }

            set
            {
                bool fire = false;
                if (this.port != value)
                    fire = true;
                this.port = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Port"));
                }
            }
        }

        /// <summary>
        /// The mode is held as free text and compared by value, so a change in letter case counts
        /// as a change.
        /// </summary>
        public string IPMode
        {
            get { return ipMode; }
            set
            {
                bool fire = false;
                if (this.ipMode != value)
                    fire = true;
                this.ipMode = value;
                if (fire)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IPMode"));
                }
            }
        }

        /// <summary>
        /// Feeds FirmwareUpgradeVisibility, which reads this property in its getter.
        /// </summary>
        public bool IsFirmwareUpgrade
        {
            get
            {
                return isFirmwareUpgrade;
            }

            // Notifies on every set without comparing values, and raises FirmwareUpgradeVisibility
            // as well because that getter depends on this flag.
            set
            {
                isFirmwareUpgrade = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsFirmwareUpgrade"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FirmwareUpgradeVisibility"));
            }
        }

        public bool IsFirmwareAvailableInLibrary
        {
            get
            {
                return isFirmwareAvailableInLibrary;
            }

            // Notifies only its own name, because none of the getters shown read this flag.
            set
            {
                isFirmwareAvailableInLibrary = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsFirmwareAvailableInLibrary"));
    }
        }

        /// <summary>
        /// Computed from IsFirmwareUpgrade on each read: true gives "Visible", false gives
        /// "Collapsed".
        /// </summary>
        public string FirmwareUpgradeVisibility
        {
            get
            {
                if (IsFirmwareUpgrade)
                    return "Visible";
                else
                    return "Collapsed";
            }
        }
    }
}
