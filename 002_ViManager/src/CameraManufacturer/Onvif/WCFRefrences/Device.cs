using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace VIManager.CameraManufacturer.Onvif.WCFRefrences.Device
{
    /// <summary>
    /// The ONVIF device service (http://www.onvif.org/ver10/device/wsdl), SOAP 1.2 document/literal,
    /// with the operations this library calls.
    /// </summary>
    [ServiceContract(Namespace = "http://www.onvif.org/ver10/device/wsdl", ConfigurationName = "VIManager.CameraManufacturer.Onvif.WCFRefrences.Device.Device")]
    [XmlSerializerFormat(SupportFaults = true)]
    public interface Device
    {
        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetDeviceInformation", ReplyAction = "*")]
        [return: MessageParameter(Name = "Manufacturer")]
        string GetDeviceInformation(out string Model, out string FirmwareVersion, out string SerialNumber, out string HardwareId);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetUsers", ReplyAction = "*")]
        GetUsersResponse GetUsers(GetUsersRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/SetUser", ReplyAction = "*")]
        SetUserResponse SetUser(SetUserRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetNetworkDefaultGateway", ReplyAction = "*")]
        [return: MessageParameter(Name = "NetworkGateway")]
        NetworkGateway GetNetworkDefaultGateway();

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/SetNetworkDefaultGateway", ReplyAction = "*")]
        SetNetworkDefaultGatewayResponse SetNetworkDefaultGateway(SetNetworkDefaultGatewayRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetNetworkInterfaces", ReplyAction = "*")]
        GetNetworkInterfacesResponse GetNetworkInterfaces(GetNetworkInterfacesRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/SetNetworkInterfaces", ReplyAction = "*")]
        [return: MessageParameter(Name = "RebootNeeded")]
        bool SetNetworkInterfaces(string InterfaceToken, NetworkInterfaceSetConfiguration NetworkInterface);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetHostname", ReplyAction = "*")]
        [return: MessageParameter(Name = "HostnameInformation")]
        HostnameInformation GetHostname();

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetNetworkProtocols", ReplyAction = "*")]
        GetNetworkProtocolsResponse GetNetworkProtocols(GetNetworkProtocolsRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/SetNetworkProtocols", ReplyAction = "*")]
        SetNetworkProtocolsResponse SetNetworkProtocols(SetNetworkProtocolsRequest request);

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/SystemReboot", ReplyAction = "*")]
        [return: MessageParameter(Name = "Message")]
        string SystemReboot();

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/GetSystemDateAndTime", ReplyAction = "*")]
        [return: MessageParameter(Name = "SystemDateAndTime")]
        SystemDateTime GetSystemDateAndTime();

        [OperationContract(Action = "http://www.onvif.org/ver10/device/wsdl/StartFirmwareUpgrade", ReplyAction = "*")]
        [return: MessageParameter(Name = "UploadUri")]
        string StartFirmwareUpgrade(out string UploadDelay, out string ExpectedDownTime);
    }

    public partial class DeviceClient : ClientBase<Device>, Device
    {
        public DeviceClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public string GetDeviceInformation(out string Model, out string FirmwareVersion, out string SerialNumber, out string HardwareId)
        {
            return base.Channel.GetDeviceInformation(out Model, out FirmwareVersion, out SerialNumber, out HardwareId);
        }

        public User[] GetUsers()
        {
            return ((Device)this).GetUsers(new GetUsersRequest()).User;
        }

        public void SetUser(User[] User)
        {
            ((Device)this).SetUser(new SetUserRequest { User = User });
        }

        public NetworkGateway GetNetworkDefaultGateway()
        {
            return base.Channel.GetNetworkDefaultGateway();
        }

        public void SetNetworkDefaultGateway(string[] IPv4Address)
        {
            ((Device)this).SetNetworkDefaultGateway(new SetNetworkDefaultGatewayRequest { IPv4Address = IPv4Address });
        }

        public NetworkInterface[] GetNetworkInterfaces()
        {
            return ((Device)this).GetNetworkInterfaces(new GetNetworkInterfacesRequest()).NetworkInterfaces;
        }

        public bool SetNetworkInterfaces(string InterfaceToken, NetworkInterfaceSetConfiguration NetworkInterface)
        {
            return base.Channel.SetNetworkInterfaces(InterfaceToken, NetworkInterface);
        }

        public HostnameInformation GetHostname()
        {
            return base.Channel.GetHostname();
        }

        public NetworkProtocol[] GetNetworkProtocols()
        {
            return ((Device)this).GetNetworkProtocols(new GetNetworkProtocolsRequest()).NetworkProtocols;
        }

        public void SetNetworkProtocols(NetworkProtocol[] NetworkProtocols)
        {
            ((Device)this).SetNetworkProtocols(new SetNetworkProtocolsRequest { NetworkProtocols = NetworkProtocols });
        }

        public string SystemReboot()
        {
            return base.Channel.SystemReboot();
        }

        public SystemDateTime GetSystemDateAndTime()
        {
            return base.Channel.GetSystemDateAndTime();
        }

        public string StartFirmwareUpgrade(out string UploadDelay, out string ExpectedDownTime)
        {
            return base.Channel.StartFirmwareUpgrade(out UploadDelay, out ExpectedDownTime);
        }

        GetUsersResponse Device.GetUsers(GetUsersRequest request)
        {
            return base.Channel.GetUsers(request);
        }

        SetUserResponse Device.SetUser(SetUserRequest request)
        {
            return base.Channel.SetUser(request);
        }

        SetNetworkDefaultGatewayResponse Device.SetNetworkDefaultGateway(SetNetworkDefaultGatewayRequest request)
        {
            return base.Channel.SetNetworkDefaultGateway(request);
        }

        GetNetworkInterfacesResponse Device.GetNetworkInterfaces(GetNetworkInterfacesRequest request)
        {
            return base.Channel.GetNetworkInterfaces(request);
        }

        GetNetworkProtocolsResponse Device.GetNetworkProtocols(GetNetworkProtocolsRequest request)
        {
            return base.Channel.GetNetworkProtocols(request);
        }

        SetNetworkProtocolsResponse Device.SetNetworkProtocols(SetNetworkProtocolsRequest request)
        {
            return base.Channel.SetNetworkProtocols(request);
        }
    }

    [MessageContract(WrapperName = "GetUsers", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
    public partial class GetUsersRequest
    {
    }

    [MessageContract(WrapperName = "GetUsersResponse", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
    public partial class GetUsersResponse
    {
        [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 0)]
        [XmlElement("User")]
        public User[] User;
    }

    [MessageContract(WrapperName = "SetUser", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
    public partial class SetUserRequest
    {
        [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 0)]
        [XmlElement("User")]
        public User[] User;
    }

    [MessageContract(WrapperName = "SetUserResponse", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
    public partial class SetUserResponse
    {
    }

    [MessageContract(WrapperName = "SetNetworkDefaultGateway", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
    public partial class SetNetworkDefaultGatewayRequest
    {
        [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 0)]
        [XmlElement("IPv4Address")]
        public string[] IPv4Address;
    }

    [MessageContract(WrapperName = "SetNetworkDefaultGatewayResponse", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
    public partial class SetNetworkDefaultGatewayResponse
    {
    }

    [MessageContract(WrapperName = "GetNetworkInterfaces", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
    public partial class GetNetworkInterfacesRequest
    {
    }

    [MessageContract(WrapperName = "GetNetworkInterfacesResponse", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
    public partial class GetNetworkInterfacesResponse
    {
        [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 0)]
        [XmlElement("NetworkInterfaces")]
        public NetworkInterface[] NetworkInterfaces;
    }

    [MessageContract(WrapperName = "GetNetworkProtocols", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
    public partial class GetNetworkProtocolsRequest
    {
    }

    [MessageContract(WrapperName = "GetNetworkProtocolsResponse", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
    public partial class GetNetworkProtocolsResponse
    {
        [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 0)]
        [XmlElement("NetworkProtocols")]
        public NetworkProtocol[] NetworkProtocols;
    }

    [MessageContract(WrapperName = "SetNetworkProtocols", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
    public partial class SetNetworkProtocolsRequest
    {
        [MessageBodyMember(Namespace = "http://www.onvif.org/ver10/device/wsdl", Order = 0)]
        [XmlElement("NetworkProtocols")]
        public NetworkProtocol[] NetworkProtocols;
    }

    [MessageContract(WrapperName = "SetNetworkProtocolsResponse", WrapperNamespace = "http://www.onvif.org/ver10/device/wsdl", IsWrapped = true)]
    public partial class SetNetworkProtocolsResponse
    {
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class User
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public UserLevel UserLevel { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public enum UserLevel
    {
        Administrator,
        Operator,
        User,
        Anonymous,
        Extended
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class NetworkGateway
    {
        [XmlElement("IPv4Address")]
        public string[] IPv4Address { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterface
    {
        [XmlAttribute]
        public string token { get; set; }
        public NetworkInterfaceInfo Info { get; set; }
        public IPv4NetworkInterface IPv4 { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterfaceInfo
    {
        public string HwAddress { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class IPv4NetworkInterface
    {
        public IPv4Configuration Config { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class IPv4Configuration
    {
        [XmlElement("Manual")]
        public PrefixedIPv4Address[] Manual { get; set; }
        public PrefixedIPv4Address FromDHCP { get; set; }
        public bool DHCP { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class PrefixedIPv4Address
    {
        public string Address { get; set; }
        public int PrefixLength { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterfaceSetConfiguration
    {
        public bool Enabled { get; set; }
        public IPv4NetworkInterfaceSetConfiguration IPv4 { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class IPv4NetworkInterfaceSetConfiguration
    {
        public bool Enabled { get; set; }
        [XmlIgnore]
        public bool EnabledSpecified { get; set; }
        [XmlElement("Manual")]
        public PrefixedIPv4Address[] Manual { get; set; }
        public bool DHCP { get; set; }
        [XmlIgnore]
        public bool DHCPSpecified { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class HostnameInformation
    {
        public string Name { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class NetworkProtocol
    {
        public NetworkProtocolType Name { get; set; }
        public bool Enabled { get; set; }
        [XmlElement("Port")]
        public int[] Port { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public enum NetworkProtocolType
    {
        HTTP,
        HTTPS,
        RTSP
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class SystemDateTime
    {
        public OnvifDateTime UTCDateTime { get; set; }
    }

    /// <summary>
    /// The schema's DateTime type, named apart from System.DateTime.
    /// </summary>
    [XmlType("DateTime", Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class OnvifDateTime
    {
        public Time Time { get; set; }
        public Date Date { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class Time
    {
        public int Hour { get; set; }
        public int Minute { get; set; }
        public int Second { get; set; }
    }

    [XmlType(Namespace = "http://www.onvif.org/ver10/schema")]
    public partial class Date
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
    }
}
