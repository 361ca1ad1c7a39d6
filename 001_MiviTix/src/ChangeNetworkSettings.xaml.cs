using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MiviTix.Utils;
using VIManager;
using static ViManager.utilities.IPAddressExtensions;

namespace MiviTix
{
    /// <summary>
    /// Interaction logic for ChangeNetworkSettings.xaml: the IP mode, address, subnet mask, gateway
    /// and port of one device row.
    /// </summary>
    public partial class ChangeNetworkSettings : Window
    {
        private readonly DEVICE_INFO device;

        public ChangeNetworkSettings(DEVICE_INFO selectedDevice)
        {
            InitializeComponent();
            device = selectedDevice;
            cmbIPMode.ItemsSource = new[] { IpModEnum.DHCP.ToString(), IpModEnum.Manual.ToString() };
            // A row reads Static or DHCP; Static is offered as Manual.
            cmbIPMode.SelectedItem = device.IPMode == IpModEnum.Static.ToString() ? IpModEnum.Manual.ToString() : device.IPMode;
            txtIPAddress.Address = device.IpAddress1?.ToString();
            txtSubnetMask.Address = device.Subnet1?.ToString();
            txtGateway.Address = device.Gateway1?.ToString();
            txtPort.Text = device.Port;
        }

        /// <summary>
        /// Sends the checked settings to the device, then puts into the row what the device took
        /// and says what was changed.
        /// </summary>
        private async void btnApply_Click(object sender, RoutedEventArgs e)
        {
            string ipMode = cmbIPMode.SelectedItem as string;
            if (!ValidateControls.ValidateNetworkSettings(ipMode, txtIPAddress.Address, txtSubnetMask.Address, txtGateway.Address, txtPort.Text.Trim(), out string error))
            {
                new CustomMessageBox(error, false, true, "Validation Error") { Owner = this }.ShowDialog();
                return;
            }
            bool manual = ipMode == IpModEnum.Manual.ToString();
            var settings = new NetworkSettings
            {
                IpAddress = manual ? txtIPAddress.Address : device.strIpAddress,
                Port = txtPort.Text.Trim(),
                Gateway = txtGateway.Address,
                SubnetMask = txtSubnetMask.Address,
                Ipmode = ipMode
            };
            DeviceInputsInfo inputs = MainWindow.Inputs(device);
            btnApply.IsEnabled = false;
            Spinner.Visibility = Visibility.Visible;
            await Task.Run(() => DeviceManager.CreateDeviceManager().UpdateNetworkSettings(inputs, settings));
            Spinner.Visibility = Visibility.Hidden;

            var changes = new List<string>();
            if (settings.IsPortChanged)
            {
                device.Port = settings.Port;
                changes.Add("Port: " + settings.Port);
            }
            if (settings.IsGatewayChanged && manual)
            {
                device.Gateway1 = IPAddress.Parse(settings.Gateway);
                changes.Add("Gateway: " + settings.Gateway);
            }
            if (settings.IsIPAddressChanged)
            {
                device.IPMode = manual ? IpModEnum.Static.ToString() : IpModEnum.DHCP.ToString();
                changes.Add("IP Mode: " + device.IPMode);
                if (manual)
                {
                    device.IpAddress1 = IPAddress.Parse(settings.IpAddress);
                    device.IpAddress = settings.IpAddress.GetIpNumber();
                    device.Subnet1 = IPAddress.Parse(settings.SubnetMask);
                    changes.Add("IP Address: " + settings.IpAddress + ", Subnet Mask: " + settings.SubnetMask);
                }
            }
            new CustomMessageBox(changes.Count > 0 ? "Network settings changed" + Environment.NewLine + string.Join(Environment.NewLine, changes)
                : "Network settings were not changed", false, changes.Count == 0, "Network Settings") { Owner = this }.ShowDialog();
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ChangeNetworkSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
    }
}
