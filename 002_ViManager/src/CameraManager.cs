using System.Threading.Tasks;
using ViManager;
using VIManager.CameraManufacturer;

namespace VIManager
{
    /// <summary>
    /// One camera's handler: keeps its address and login and hands each job to its manufacturer.
    /// </summary>
    public class CameraManager
    {
        public string _ipAddress;
        public string _port;
        public string _username;
        public string _password;
        private readonly Manufacturer manufacturer;

        public CameraManager(ManufactureType manufactureType, string ipAddress, string port, string username, string password)
        {
            _ipAddress = ipAddress;
            _port = port;
            _username = username;
            _password = password;
            manufacturer = new OnvifManufacturer(manufactureType);
        }

        public DeviceNetworkData ValidateUserCredentials(DeviceInputsInfo deviceInputsInfo)
        {
            return manufacturer.ValidateCredentials(deviceInputsInfo);
        }

        public bool ChangeCredentials(string username, string password, string newPassword, string ipAddress, string port)
        {
            return manufacturer.ChangeCredentials(username, password, newPassword, ipAddress, port);
        }

        public Task<FirmwareUpgradeResponse> UpgradeDeviceFirmware(DeviceInputsInfo selectedDevice, string firmwareFile, byte[] firmwareFileByteArray)
        {
            return manufacturer.UpgradeDeviceFirmware(selectedDevice, firmwareFile, firmwareFileByteArray);
        }

        public bool UpdateDeviceNetworkSettings(DeviceInputsInfo selectedDevice, ref NetworkSettings networkSettings)
        {
            return manufacturer.UpdateDeviceNetworkSettings(selectedDevice, ref networkSettings);
        }
    }
}
