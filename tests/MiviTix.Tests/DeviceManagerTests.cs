using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CameraStandIn;
using MiviTix.Utils;
using ViManager.utilities;
using VIManager.CameraManufacturer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiviTix.Tests
{
    public class DeviceManagerTests
    {
        private readonly DeviceManager manager = DeviceManager.CreateDeviceManager();

        private static StandInCamera Camera(string ip, string model, string mac)
        {
            var camera = new StandInCamera(ip) { Model = model, MacAddress = mac, HostName = "cam-" + ip };
            camera.Users["admin"] = "Secret1!";
            return camera.Start();
        }

        private static DEVICE_INFO Row(string ip, string model, ManufactureType type, string firmware = null)
        {
            return new DEVICE_INFO
            {
                IpAddress1 = IPAddress.Parse(ip), IpAddress = ip.GetIpNumber(), ProductName = model,
                ManufactureType = type, FirmwareVersion = firmware, Port = "80"
            };
        }

        private void SetRows(params DEVICE_INFO[] rows)
        {
            manager.lstDevice_Info.Clear();
            rows.ToList().ForEach(manager.lstDevice_Info.Add);
        }

        private List<string> ShownIps()
        {
            return manager.lst.SelectMany(d => d.Items).SelectMany(g => g.Items).Select(r => r.strIpAddress).OrderBy(ip => ip).ToList();
        }

        [Fact]
        public async Task RefreshDevices_FindsTheCamerasAndGroupsThemByModel()
        {
            using (var first = Camera("127.0.2.1", "DOME-2", "00:50:1A:00:00:01"))
            using (var second = Camera("127.0.2.2", "DOME-2", "00:50:1A:00:00:02"))
            using (var third = Camera("127.0.2.3", "BULLET-5", "00:50:1A:00:00:03"))
            using (new DiscoveryResponder(37020, first, second, third))
            {
                await manager.RefreshDevices();

                Device root = Assert.Single(manager.lst);
                Assert.Equal(3, root.ParentItemCount);
                Assert.Equal(new[] { ("BULLET-5", 1), ("DOME-2", 2) }, root.Items.Select(g => (g.HardwareName, g.ItemCount)));
                DEVICE_INFO row = manager.lstDevice_Info.Single(r => r.strIpAddress == "127.0.2.2");
                Assert.Equal("00:50:1A:00:00:02", row.StrMacAddress);
                Assert.Equal("00501A000002", row.MacAddress.ToString());
                Assert.Equal("00:00:00", row.BootTime);
                Assert.Equal("cam-127.0.2.2", row.ServerName);
                Assert.Equal(ManufactureType.Onvif, row.ManufactureType);
            }
        }

        [Fact]
        public void SearchDevices_FiltersByTypeRangeTextAndExactIp()
        {
            SetRows(Row("127.0.3.1", "DOME-2", ManufactureType.Onvif), Row("127.0.3.2", "BULLET-5", ManufactureType.Onvif),
                Row("127.0.3.9", "BOX-1", ManufactureType.IP), Row("127.0.3.5", "TOP-1", ManufactureType.Topview));

            manager.SearchDevices(true, false, false, "...", "...", false, "");
            Assert.Equal(new[] { "127.0.3.1", "127.0.3.2", "127.0.3.5", "127.0.3.9" }, ShownIps());
            manager.SearchDevices(false, true, false, "...", "...", false, "");
            Assert.Equal(new[] { "127.0.3.1", "127.0.3.2" }, ShownIps());
            manager.SearchDevices(false, false, true, "...", "...", false, "");
            Assert.Equal(new[] { "127.0.3.5", "127.0.3.9" }, ShownIps());
            manager.SearchDevices(true, false, false, "127.0.3.2", "127.0.3.5", true, "");
            Assert.Equal(new[] { "127.0.3.2", "127.0.3.5" }, ShownIps());
            manager.SearchDevices(true, false, false, "127.0.3.2", "127.100.100.100", true, "");
            Assert.Equal(new[] { "127.0.3.2", "127.0.3.5", "127.0.3.9" }, ShownIps());
            manager.SearchDevices(true, false, false, "...", "...", false, "dome");
            Assert.Equal(new[] { "127.0.3.1" }, ShownIps());
            manager.SearchDevices(true, false, false, "...", "...", false, "127.0.3.9", true);
            Assert.Equal(new[] { "127.0.3.9" }, ShownIps());
        }

        [Fact]
        public void CheckFirmwareUpgrades_FlagsOnlyDevicesBehindTheLibrary()
        {
            FirmwareLibrary.Write("DOME_V1.2.0.bin", "DOME_V1.3.0.bin");
            SetRows(Row("127.0.4.1", "DOME-2", ManufactureType.Onvif, "V1.2.0"), Row("127.0.4.2", "DOME-2", ManufactureType.Onvif, "V1.3.0"));

            manager.CheckFirmwareUpgrades("127.0.4.1");
            manager.CheckFirmwareUpgrades("127.0.4.2");

            Assert.True(manager.lstDevice_Info[0].IsFirmwareUpgrade);
            Assert.True(manager.lstDevice_Info[0].IsFirmwareAvailableInLibrary);
            Assert.False(manager.lstDevice_Info[1].IsFirmwareUpgrade);
        }

        [Fact]
        public async Task InitialPassword_OnlyDefaultNextCamerasAreOfferedAndSet()
        {
            using (var fresh = new StandInCamera("127.0.2.11") { DefaultState = true }.Start())
            using (var configured = Camera("127.0.2.12", "NEXT-1", "00:50:1A:00:00:12"))
            using (var onvif = new StandInCamera("127.0.2.13") { DefaultState = true }.Start())
            {
                var rows = new List<DEVICE_INFO> { Row("127.0.2.14", "NEXT-1", ManufactureType.Next), Row("127.0.2.11", "NEXT-1", ManufactureType.Next), Row("127.0.2.12", "NEXT-1", ManufactureType.Next),
                    Row("127.0.2.13", "DOME-2", ManufactureType.Onvif) };

                List<DEVICE_INFO> defaults = await manager.GetDefaultNextDevices(rows);

                Assert.Equal(new[] { "127.0.2.11" }, defaults.Select(d => d.strIpAddress));
                Assert.True(manager.SetDefaultCredentials("First1!pw", "127.0.2.11"));
                Assert.False(fresh.DefaultState);
                Assert.Equal("First1!pw", fresh.Users["ADMIN"]);
                Assert.False(manager.SetDefaultCredentials("First1!pw", "127.0.2.12"));
            }
        }

        [Fact]
        public void ValidateAndChangeCredentials_FailWithAWrongPassword()
        {
            using (var camera = Camera("127.0.2.21", "DOME-2", "00:50:1A:00:00:21"))
            {
                SetRows(Row("127.0.2.21", "DOME-2", ManufactureType.Onvif));

                Assert.False(manager.validateDeviceCredentials("admin", "wrong", "127.0.2.21", "80", ManufactureType.Onvif));
                Assert.False(manager.validateDeviceCredentials("admin", "Secret1!", "0.0.0.0", "80", ManufactureType.Onvif));
                Assert.False(manager.ChangeDeviceCredentials("admin", "wrong", "Better2#", "127.0.2.21", "80", ManufactureType.Onvif));

                DEVICE_INFO row = manager.lstDevice_Info.Single();
                Assert.False(row.IsAuthorized);
                Assert.Equal("Failed to change device credentials", row.DeviceNotAuthorized);
                Assert.Equal("wrong", row.DevicePassword);
                Assert.Equal("Secret1!", camera.Users["admin"]);
            }
        }
    }

    /// <summary>
    /// Writes a firmware library into the application folder: one entry for the DOME-2 model
    /// whose files are named DOME_V{version}.bin.
    /// </summary>
    internal static class FirmwareLibrary
    {
        public static readonly string BaseDirectory = System.AppDomain.CurrentDomain.BaseDirectory;

        public static void Write(params string[] files)
        {
            string folder = BaseDirectory + "Firmware_Library_Uploads";
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            foreach (string file in files)
            {
                File.WriteAllText(Path.Combine(folder, file), file);
            }
            File.WriteAllText(BaseDirectory + "FirmwareLibrary.xml",
                "<FirmWareLibrary><Manufacturer Id=\"Onvif\"><Firmware Name=\"DOME_V#.bin\" Onvif=\"V\"><Model Name=\"DOME-2\"/></Firmware></Manufacturer></FirmWareLibrary>");
            DeviceManager manager = DeviceManager.CreateDeviceManager();
            manager.dictModelFirmware.Clear();
            manager.LoadXml();
        }
    }
}
