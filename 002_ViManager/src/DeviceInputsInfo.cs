using VIManager.CameraManufacturer;

namespace VIManager
{
    /// <summary>
    /// The device a call is made for: its address, port, login and network settings as known.
    /// </summary>
    public class DeviceInputsInfo
    {
        public DeviceInputsInfo(string username, string password, string ipAddress, string port, string gateway,
            string subnetMask, ManufactureType manufactureType, string ipMode)
        {
            Username = username;
            Password = password;
            IpAddress = ipAddress;
            Port = port;
            Gateway = gateway;
            SubnetMask = subnetMask;
            this.manufactureType = manufactureType;
            IpMode = ipMode;
        }

        public string Username { get; set; }
        public string Password { get; set; }
        public string IpAddress { get; set; }
        public string Port { get; set; }
        public string Gateway { get; set; }
        public string SubnetMask { get; set; }
        public string IpMode { get; set; }
        public ManufactureType manufactureType { get; set; }
        public bool IsIPRangeSearch { get; set; }
    }

    /// <summary>
    /// The network settings wanted for a device; the Is...Changed flags report what was applied.
    /// </summary>
    public class NetworkSettings
    {
        public string IpAddress { get; set; }
        public string Port { get; set; }
        public string Gateway { get; set; }
        public string SubnetMask { get; set; }
        public string Ipmode { get; set; }
        public bool IsPortChanged { get; set; }
        public bool IsGatewayChanged { get; set; }
        public bool IsIPAddressChanged { get; set; }
    }

    public class FirmwareUpgradeResponse
    {
        public string IpAddress { get; set; }
        public string Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string UpgradedFirmwareVersion { get; set; }
        public string ResponseMessage { get; set; }
        public ManufactureType manufacturerType { get; set; }
        public bool IsFirmwareUpgraded { get; set; }
        public System.DateTime ExpectedDownTime { get; set; }
    }
}
