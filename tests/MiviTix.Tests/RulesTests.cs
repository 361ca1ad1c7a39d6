using System.Collections;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using MiviTix.NetworkInterfaceConfig;
using Xunit;

namespace MiviTix.Tests
{
    public class RulesTests
    {
        [Theory]
        [InlineData("...", "127.0.0.9", "80", "Please enter start IP address range")]
        [InlineData("127.0.0", "127.0.0.9", "80", "127.0.0 is invalid IP address")]
        [InlineData("127.0.0.1", "...", "80", "Please enter end IP address range")]
        [InlineData("127.0.0.1", "127.0.0.256", "80", "127.0.0.256 is invalid IP address")]
        [InlineData("127.0.0.1", "127.0.0.9", "", "Please enter Port")]
        [InlineData("127.0.0.1", "127.0.0.9", "http", "http Invalid Port")]
        [InlineData("127.0.0.1", "127.0.0.9", "65536", "65536 Invalid Port")]
        [InlineData("127.0.0.1", "127.1.0.9", "80", "End IP Address does not belong to Start IP Address' family")]
        [InlineData("127.0.0.9", "127.0.0.1", "80", "Start IP address range should be less than End IP address range")]
        [InlineData("127.0.0.1", "127.0.1.9", "80", "")]
        public void ValidateIPsAndPort_GivesEachMessage(string start, string end, string port, string message)
        {
            bool valid = ValidateControls.ValidateIPsAndPort(start, end, port, out string error);

            Assert.Equal(message, error);
            Assert.Equal(message.Length == 0, valid);
        }

        [Theory]
        [InlineData(null, "127.0.0.5", "255.255.255.0", "127.0.0.1", "80", "Please select IP Mode")]
        [InlineData("Manual", "...", "255.255.255.0", "127.0.0.1", "80", "Please enter IP Address")]
        [InlineData("Manual", "127.0.0.256", "255.255.255.0", "127.0.0.1", "80", "Invalid IP Address")]
        [InlineData("Manual", "127.0.0.5", "...", "127.0.0.1", "80", "Please enter Subnet Mask")]
        [InlineData("Manual", "127.0.0.5", "255.0.255.0", "127.0.0.1", "80", "Invalid ip Subnet Mask")]
        [InlineData("Manual", "127.0.0.5", "255.255.255.0", "...", "80", "Please enter Gateway")]
        [InlineData("Manual", "127.0.0.5", "255.255.255.0", "127.0.0", "80", "Invalid IP Gateway")]
        [InlineData("Manual", "127.0.0.5", "255.255.255.0", "127.0.0.1", "", "Please enter Port")]
        [InlineData("DHCP", "...", "...", "...", "0", "Invalid Port")]
        [InlineData("DHCP", "...", "...", "...", "8080", "")]
        [InlineData("Manual", "127.0.0.5", "255.255.255.0", "127.0.0.1", "80", "")]
        public void ValidateNetworkSettings_GivesEachMessage(string ipMode, string ipAddress, string subnetMask, string gateway, string port, string message)
        {
            bool valid = ValidateControls.ValidateNetworkSettings(ipMode, ipAddress, subnetMask, gateway, port, out string error);

            Assert.Equal(message, error);
            Assert.Equal(message.Length == 0, valid);
        }

        [Fact]
        public void RememberUserCredential_SavesReadsAndForgetsTheLogin()
        {
            RememberUserCredential.SaveUserCredentialInRegistery("admin", "Secret1!", true);
            RememberUserCredential.ReadUserCredentialFromRegisteryAndAuthenticateDevices(out string userName, out string password);
            Assert.Equal(("admin", "Secret1!"), (userName, password));

            RememberUserCredential.SaveUserCredentialInRegistery("admin", "Secret1!", false);
            RememberUserCredential.ReadUserCredentialFromRegisteryAndAuthenticateDevices(out userName, out password);
            Assert.Equal((string.Empty, string.Empty), (userName, password));
        }

        [Fact]
        public void UpdateNetworkInterfacePriority_KeepsTheRoutesOfThisMachinesWiredAdapters()
        {
            UpdateNetworkInterfacePriority.RunScriptForFetchAndUpdateNWInterfacePriority();

            var adapters = ((IEnumerable)typeof(UpdateNetworkInterfacePriority)
                .GetField("lstNWAdapterInfo", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                .Cast<UpdateNetworkInterfacePriority.NWAdapterInfo>().ToList();
            var wired = NetworkInterface.GetAllNetworkInterfaces().Where(nic => nic.OperationalStatus == OperationalStatus.Up
                && nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet && nic.GetIPProperties().GatewayAddresses.Any()).ToList();

            Assert.Equal(wired.Select(nic => nic.Name).OrderBy(n => n), adapters.Select(a => a.name).OrderBy(n => n));
            foreach (var adapter in adapters)
            {
                Assert.Equal(NetworkInterfaceType.Ethernet, adapter.NetworkInterfaceType);
                Assert.Contains(adapter.NextHop, wired.SelectMany(nic => nic.GetIPProperties().GatewayAddresses).Select(g => g.Address.ToString()));
                Assert.True(adapter.index > 0);
            }
            // With no wireless adapter there is nothing to lower.
            Assert.False((bool)typeof(UpdateNetworkInterfacePriority).GetField("isWirelessPriorityUpdated", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        }
    }
}
