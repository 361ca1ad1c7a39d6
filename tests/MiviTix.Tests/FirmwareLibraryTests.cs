using System;
using System.IO;
using System.Linq;
using System.Net;
using MiviTix.Utils;
using VIManager.CameraManufacturer;
using Xunit;

namespace MiviTix.Tests
{
    public class FirmwareLibraryTests
    {
        private static readonly string BaseDirectory = FirmwareLibrary.BaseDirectory;

        [Fact]
        public void Backup_MovesTheLibraryAndDefinitionFileAsideAndToleratesMissingSources()
        {
            // The application folder as the program passes it, with its trailing separator (the
            // test host's BaseDirectory has none).
            string appFolder = BaseDirectory.TrimEnd('/') + "/";
            string library = BaseDirectory + "Firmware_Library_Uploads";
            Directory.CreateDirectory(library);
            File.WriteAllText(Path.Combine(library, "DOME_V1.3.0.bin"), "V1.3.0");
            File.WriteAllText(appFolder + "FirmwareLibrary.xml", "<FirmWareLibrary/>");
            var oldBackups = Directory.GetDirectories(appFolder, "Firmware_Library_Uploads_*").ToList();
            var oldDefinitions = Directory.GetFiles(appFolder, "FirmwareLibrary_*.XML").ToList();
            var helper = new UpdateFwLibAndDefinationFileHelper();
            // A file dialog may have moved the process's current directory elsewhere.
            string currentDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetTempPath();

            Assert.True(helper.backUpFwFileLibDefination(appFolder, 0));
            Assert.True(helper.backUpFwFileLibDefination(appFolder, 1));
            Environment.CurrentDirectory = currentDirectory;

            Assert.False(Directory.Exists(library));
            string backup = Assert.Single(Directory.GetDirectories(appFolder, "Firmware_Library_Uploads_*").Except(oldBackups));
            Assert.Matches(@"_\d{14}$", backup);
            Assert.True(File.Exists(Path.Combine(backup, "DOME_V1.3.0.bin")));
            Assert.False(File.Exists(appFolder + "FirmwareLibrary.xml"));
            string definition = Assert.Single(Directory.GetFiles(appFolder, "FirmwareLibrary_*.XML").Except(oldDefinitions));
            File.Delete(definition);
            Directory.Delete(backup, true);

            Assert.True(helper.backUpFwFileLibDefination(appFolder, 0));
            Assert.True(helper.backUpFwFileLibDefination(appFolder, 1));
        }

        [Fact]
        public void ReloadingTheLibrary_FlagsADeviceForANewerFile()
        {
            DeviceManager manager = DeviceManager.CreateDeviceManager();
            FirmwareLibrary.Write("DOME_V1.2.0.bin");
            manager.lstDevice_Info.Clear();
            var device = new DEVICE_INFO { IpAddress1 = IPAddress.Parse("127.0.4.9"), ProductName = "DOME-2", ManufactureType = ManufactureType.Onvif, FirmwareVersion = "V1.2.0" };
            manager.lstDevice_Info.Add(device);
            manager.CheckFirmwareUpgrades("127.0.4.9");
            Assert.False(device.IsFirmwareUpgrade);

            File.WriteAllText(BaseDirectory + "Firmware_Library_Uploads/DOME_V1.4.1.bin", "V1.4.1");
            manager.dictModelFirmware.Clear();
            manager.LoadXml();
            manager.CheckFirmwareUpgrades("127.0.4.9");

            Assert.True(device.IsFirmwareUpgrade);
        }
    }
}
