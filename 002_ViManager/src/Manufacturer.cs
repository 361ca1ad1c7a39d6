/*
 * Defines an abstract base for camera vendors that talks to devices through the ONVIF device
 * service, using a generated DeviceClient over a WCF SOAP 1.2 binding. Each operation builds the
 * same endpoint from an IP and port, gets its binding from CustomDeviceBinding and its client from
 * CreateDeviceByWSAuthentication. That client first reads the camera clock and then attaches a
 * password-digest behavior. With these clients the class validates credentials and collects
 * network data, changes a user's password, and rewrites port, gateway and IPv4 settings, rebooting
 * when the device asks. It also uploads firmware over HTTP, with one Digest retry on a 401.
 * Search, IP assignment and progress reporting are virtual stubs that report failure until a
 * subclass overrides them, and three static dictionaries are shared by all instances.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using VIManager.Common;
using VIManager.CameraManufacturer;
using VIManager.CameraManufacturer.Onvif.WCFRefrences.Device;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel.Description;
using System.ServiceModel;
using VIManager;
using ViManager.utilities;
using System.Text;
namespace ViManager
{
    internal abstract class Manufacturer : IDisposable
    {
        // Dictionary to store cameras already found during the searching
        internal static Dictionary<string, Protocol> camDictionary = new Dictionary<string, Protocol>();
        /// <summary>
        /// Static, like the two dictionaries around it, so every subclass instance sees the same
        /// contents; nothing in this class adds locking around them.
        /// </summary>
        internal static Dictionary<string, string> IPList = new Dictionary<string, string>();
        // Dictionary to store camera network data
        internal static Dictionary<string, Tuple<string, string, string, string, string>> camNetDictionary =
             new Dictionary<string, Tuple<string, string, string, string, string>>();
        internal int ThreadNum;
        internal long CreationTime;
        /// <summary>
        /// Vendor tag for this instance, set once by the constructor and not changed elsewhere in
        /// this class.
        /// </summary>
        internal global::VIManager.CameraManufacturer.ManufactureType manufacture_Type;

        /// <summary>
        /// Constructor that takes the manufacturer type as input.
        /// </summary>
        /// <param name="_manufacture_Type">The manufacturer type.</param>
        public Manufacturer(global::VIManager.CameraManufacturer.ManufactureType _manufacture_Type)
        {
            manufacture_Type = _manufacture_Type;
        }

        /// <summary>
        /// The base implementation does no device work: it writes a console note and returns an
        /// already completed task holding FAILURE, so any vendor that supports static addressing
        /// has to override it.
        /// </summary>
        internal virtual Task<ErrorCode> AssignIP(PhysicalAddress macAddr, IPAddress currentIPAddr,
            Credentials credentials, IPAddress newIPAddr, IPAddress newSubnetMask, IPAddress newGatewayAddr, CancellationToken cancel)
        {
            Console.WriteLine("fixme: please override AssignIP() in " + this.ToString());
            return Task.FromResult<ErrorCode>(ErrorCode.FAILURE);
        }

        /// <summary>
        /// Same default as AssignIP, a completed task with FAILURE and no network traffic; the
        /// progress reporter, cancellation token and CameraManager are only there for overrides to
        /// use.
        /// </summary>
        internal virtual Task<ErrorCode> SearchCameras(IPAddress ip, IPAddress subnetBroadcast,
            IProgress<SearchDeviceProgressReport> progress, CancellationToken cancellationToken, CameraManager vi)
        {
            Console.WriteLine("fixme: please override SearchCameras() in " + this.ToString());
            return Task.FromResult<ErrorCode>(ErrorCode.FAILURE);
        }

        /// <summary>
        /// Another stub with the same parameters as SearchCameras, returning FAILURE until a
        /// subclass overrides it.
        /// </summary>
        internal virtual Task<ErrorCode> DiscoverCameras(IPAddress ip, IPAddress subnetBroadcast,
            IProgress<SearchDeviceProgressReport> progress, CancellationToken cancellationToken, CameraManager vi)
        {
            Console.WriteLine("fixme: please override SearchCameras() in " + this.ToString());
            return Task.FromResult<ErrorCode>(ErrorCode.FAILURE);
        }
        /// <summary>
        /// Payload a search reports through IProgress: an integer Ip and the raw Data bytes
        /// received for it; how both are laid out is left to the overriding search code.
        /// </summary>
        internal class SearchDeviceProgressReport
        {
            internal int Ip { get; set; }
            internal byte[] Data { get; set; }
        }
        /// <summary>
        /// The default handler for progress reports only writes to the console; an override decides
        /// how Ip and Data become camera entries.
        /// </summary>
        internal virtual void SearchDeviceReport(SearchDeviceProgressReport progress)
        {
            Console.WriteLine("fixme: please override SearchDeviceReport() in " + this.ToString());
        }

        /// <summary>
        /// The base Dispose releases nothing and only prints a message, so any cleanup has to come
        /// from an override.
        /// </summary>
        public virtual void Dispose()
        {
            Console.WriteLine("Override this method");
        }

        /// <summary>
        /// Returns null when the device is one of the excluded models or when a non-default login
        /// is tried against a device that lists users without authentication. Returns a partly
        /// filled object when a step after netData is created throws, because the outer catch keeps it.
        /// </summary>
        internal virtual DeviceNetworkData ValidateCredentials(DeviceInputsInfo deviceInputsInfo)
        {
            // Stays null until all four authenticated queries below succeed and the model passes
            // the exclusion check, so null is the result for every failure before that point.
            DeviceNetworkData netData = null;
            try
            {
                string Manufacturer;
                string Model;
                string FirmwareVersion;
                string SerialNumber;
                string HardwareId;
                Manufacturer = string.Empty;
                Model = string.Empty;
                FirmwareVersion = string.Empty;
                SerialNumber = string.Empty;
                HardwareId = string.Empty;
                // One binding serves both the unauthenticated probe and the authenticated client;
                // its SendTimeout is set below, before either client is created from it.
                var binding = this.CustomDeviceBinding();
                // Host and port come from the input; a non-numeric port makes Convert.ToInt32
                // throw, and the outer catch then returns null.
                var deviceUri = new UriBuilder("http:/onvif/device_service");
                deviceUri.Host = deviceInputsInfo.IpAddress;
                deviceUri.Port = Convert.ToInt32(deviceInputsInfo.Port);
                // A range scan contacts many addresses in turn, so the 500 ms send timeout bounds
                // the wait on each unresponsive one; checking a single device allows up to 30 s.
                if (deviceInputsInfo.IsIPRangeSearch)
                {
                    binding.SendTimeout = TimeSpan.FromMilliseconds(500);
                }
                else
                {
                    binding.SendTimeout = TimeSpan.FromMilliseconds(30000);
                }
                // Probe without credentials first. If GetUsers answers unauthenticated, only the
                // default pair ADMIN/1234 is accepted. If the call throws, the device is treated as
                // protected and the normal authenticated path below runs.
                try
                {
                    using DeviceClient deviceWithOutpwd = this.CreateDeviceClientWithoutCredential(binding, deviceUri);
                    Log.Writelog($"Manufacturer-> Validate device without password");
                    User[] users = deviceWithOutpwd.GetUsers();
                    Log.Writelog($"Manufacturer-> Validate device without password got users entered username {deviceInputsInfo.Username}");
                    if (users != null && users.Any())
                    {
                        if (deviceInputsInfo.Username != "ADMIN" || deviceInputsInfo.Password != "1234")
                        {
                            Log.Writelog($"Manufacturer-> Validate device without password got users returned null as password is not default");
                            return null;
                        }
                        else
                        {
                            Log.Writelog($"Manufacturer-> Validate device without password username {users[0].Username} enterd user and password is default");
                        }

                    }
                    else
                    {
                        // Reached when GetUsers returns null or an empty array; with null,
                        // users.Length throws and the catch below logs it like any other probe
                        // failure, so the authenticated path still runs.
                        Log.Writelog($"Manufacturer-> Validate device without password user count {users.Length}");
                    }
                }
                catch (Exception ex)
                {
                    // A probe failure of any kind, including a timeout or an authentication fault,
                    // is not fatal here: it is only logged, and control falls through to the
                    // WS-authenticated queries.
                    Log.Writelog($"Manufacturer-> Not a default device ValidateCredentials {ex.ToString()}");
                }
                // Authenticated queries; any failure here goes to the outer catch and yields null,
                // since netData is still unset.
                using var device = this.CreateDeviceByWSAuthentication(deviceInputsInfo.Username, deviceInputsInfo.Password, binding, deviceUri);
                // Returns the manufacturer name and fills the other four strings through out
                // parameters. Each of the four calls from here on goes over the network with the
                // binding's timeout, and a throw from any of them skips to the outer catch with
                // netData still null.
                Manufacturer = device.GetDeviceInformation(out Model, out FirmwareVersion, out SerialNumber, out HardwareId);
                var gatewayResponse = device.GetNetworkDefaultGateway();
                var networkData = device.GetNetworkInterfaces();
                var hostNameData = device.GetHostname();
                Log.Writelog($"Manufacturere {Manufacturer} model {Model} Firmware {FirmwareVersion}");
                // Devices reporting one of these three model strings are rejected before netData
                // exists, so the caller gets the same null as for a failed login.
                if (Model == "NVR" || Model == "ValnebexNetGateway" || Model == "Failover NVR")
                {
                    return null;
                }
                netData = new DeviceNetworkData();
                if ((gatewayResponse != null) && (gatewayResponse.IPv4Address != null))
                {
                    // Only the first IPv4 gateway is kept; an empty IPv4Address array throws here
                    // and skips every later field.
                    string gateway = gatewayResponse.IPv4Address[0];
                    netData.NetworkDefaultGateway = gateway;
                }
                else
                {
                    Log.Writelog("getway is null ");
                }
                if (networkData != null)
                {
                    Log.Writelog($"------networkData.Length------{networkData.Length}");
                    // Assumes at least one interface; an empty array throws here and the caller
                    // gets netData with only the gateway set.
                    bool isDhcp = networkData[0].IPv4.Config.DHCP;
                    Log.Writelog($"Camera + {deviceInputsInfo.IpAddress} is isDHCP {isDhcp}");
                    // The MAC comes from the first interface's Info; a missing Info leaves
                    // MacAddress null instead of throwing.
                    string macAddress = networkData[0].Info?.HwAddress;
                    Log.Writelog("Camera " + deviceInputsInfo.IpAddress + "macAddress " + macAddress);
                    netData.IsDHCP = isDhcp;
                    netData.MacAddress = macAddress;
                    // Prefix stays 0 when neither a manual nor a DHCP configuration is present,
                    // and 0 later becomes the mask 0.0.0.0.
                    int Prefix = 0;
                    // Manual addresses take priority over the DHCP one: a device in DHCP mode that
                    // still lists a manual address reports the manual prefix.
                    if (networkData.Length != 0 &&
                        networkData[0].IPv4?.Config?.Manual != null &&
                        networkData[0].IPv4?.Config?.Manual?.Length > 0)
                    {
                        // Takes the PrefixLength of the first manual address only; any further
                        // manual addresses are ignored.
                        Prefix = networkData[0].IPv4.Config.Manual[0].PrefixLength;
                        Log.Writelog($"Prefix from Manual { Prefix.ToString()}");
                    }
                    else if (networkData.Length != 0 && networkData[0].IPv4?.Config?.FromDHCP != null)
                    {
                        Prefix = networkData[0].IPv4.Config.FromDHCP.PrefixLength;
                        Log.Writelog($"Prefix from DHCP { Prefix.ToString()}");
                    }
                    Log.Writelog($"Camera {deviceInputsInfo.IpAddress} macAddress {macAddress} prefix {Prefix.ToString()} Firmware {FirmwareVersion}");
                    netData.SubnetMask = getSubnetAddressFromIPNetMask(Prefix);
                    Log.Writelog($"Camera {deviceInputsInfo.IpAddress}SubnetMask {netData.SubnetMask}");
                }
                else
                {
                    Log.Writelog("networkData is null ");
                }
                // The device information fields are copied last, so they are set only when the
                // network section finished without throwing.
                netData.Model = Model;
                netData.FirmwareVersion = FirmwareVersion;
                netData.SerialNumber = SerialNumber;
                netData.HardwareId = HardwareId;

                // GetHostname may return null; the null-conditional then leaves HostName null.
                netData.HostName = hostNameData?.Name;
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, "Manufacturer-> ValidateCredentials() exception ->", true);
            }
            return netData;
        }

        /// <summary>
        /// Turns a CIDR prefix length into a dotted subnet mask by working on host bits. netWidth =
        /// 32 - prefix picks which octet is partial, and the loop sums 2^i over that octet's host
        /// bits, so 255 minus the sum is the octet's value. Octets to its right are 0 and octets to
        /// its left are 255.
        /// </summary>
        public string getSubnetAddressFromIPNetMask(int prefixLength)
        {
            string subnetMask = String.Empty;
            int netWidth = 0;
            double netVal = 0;
            // Prefixes outside 0..32 give a netWidth that no branch below matches, so the method
            // returns the empty string without throwing.
            netWidth = (32 - prefixLength);
            try
            {
                if ((netWidth >= 0) && (netWidth <= 8))
                {
                    for (int i = 0; i < netWidth; i++)
                    {
                        netVal = netVal + Math.Pow(2, i);
                    }
                    double value = 255 - netVal;
                    subnetMask = "255.255.255." + Convert.ToString(value);
                }
                else if ((netWidth > 8) && (netWidth <= 16))
                {
                    // adjNetWidth ends as netWidth - 8, the host bits inside the third octet.
                    // Prefix 20: netWidth 12, 16-12 = 4, 8-4 = 4, sum 1+2+4+8 = 15, octet 240,
                    // result 255.255.240.0.
                    int adjNetWidth = 16 - netWidth;
                    adjNetWidth = 8 - adjNetWidth;
                    for (int i = 0; i < adjNetWidth; i++)
                    {
                        netVal = netVal + Math.Pow(2, i);
                    }
                    double value = 255 - netVal;
                    subnetMask = "255.255." + Convert.ToString(value) + ".0";
                }
                else if ((netWidth > 16) && (netWidth <= 24))
                {
                    // Same pattern one octet up: prefix 12 gives netWidth 20, 4 host bits, octet
                    // 240 and the result 255.240.0.0.
                    int adjNetWidth = 24 - netWidth;
                    adjNetWidth = 8 - adjNetWidth;
                    for (int i = 0; i < adjNetWidth; i++)
                    {
                        netVal = netVal + Math.Pow(2, i);
                    }
                    double value = 255 - netVal;
                    subnetMask = "255." + Convert.ToString(value) + ".0.0";
                }
                else if ((netWidth > 24) && (netWidth <= 32))
                {
                    int adjNetWidth = 32 - netWidth;
                    adjNetWidth = 8 - adjNetWidth;
                    for (int i = 0; i < adjNetWidth; i++)
                    {
                        netVal = netVal + Math.Pow(2, i);
                    }
                    subnetMask = Convert.ToString(255 - netVal) + ".0.0.0";
                }
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, "Manufacturer-> getSubnetAddressFromIPNetMask() exception ->", false);
                subnetMask = string.Empty;
            }
            return subnetMask;
        }
        public int getPrefixLengthFromSubnet(string mask)
        {
            int prefixLength = 0;
            try
            {
                var ipParts = mask.Split(new char[] { '.' });
                foreach (var octet in ipParts)
                {
                    // Shifting right until the octet reaches zero adds its low bit each round.
                    // byte.Parse throws on text outside 0..255, and the catch then returns the
                    // count reached so far; a null mask fails on Split and gives 0.
                    for (byte mask1 = byte.Parse(octet); mask1 != 0; mask1 >>= 1)
                    {
                        prefixLength += mask1 & 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, "Manufacturer-> getPrefixLengthFromSubnet() exception ->", true);
            }
            return prefixLength;
        }
        /// <summary>
        /// Replaces a user's password. It authenticates with the current username and password,
        /// then sends SetUser with a single User carrying the same name and newPassword. Returns
        /// true only when SetUser comes back without throwing; any failure, including a bad port
        /// string or a rejected login, is logged and gives false.
        /// </summary>
        internal virtual bool ChangeCredentials(string username, string password, string newPassword, string ipAddress, string port)
        {
            try
            {
                var binding = this.CustomDeviceBinding();

                var deviceUri = new UriBuilder("http:/onvif/device_service");
                deviceUri.Host = ipAddress;
                deviceUri.Port = Convert.ToInt32(port);
                
                // If the clock read inside CreateDeviceByWSAuthentication fails, the client comes
                // back without the digest behavior and SetUser goes out without it.
                var device = this.CreateDeviceByWSAuthentication(username, password, binding, deviceUri);
                User[] users = new User[1];
                users[0] = new User();
                users[0].Username = username;
                users[0].Password = newPassword;
                device.SetUser(users);
                return true;
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, "Manufacturer-> ChangeCredentials() exception ->", true);
                return false;
            }

        }
        /// <summary>
        /// Applies port, gateway and IPv4 settings from networkSettings to the device, in that
        /// order, and records the outcome in the flags of the ref argument. The port goes first
        /// because the later calls must reach the device through a client rebuilt for the new port.
        /// Returns true on every path, so callers learn what happened only from IsPortChanged,
        /// IsGatewayChanged and IsIPAddressChanged.
        /// </summary>
        internal virtual bool UpdateDeviceNetworkSettings(DeviceInputsInfo selectedDevice, ref NetworkSettings networkSettings)
        {
            try
            {
                var binding = this.CustomDeviceBinding();
                var deviceUri = new UriBuilder("http:/onvif/device_service");
                bool DHCPIPAddress = false;
                // The target is DHCP only when Ipmode equals the enum name text exactly; any other
                // value, including Manual, is treated as a static address.
                if (networkSettings.Ipmode == IPAddressExtensions.IpModEnum.DHCP.ToString())
                {
                    DHCPIPAddress = true;
                }
                deviceUri.Host = selectedDevice.IpAddress;
                deviceUri.Port = Convert.ToInt32(selectedDevice.Port);
                // Client on the current port. Inside the port block it is replaced by a client on
                // the new port, even when the check there fails, and the gateway and interface
                // calls use whichever client is current.
                var device = this.CreateDeviceByWSAuthentication(selectedDevice.Username, selectedDevice.Password, binding, deviceUri);
                var networkProtocols = device.GetNetworkProtocols();
                if (networkSettings.Port != selectedDevice.Port)
                {
                    // Every protocol entry named HTTP is enabled and given the new port as its
                    // first port; the other protocols keep their settings.
                    foreach (var item in networkProtocols)
                    {
                        if (item.Name.ToString() == "HTTP")
                        {
                            item.Enabled = true;
                            // Assumes the HTTP entry lists at least one port; an empty Port array
                            // throws, and the outer catch then skips all later steps.
                            item.Port[0] = Convert.ToInt32(networkSettings.Port);
                        }
                    }
                    // The whole list is sent back, so unchanged protocols are rewritten with the
                    // values just read.
                    device.SetNetworkProtocols(networkProtocols);
                    try
                    {
                        // Waits one second before rebuilding the client on the new port and
                        // reading the protocols again to confirm the change.
                        Thread.Sleep(1000);
                        deviceUri.Port = Convert.ToInt32(networkSettings.Port);
                        device = this.CreateDeviceByWSAuthentication(selectedDevice.Username, selectedDevice.Password, binding, deviceUri);
                        var networkProtocol = device.GetNetworkProtocols();
                        // The confirmation compares the first port of the first protocol in the
                        // returned list with the requested port; IsPortChanged is set only on a
                        // match.
                        if (networkProtocol != null && networkProtocol[0].Port[0] == Convert.ToInt32(networkSettings.Port))
                        {
                            networkSettings.IsPortChanged = true;
                        }
                        else
                        {
                            Log.Writelog("Manufacturer->UpdateDeviceNetworkSettings()->port number not updated.");
                        }
                    }
                    catch (Exception ex)
                    {
                        networkSettings.IsPortChanged = false;
                        Log.LogExp(ex, "Manufacturer->UpdateDeviceNetworkSettings()-> Failed at checking port is changed or not exception->", true);
                    }
                }
                //SetNetworkDefaultGateway
                if (!DHCPIPAddress)
                {
                    // In manual mode the gateway is written when the device was on DHCP before or
                    // the gateway text differs; an unchanged static gateway is left alone, and
                    // IsGatewayChanged keeps its prior value.
                    if (selectedDevice.IpMode == IPAddressExtensions.IpModEnum.DHCP.ToString() || selectedDevice.Gateway != networkSettings.Gateway)
                    {
                        string[] gateWay = new string[1];
                        gateWay[0] = networkSettings.Gateway;
                        device.SetNetworkDefaultGateway(gateWay);
                        networkSettings.IsGatewayChanged = true;
                    }
                }
                // Under DHCP no gateway call is made, and the flag is still set to true.
                if (DHCPIPAddress)
                {
                    networkSettings.IsGatewayChanged = true;
                }

                //Set IP Address/ Subnetmask
                var networkData = device.GetNetworkInterfaces();
                // The request carries only IPv4: Enabled is true, DHCP follows the target mode,
                // and a manual address is included only when it is built below.
                var networkIntSet = new NetworkInterfaceSetConfiguration();
                var ipv4 = new IPv4NetworkInterfaceSetConfiguration();
                ipv4.Enabled = true;
                if (!DHCPIPAddress)
                {
                    // A manual address is built only when something changes; otherwise ipv4.Manual
                    // stays null and the manual-mode check below skips the update.
                    if (selectedDevice.IpMode == IPAddressExtensions.IpModEnum.DHCP.ToString() || networkSettings.IpAddress != selectedDevice.IpAddress
                                    || networkSettings.SubnetMask != selectedDevice.SubnetMask)
                    {
                        PrefixedIPv4Address prefixedIPv4Address = new PrefixedIPv4Address();
                        prefixedIPv4Address.Address = networkSettings.IpAddress;
                        prefixedIPv4Address.PrefixLength = getPrefixLengthFromSubnet(networkSettings.SubnetMask);
                        PrefixedIPv4Address[] manualAddress = new PrefixedIPv4Address[1];
                        manualAddress[0] = prefixedIPv4Address;
                        ipv4.Manual = manualAddress;
                    }
                }
                ipv4.DHCP = DHCPIPAddress;
                ipv4.EnabledSpecified = true;
                networkIntSet.Enabled = true;
                networkIntSet.IPv4 = ipv4;
                // DHCPSpecified takes the same value as DHCP, so for a static target the
                // serializer omits the DHCP element instead of sending false; EnabledSpecified
                // above makes Enabled appear in the request.
                networkIntSet.IPv4.DHCPSpecified = DHCPIPAddress;
                bool? ipAddressStatus = null;
                try
                {
                    // Two cases skip the call and set the status to false: staying on DHCP, or a
                    // manual target with nothing changed (ipv4.Manual still null). Setting false
                    // instead of leaving null also keeps the eth0 fallback below from running.
                    if ((selectedDevice.IpMode == IPAddressExtensions.IpModEnum.DHCP.ToString() && networkSettings.Ipmode == IPAddressExtensions.IpModEnum.DHCP.ToString())
                        || (networkSettings.Ipmode == IPAddressExtensions.IpModEnum.Manual.ToString() && ipv4.Manual == null))
                    {
                        ipAddressStatus = false;
                    }
                    else
                    {
                        // Uses the token of the first interface read above; if networkData is null
                        // or empty, or the call faults, the catch leaves the status null.
                        ipAddressStatus = device.SetNetworkInterfaces(networkData[0].token, networkIntSet);
                        Log.Writelog(string.Format("Manufacturer->UpdateDeviceNetworkSettings()->SetNetworkInterfaces system generated token status : {0}", ipAddressStatus));
                    }
                }
                catch (Exception ex)
                {
                    Log.LogExp(ex, "Manufacturer->UpdateDeviceNetworkSettings()-> SetNetworkInterfaces failed exception ->", true);
                }
                // A null status means the token-based call threw, so the call is retried with the
                // fixed token eth0; an exception from this retry goes to the outer catch, and
                // IsIPAddressChanged is then not set.
                if (ipAddressStatus == null)
                {
                    ipAddressStatus = device.SetNetworkInterfaces("eth0", networkIntSet);
                    Log.Writelog(string.Format("Manufacturer->UpdateDeviceNetworkSettings()->SetNetworkInterfaces  with eth0 token done : {0}", ipAddressStatus));
                }
                // SetNetworkInterfaces returns the ONVIF RebootNeeded flag, and the device is
                // rebooted only when it reports true.
                if (ipAddressStatus == true)
                {
                    Log.Writelog("Manufacturer->UpdateDeviceNetworkSettings()-> device reboot started.....");
                    device.SystemReboot();
                    Log.Writelog("Manufacturer->UpdateDeviceNetworkSettings()-> device reboot completed.");
                }
                // Set once the interface step finishes without an exception, including the paths
                // where no address was sent.
                networkSettings.IsIPAddressChanged = true;
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, "Manufacturer->UpdateDeviceNetworkSettings()-> exception->", true);
            }


            // Exceptions are logged in the catch and show up only as unset flags on
            // networkSettings, never in this return value.
            return true;
        }




        /// <summary>
        /// Builds the SOAP 1.2 text-over-HTTP binding that every client here uses. The HTTP
        /// transport requests Digest authentication, which the HttpDigest credentials set in
        /// CreateDevice and CreateDeviceByDigestAuthentication depend on.
        /// </summary>
        public System.ServiceModel.Channels.Binding CustomDeviceBinding()
        {
            // Buffer and message limits are raised to int.MaxValue so large replies are not
            // rejected by WCF's default 64 KB message size limit.
            var httpTransport = new HttpTransportBindingElement
            {
                AuthenticationScheme = AuthenticationSchemes.Digest,
                MaxBufferPoolSize = 524288,
                MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue
            };

            // Reader quotas cap XML nesting at 32 levels and arrays at 16384 while leaving string
            // content unlimited.
            var encoding = new TextMessageEncodingBindingElement
            {
                MessageVersion = System.ServiceModel.Channels.MessageVersion.Soap12,
                MaxReadPoolSize = 64,
                MaxWritePoolSize = 16,
                WriteEncoding = System.Text.Encoding.UTF8,
                ReaderQuotas =
                {
                    MaxDepth = 32,
                    MaxStringContentLength = int.MaxValue,
                    MaxArrayLength = 16384,
                    MaxBytesPerRead = 4096,
                    MaxNameTableCharCount = 16384
                }
            };

            var customBinding = new CustomBinding(encoding, httpTransport);
            // This is a process-wide static setting: turning off Expect: 100-continue affects
            // every later ServicePointManager-based HTTP connection in the process, not only this
            // binding.
            ServicePointManager.Expect100Continue = false;
            return customBinding;
        }

        /// <summary>
        /// Plain HTTP Digest client. Credentials are attached only for a non-empty password, so an
        /// empty password yields an anonymous client; the username is logged, the password is not.
        /// </summary>
        public DeviceClient CreateDevice(string usernameParam, string passwordParam, System.ServiceModel.Channels.Binding binding, System.UriBuilder deviceUri)
        {
            Log.Writelog(" camera " + deviceUri + " Username " + usernameParam);
            var device = new DeviceClient(binding, new System.ServiceModel.EndpointAddress(deviceUri.ToString()));
            if (!string.IsNullOrEmpty(passwordParam))
            {
                device.ClientCredentials.HttpDigest.ClientCredential.UserName = usernameParam;
                device.ClientCredentials.HttpDigest.ClientCredential.Password = passwordParam;
                device.ClientCredentials.HttpDigest.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Impersonation;
            }

            return device;
        }


        /// <summary>
        /// Same construction as CreateDevice, without the log line.
        /// </summary>
        public DeviceClient CreateDeviceByDigestAuthentication(string usernameParam, string passwordParam, System.ServiceModel.Channels.Binding binding, System.UriBuilder deviceUri)
        {
            var device = new DeviceClient(binding, new System.ServiceModel.EndpointAddress(deviceUri.ToString()));
            if (!string.IsNullOrEmpty(passwordParam))
            {
                device.ClientCredentials.HttpDigest.ClientCredential.UserName = usernameParam;
                device.ClientCredentials.HttpDigest.ClientCredential.Password = passwordParam;
                device.ClientCredentials.HttpDigest.AllowedImpersonationLevel = System.Security.Principal.TokenImpersonationLevel.Impersonation;
            }

            return device;
        }

        /// <summary>
        /// Builds a client that attaches the username and password through PasswordDigestBehavior,
        /// together with the camera's own clock time. A first anonymous client reads
        /// GetSystemDateAndTime. It is then closed and a fresh client receives the behaviors,
        /// because WCF endpoint behaviors must be added before the channel opens.
        /// </summary>
        public DeviceClient CreateDeviceByWSAuthentication(string usernameParam, string passwordParam, System.ServiceModel.Channels.Binding binding, System.UriBuilder deviceUri)
        {
            var device = new DeviceClient(binding, new System.ServiceModel.EndpointAddress(deviceUri.ToString()));
            try
            {
                if (!string.IsNullOrEmpty(passwordParam))
                {
                    // The device time is read without credentials; a null reply makes GetDatetime
                    // fall back to the local clock.
                    DateTime serviceTime = GetDatetime(device.GetSystemDateAndTime());
                    Log.Writelog(" camera " + deviceUri + " Datetime " + serviceTime.ToString("yyyy-MM-ddTHH:mm:ssZ"));
                    device.Close();
                    device = new DeviceClient(binding, new System.ServiceModel.EndpointAddress(deviceUri.ToString()));
                    Log.Writelog(" camera " + deviceUri + " Username " + usernameParam);
                    string deviceTime = serviceTime.ToString("yyyy-MM-ddTHH:mm:ssZ");

                    PasswordDigestBehavior behavior = new PasswordDigestBehavior(usernameParam, passwordParam, deviceTime);
                    device.Endpoint.Behaviors.Add(behavior);
                    // MustUnderstandBehavior(false) stops the client from rejecting replies whose
                    // SOAP headers it does not process.
                    MustUnderstandBehavior must = new MustUnderstandBehavior(false);
                    device.Endpoint.EndpointBehaviors.Add(must);
                }
                else
                {
                    // An empty password gives an anonymous client with no behaviors attached.
                    Log.Writelog($"Manufacturer->Device object created without authentication : {deviceUri?.Host},port number: {deviceUri?.Port},User name: {deviceUri?.UserName} because password is null");
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as the clock request timing out, is only logged. The client
                // returned is then the first anonymous one, or the fresh one without behaviors if
                // the failure came after it was created.
                Log.LogExp(ex, "Manufacturer->CreateDeviceByWSAuthentication()-> exception->", true);
            }
            return device;
        }
        /// <summary>
        /// Anonymous client for probing devices. Only MustUnderstandBehavior(false) is attached, so
        /// replies carrying unprocessed mustUnderstand headers are still accepted.
        /// </summary>
        public DeviceClient CreateDeviceClientWithoutCredential(System.ServiceModel.Channels.Binding binding, System.UriBuilder deviceUri)
        {
            var device = new DeviceClient(binding, new System.ServiceModel.EndpointAddress(deviceUri.ToString()));
            try
            {
                device = new DeviceClient(binding, new System.ServiceModel.EndpointAddress(deviceUri.ToString()));
                MustUnderstandBehavior must = new MustUnderstandBehavior(false);
                device.Endpoint.EndpointBehaviors.Add(must);
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, "Manufacturer->CreateDeviceByWSAuthentication()-> exception->", true);
            }
            return device;
        }
        /// <summary>
        /// Converts the ONVIF UTCDateTime into a DateTime of kind Utc, whole seconds only. A null
        /// argument gives DateTime.Now, which is local time; an out-of-range field such as month 13
        /// makes the constructor throw, which reaches the caller's catch.
        /// </summary>
        public DateTime GetDatetime(SystemDateTime systemDateTime)
        {
            if (systemDateTime == null) return DateTime.Now;

            return new DateTime(
                systemDateTime.UTCDateTime.Date.Year,
                systemDateTime.UTCDateTime.Date.Month,
                systemDateTime.UTCDateTime.Date.Day,
                systemDateTime.UTCDateTime.Time.Hour,
                systemDateTime.UTCDateTime.Time.Minute,
                systemDateTime.UTCDateTime.Time.Second,
                DateTimeKind.Utc);
        }
        /// <summary>
        /// Connects with WS authentication and hands the client to UpgradeFirmware. This catch sees
        /// only failures before that call, such as a non-numeric port, because UpgradeFirmware
        /// catches its own; it then returns a fresh FirmwareUpgradeResponse.
        /// </summary>
        internal virtual async Task<FirmwareUpgradeResponse> UpgradeDeviceFirmware(DeviceInputsInfo selectedDevice, string firmwareFile,byte[] firmwareFileByteArray  )
        {
            var firmwareUpgradeResponse = new FirmwareUpgradeResponse();
            try
            {
                var binding = this.CustomDeviceBinding();
                var deviceUri = new UriBuilder("http:/onvif/device_service");
                deviceUri.Host = selectedDevice.IpAddress;
                deviceUri.Port = Convert.ToInt32(selectedDevice.Port);
                var device = this.CreateDeviceByWSAuthentication(selectedDevice.Username, selectedDevice.Password, binding, deviceUri);
                Log.Writelog(string.Format("Manufacturer->Firmware upgrade started for device : {0},port number: {1},User name: {2}", deviceUri?.Host, deviceUri?.Port, deviceUri?.UserName));
                return await UpgradeFirmware(device, firmwareFile, selectedDevice.manufactureType, selectedDevice.Username, selectedDevice.Password, firmwareFileByteArray);
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, "Manufacturer->UpgradeDeviceFirmware()-> exception->", true);
            }
            return firmwareUpgradeResponse;
        }
        /// <summary>
        /// Works in two modes keyed on firmwareFile. An empty name reads the current firmware
        /// version and reports success. Any other name uploads firmwareFileByteArray to the URI
        /// given by StartFirmwareUpgrade. The name is only tested for emptiness; the bytes always
        /// come from the array. A 401 gets one Digest-authenticated retry, and exceptions end in
        /// the catch with IsFirmwareUpgraded false.
        /// </summary>
        public async Task<FirmwareUpgradeResponse> UpgradeFirmware(DeviceClient device, string firmwareFile, global::VIManager.CameraManufacturer.ManufactureType manufactureType, string Username, string Password,byte[] firmwareFileByteArray)
        {
            var firmwareUpgradeResponse = new FirmwareUpgradeResponse();
            try
            {
                string firmwareVersion = string.Empty;
                string model = string.Empty;
                string hardwareId = string.Empty;
                string serialNumber = string.Empty;
                // Endpoint details and credentials are copied first, so even a failed response
                // identifies the device and the login used.
                firmwareUpgradeResponse.IpAddress = device.Endpoint.ListenUri.Host;
                firmwareUpgradeResponse.manufacturerType = manufactureType;
                firmwareUpgradeResponse.Port = Convert.ToString(device.Endpoint.ListenUri.Port);
                firmwareUpgradeResponse.Username = Username;
                firmwareUpgradeResponse.Password = Password;
                // Query mode: the return value of GetDeviceInformation, the manufacturer, is
                // discarded and only the firmware version is reported.
                if (string.IsNullOrEmpty(firmwareFile))
                {
                    Log.Writelog("Manufacturer->UpgradeFirmware()->Getting updated firmware version details...");
                    device.GetDeviceInformation(out model, out firmwareVersion, out serialNumber, out hardwareId);
                    firmwareUpgradeResponse.UpgradedFirmwareVersion = firmwareVersion;
                    firmwareUpgradeResponse.IsFirmwareUpgraded = true;
                    Log.Writelog("Manufacturer->UpgradeFirmware()-> Updated firmware version details recieved.");
                    return firmwareUpgradeResponse;
                }
                // Returns the URI to post the image to, plus a delay to wait before uploading and
                // the expected downtime afterwards, both as duration strings.
                var uploadURI = device.StartFirmwareUpgrade(out string uploadDelay, out string expectedDownTime);
                Log.Writelog($"Manufacturer->UpgradeFirmware()->StartFirmwareUpgrade  uploadURI : {uploadURI}, UploadDelay :{uploadDelay},ExpectedDownTime :{expectedDownTime}");
                // Without an upload URI nothing is sent, and the response is returned without
                // IsFirmwareUpgraded being set.
                if (string.IsNullOrEmpty(uploadURI))
                {
                    return firmwareUpgradeResponse;
                }
                // The delay is honored only when the string contains S: if Common.GetDigits yields
                // 5, the thread sleeps 5000 ms. Durations without an S are not waited for.
                if (!string.IsNullOrEmpty(uploadDelay))
                {
                    int delay = Common.GetDigits(uploadDelay);
                    if (uploadDelay.Contains("S"))
                    {
                        delay = delay * 1000;
                        System.Threading.Thread.Sleep(delay);
                    }
                }

                using HttpClient client = new HttpClient();
                // A 30-minute client timeout leaves room for uploading a large image.
                client.Timeout = TimeSpan.FromMinutes(30.0); // Timeout in 30 minutes
                bool IsvalidFile = true;
                // Builds the POST carrying the image bytes; IsvalidFile comes back false for an
                // empty array.
                HttpRequestMessage request = GetHttpRequest(uploadURI, firmwareFile, out IsvalidFile, firmwareFileByteArray);
                // Preemptive Basic credentials are attached only for an absolute https upload URI,
                // so they never go out in Basic form over plain http; http uploads depend on the
                // Digest retry below.
                if (request?.RequestUri != null && request.RequestUri.IsAbsoluteUri &&
                    string.Equals(request.RequestUri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
                {
                    var byteArray = new ASCIIEncoding().GetBytes(Username + ":" + Password);
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                }
                if (!IsvalidFile)
                {
                    Log.Writelog("Manufacturer->UpgradeFirmware()->Firmware file is invalid");
                    firmwareUpgradeResponse.ResponseMessage = "Invalid File";
                    return firmwareUpgradeResponse;
                }
                // Supplies the Digest header parsing and building used on both retry paths below.
                var digestHelper = new BuildDigestRequest();
                Log.Writelog(string.Format("Manufacturer->UpgradeFirmware()->Sending request for : {0} method type :{1}",request?.RequestUri,request?.Method));
                HttpResponseMessage partialResponse = null;
                try
                {
                    // First attempt, blocking on Result; a 401 that arrives as a normal response
                    // is handled after this try.
                    partialResponse = client.SendAsync(request).Result;
                    Log.Writelog("Manufacturer->UpgradeFirmware()-> response " + partialResponse.StatusCode.ToString());
                }
                catch (WebException ex)
                {
                    Log.LogExp(ex, "Manufacturer->UpgradeFirmware()-> req Failed WebException ", true);
                    if (ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.Unauthorized)
                    {
                        
                            Log.Writelog("Manufacturer->UpgradeFirmware()-> req Failed StatusCode" + ((HttpWebResponse)ex.Response).StatusCode.ToString());
                    }
                    // When a WebException carries a 401, the WWW-Authenticate header is parsed for
                    // realm, nonce and qop, and the upload is resent once with an MD5 Digest
                    // Authorization header.
                    if (ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> req Failed Start new request from Unauthorize Exception");
                        string authString = ex.Response.Headers["WWW-Authenticate"];
                        string realm = digestHelper.GrabHeaderVar("realm", authString);
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> req Failed Start new request from Unauthorize Exception  realm ");
                        string nonce = digestHelper.GrabHeaderVar("nonce", authString);
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> req Failed Start new request from Unauthorize Exception  nonce ");
                        string qop = digestHelper.GrabHeaderVar("qop", authString);
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> req Failed Start new request from Unauthorize Exception  qop ");
                        int nc = 1;
                        // Each retry uses a new client nonce with a nonce count of 1, since only
                        // one request is sent per server nonce.
                        string cnonce = CreateClientNonce();
                        string uri = request?.RequestUri?.PathAndQuery;
                        if (string.IsNullOrEmpty(uri))
                        {
                            uri = uploadURI;
                        }
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> req Failed Start new request from Unauthorize Exception  uri " + uri);
                        // A fresh HttpRequestMessage is needed because HttpClient refuses to send
                        // the same message instance twice.
                        request = GetHttpRequest(uploadURI, firmwareFile, out IsvalidFile, firmwareFileByteArray);
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> req Failed Start new request from Unauthorize Exception  request crated");
                        if (!IsvalidFile)
                        {
                            Log.Writelog("Manufacturer->UpgradeFirmware()->Firmware file is invalid");
                            firmwareUpgradeResponse.ResponseMessage = "Invalid File";
                            return firmwareUpgradeResponse;
                        }
                        var algorithm = "MD5";
                        var digestString =
                           digestHelper.BuildDigestHeader(firmwareUpgradeResponse.Username, firmwareUpgradeResponse.Password, HttpMethod.Post, uri, realm, algorithm, nonce, cnonce, qop, nc);
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> req Failed Start new request digest value " );
                        request.Headers.Add("Authorization", digestString);
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> req Failed Start new request from Unauthorize Exception  Authorization header added in req");
                        partialResponse = client.SendAsync(request).Result;
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> req Failed Start new request from Unauthorize Exception  Authorization response statuscode " + partialResponse?.StatusCode);

                    }
                }catch(Exception ex)
                {
                    Log.LogExp(ex, "Manufacturer->UpgradeFirmware()-> req Failed Exception ", true);
                    // Other exceptions are logged and rethrown to the outer catch, which reports
                    // IsFirmwareUpgraded false.
                    throw;
                }


                // A 401 that arrives as a normal response rebuilds the upload and answers the
                // challenge once.
                if (partialResponse?.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Log.Writelog("Manufacturer->UpgradeFirmware()-> Unauthorize response received new request started");
                    request = GetHttpRequest(uploadURI, firmwareFile, out IsvalidFile, firmwareFileByteArray);
                    Log.Writelog("Manufacturer->UpgradeFirmware()-> Unauthorize response received new request created");
                    if (!IsvalidFile)
                    {
                        Log.Writelog("Manufacturer->UpgradeFirmware()->Firmware file is invalid");
                        firmwareUpgradeResponse.ResponseMessage = "Invalid File";
                        return firmwareUpgradeResponse;
                    }
                    // built headers
                    System.Net.Http.Headers.AuthenticationHeaderValue challenge = partialResponse?.Headers.WwwAuthenticate.FirstOrDefault();

                    // Only the first WWW-Authenticate value is examined; a scheme other than
                    // Digest gets no retry, and the 401 response flows on to the status checks
                    // below.
                    Log.Writelog($"Challenged with scheme:  {challenge?.Scheme} ");


                    if (string.Compare(challenge?.Scheme, "Digest", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        Log.Writelog("Authentication challenge is not of type 'Digest'");
                    }
                    else
                    {
                        // DigestAuthenticationDetails parses the challenge parameter, and its
                        // indexer supplies qop, realm, nonce and algorithm; a missing algorithm is
                        // replaced below.
                        var challengeData =
                            new DigestAuthenticationDetails(challenge?.Parameter);

                        var qop = challengeData["qop"];
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> Unauthorize response received new request qop ");

                        var realm = challengeData["realm"];
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> Unauthorize response received new request realm ");
                        var nonce = challengeData["nonce"];
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> Unauthorize response received new request nonce ");

                        // A challenge without the field means MD5 (RFC 2617).
                        var algorithm = challengeData["algorithm"] ?? "MD5";
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> Unauthorize response received new request algorithm " + algorithm);

                        // The Digest uri field uses the path and query of the request URI, falling
                        // back to the full upload URI string when that is empty.
                        string uri = request?.RequestUri?.PathAndQuery;
                        if (string.IsNullOrEmpty(uri))
                        {
                            uri = uploadURI;
                            Log.Writelog("Manufacturer->UpgradeFirmware()-> req Failed Start new request from Unauthorize Exception  uri is null " );
                        }
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> req Failed Start new request from Unauthorize Exception  uri " + uri);
                        // Only MD5 is answered; for any other algorithm the request is still
                        // resent below, but without an Authorization header.
                        if (algorithm != "MD5")
                        {
                            Log.Writelog(
                                "Algorithm '{Algorithm}' unsupported; cannot respond to Digest auth challenge algorithm != MD5");
                        }
                        else
                        {
                            var cnonce = CreateClientNonce();
                            var nc = 1;
                            var digestString =
                               digestHelper.BuildDigestHeader(firmwareUpgradeResponse.Username, firmwareUpgradeResponse.Password, HttpMethod.Post, uri, realm, algorithm, nonce, cnonce, qop, nc);
                            request.Headers.Add("Authorization", digestString);
                            Log.Writelog("UpgradeFirmware Digest Auth header value " );
                        }
                        // Exactly one retry is made; if it also returns 401, the status checks
                        // below report it.
                        partialResponse = client.SendAsync(request).Result;
                        Log.Writelog("Manufacturer->UpgradeFirmware()-> Unauthorize response received new request response statuscode " + partialResponse?.StatusCode);
                    }
                }
                // If no response was ever assigned, this dereference throws and the catch reports
                // failure.
                Log.Writelog(string.Format("Manufacturer->UpgradeFirmware()->Request response recieved : {0}", partialResponse.IsSuccessStatusCode));
                int downTimeDuration = 0;
                // Downtime follows the same rule as the upload delay: the digits times 1000 when
                // the string contains S, otherwise the bare digit value.
                if (!string.IsNullOrEmpty(expectedDownTime))
                {
                    downTimeDuration = Common.GetDigits(expectedDownTime);
                    if (expectedDownTime.Contains("S"))
                    {
                        downTimeDuration *= 1000;// Seconds
                    }
                }
                Log.Writelog($"Manufacturer->UpgradeFirmware()-> Final downtime is : {downTimeDuration}");
                // The body is read even on success, since the failure branch below inspects it.
                string response = partialResponse.Content.ReadAsStringAsync().Result;
                Log.Writelog("Manufacturer->UpgradeFirmware()->  ReadAsStringAsync() request result  : " + response);

                // A success status code means the device took the image, whatever its body says; a
                // failing status with a body without "200" or "OK" is reported as an unsupported
                // file, any other failing status by its reason phrase.
                if (!partialResponse.IsSuccessStatusCode && !response.Contains("200") && response.IndexOf("OK", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    firmwareUpgradeResponse.ResponseMessage = "Unsupported firmware file";
                    return firmwareUpgradeResponse;
                }
                else if (!partialResponse.IsSuccessStatusCode)
                {
                    // A failing status whose body still mentions 200 or OK passes the HTTP reason
                    // phrase on as the message.
                    firmwareUpgradeResponse.ResponseMessage = partialResponse.ReasonPhrase;
                    return firmwareUpgradeResponse;
                }
                // ExpectedDownTime is an absolute local time: now plus the computed downtime in
                // milliseconds.
                var downTime = DateTime.Now.AddMilliseconds(downTimeDuration);
                firmwareUpgradeResponse.IpAddress = device.Endpoint.ListenUri.Host;
                firmwareUpgradeResponse.Port = Convert.ToString(device.Endpoint.ListenUri.Port);
                firmwareUpgradeResponse.Username = Username;
                firmwareUpgradeResponse.Password = Password;
                // firmwareVersion is still the empty string on the upload path, since
                // GetDeviceInformation runs only in query mode.
                firmwareUpgradeResponse.UpgradedFirmwareVersion = firmwareVersion;
                firmwareUpgradeResponse.ExpectedDownTime = downTime;
                firmwareUpgradeResponse.IsFirmwareUpgraded = true;
                Log.Writelog("Manufacturer->UpgradeFirmware()-> Firmware upgraded successfully...");
            }
            catch (Exception ex)
            {
                // Any exception, including a rethrow from the send block, marks the upgrade as
                // failed while keeping the fields already filled in.
                firmwareUpgradeResponse.IsFirmwareUpgraded = false;
                Log.LogExp(ex, "Manufacturer->UpgradeFirmware()-> exception->", true); 
            }
            return firmwareUpgradeResponse;
        }

        /// <summary>
        /// Random client nonce as a decimal string. Four random bytes form a uint, which is reduced
        /// modulo 9876599 and shifted by 123400, so values run from 123400 to 9999998.
        /// </summary>
        private static string CreateClientNonce()
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[4];
                rng.GetBytes(bytes);
                uint value = BitConverter.ToUInt32(bytes, 0);
                return (123400 + (int)(value % (9999999u - 123400u))).ToString();
            }
        }

        /// <summary>
        /// Builds a POST of the raw image as application/octet-stream to the given URI. An empty
        /// array yields a request without content and IsvalidFile false; firmwareFile is not read.
        /// </summary>
        public HttpRequestMessage GetHttpRequest(string uri, string firmwareFile, out bool IsvalidFile, byte[] firmwareFileByteArray)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, uri);
            // A null array throws here instead of returning false.
            if (firmwareFileByteArray.Length==0) {
                IsvalidFile = false;

            }
            else
            {
                IsvalidFile = true;
                request.Content = new ByteArrayContent(firmwareFileByteArray);
                request.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/octet-stream");
            }

            return request;
        }
        }

    }
