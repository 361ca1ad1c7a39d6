namespace ViManager
{
    /// <summary>
    /// What a device reports about itself once its credentials are accepted.
    /// </summary>
    public class DeviceNetworkData
    {
        public string Model { get; set; }
        public string FirmwareVersion { get; set; }
        public string SerialNumber { get; set; }
        public string HardwareId { get; set; }
        public string MacAddress { get; set; }
        public string NetworkDefaultGateway { get; set; }
        public string SubnetMask { get; set; }
        public string HostName { get; set; }
        public bool IsDHCP { get; set; }
        public bool IsFirmwareUpgrade { get; set; }
    }

    public enum ErrorCode
    {
        FAILURE
    }

    public class Credentials
    {
    }

    public class Protocol
    {
    }

    public class cDevice
    {
    }
}
