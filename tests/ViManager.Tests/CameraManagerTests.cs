using System.Text;
using System.Threading.Tasks;
using CameraStandIn;
using VIManager;
using VIManager.CameraManufacturer;
using Xunit;

namespace ViManager.Tests
{
    public class CameraManagerTests
    {
        private static StandInCamera Camera(string ip)
        {
            var camera = new StandInCamera(ip)
            {
                Model = "DOME-2", FirmwareVersion = "V1.2.0", SerialNumber = "SN42", HardwareId = "HW7",
                MacAddress = "00:50:1A:3C:19:08", Gateway = "127.0.1.254", PrefixLength = 24, HostName = "dome"
            };
            camera.Users["admin"] = "Secret1!";
            return camera.Start();
        }

        private static DeviceInputsInfo Inputs(StandInCamera camera, string password)
        {
            return new DeviceInputsInfo("admin", password, camera.IpAddress, camera.HttpPort.ToString(),
                camera.Gateway, "255.255.255.0", ManufactureType.Onvif, "Static");
        }

        private static CameraManager Manager(StandInCamera camera, string password)
        {
            return new CameraManager(ManufactureType.Onvif, camera.IpAddress, camera.HttpPort.ToString(), "admin", password);
        }

        [Fact]
        public void ValidateCredentials_ReadsTheDeviceWithTheRightPasswordOnly()
        {
            using (var camera = Camera("127.0.1.1"))
            {
                DeviceNetworkData data = Manager(camera, "Secret1!").ValidateUserCredentials(Inputs(camera, "Secret1!"));

                Assert.NotNull(data);
                Assert.Equal(("DOME-2", "V1.2.0", "SN42", "HW7"), (data.Model, data.FirmwareVersion, data.SerialNumber, data.HardwareId));
                Assert.Equal(("00:50:1A:3C:19:08", "127.0.1.254", "255.255.255.0", "dome"), (data.MacAddress, data.NetworkDefaultGateway, data.SubnetMask, data.HostName));
                Assert.False(data.IsDHCP);
                Assert.Null(Manager(camera, "wrong").ValidateUserCredentials(Inputs(camera, "wrong")));
            }
        }

        [Fact]
        public void ChangeCredentials_NewPasswordValidatesAndOldDoesNot()
        {
            using (var camera = Camera("127.0.1.2"))
            {
                var manager = Manager(camera, "Secret1!");

                Assert.True(manager.ChangeCredentials("admin", "Secret1!", "Better2#", camera.IpAddress, "80"));

                Assert.NotNull(manager.ValidateUserCredentials(Inputs(camera, "Better2#")));
                Assert.Null(manager.ValidateUserCredentials(Inputs(camera, "Secret1!")));
                Assert.False(manager.ChangeCredentials("admin", "Secret1!", "Third3$", camera.IpAddress, "80"));
            }
        }

        [Fact]
        public void UpdateNetworkSettings_PortGatewayAndAddressAreApplied()
        {
            using (var camera = Camera("127.0.1.3"))
            {
                var settings = new NetworkSettings { IpAddress = "127.0.1.30", Port = "8080", Gateway = "127.0.1.1", SubnetMask = "255.255.0.0", Ipmode = "Manual" };
                var bootTime = camera.BootTime;
                System.Threading.Thread.Sleep(20);

                Manager(camera, "Secret1!").UpdateDeviceNetworkSettings(Inputs(camera, "Secret1!"), ref settings);

                Assert.True(settings.IsPortChanged);
                Assert.Equal(8080, camera.HttpPort);
                Assert.True(settings.IsGatewayChanged);
                Assert.Equal("127.0.1.1", camera.Gateway);
                Assert.True(settings.IsIPAddressChanged);
                Assert.Equal(("127.0.1.30", 16, false), (camera.Address, camera.PrefixLength, camera.Dhcp));
                Assert.True(camera.BootTime > bootTime);
                var inputs = Inputs(camera, "Secret1!");
                Assert.Equal("255.255.0.0", Manager(camera, "Secret1!").ValidateUserCredentials(inputs).SubnetMask);
            }
        }

        [Fact]
        public async Task UpgradeFirmware_PassesTheDigestChallengeAndReadsTheNewVersionBack()
        {
            using (var camera = Camera("127.0.1.4"))
            {
                var manager = Manager(camera, "Secret1!");
                var inputs = Inputs(camera, "Secret1!");

                FirmwareUpgradeResponse upload = await manager.UpgradeDeviceFirmware(inputs, "DOME_V1.3.0.bin", Encoding.UTF8.GetBytes("V1.3.0"));
                Assert.True(upload.IsFirmwareUpgraded, upload.ResponseMessage);
                Assert.Equal("V1.3.0", camera.FirmwareVersion);

                FirmwareUpgradeResponse readBack = await manager.UpgradeDeviceFirmware(inputs, string.Empty, new byte[0]);
                Assert.True(readBack.IsFirmwareUpgraded);
                Assert.Equal("V1.3.0", readBack.UpgradedFirmwareVersion);

                // A challenge without algorithm means MD5; a plain 200 with another body is success too.
                camera.DigestAlgorithm = null;
                Assert.True((await manager.UpgradeDeviceFirmware(inputs, "DOME_V1.3.1.bin", Encoding.UTF8.GetBytes("V1.3.1"))).IsFirmwareUpgraded);
                camera.UploadAnswer = "";
                Assert.True((await manager.UpgradeDeviceFirmware(inputs, "DOME_V1.3.2.bin", Encoding.UTF8.GetBytes("V1.3.2"))).IsFirmwareUpgraded);
                Assert.Equal("V1.3.2", camera.FirmwareVersion);

                FirmwareUpgradeResponse empty = await manager.UpgradeDeviceFirmware(inputs, "DOME_V1.4.0.bin", new byte[0]);
                Assert.False(empty.IsFirmwareUpgraded);
                Assert.Equal("Invalid File", empty.ResponseMessage);
            }
        }
    }
}
