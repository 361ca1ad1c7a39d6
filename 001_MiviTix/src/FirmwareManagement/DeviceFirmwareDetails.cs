using System.Collections.Generic;
using VIManager.CameraManufacturer;

namespace MiviTix.FirmwareManagement
{
    /// <summary>
    /// One firmware entry of the firmware library: its manufacturer, the firmware series the
    /// device versions start with, and the models it fits.
    /// </summary>
    public class DeviceFirmwareDetails
    {
        public ManufactureType manufactureType { get; set; }
        public string OnvifFirmwareVer { get; set; }
        public List<string> DeviceModels { get; set; }
    }
}
