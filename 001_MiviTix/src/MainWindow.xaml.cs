using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MiviTix.Utils;

namespace MiviTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the login, the location and device trees, the
    /// filters and the buttons that open the other windows.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly DeviceManager deviceManager;

        public MainWindow()
        {
            InitializeComponent();
            deviceManager = DeviceManager.CreateDeviceManager();
            deviceManager.LoadXml();
            locationTree.ItemsSource = new DeviceViewModel(DeviceTreeView.GetLocation()).Location;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RememberUserCredential.ReadUserCredentialFromRegisteryAndAuthenticateDevices(out string userName, out string password);
            txtUsername.Text = userName;
            txtPassword.Password = password;
            chkRemember.IsChecked = !string.IsNullOrEmpty(userName);
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
            {
                btnRefresh_Click(sender, e);
            }
        }

        /// <summary>
        /// Shows the message to enter credentials and returns false when either box is empty.
        /// </summary>
        private bool HaveCredentials(out string userName, out string password)
        {
            userName = txtUsername.Text.Trim();
            password = txtPassword.Password;
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                new CustomMessageBox(DisplayMessages.EnterCredentials, false, true, "Message") { Owner = this }.ShowDialog();
                return false;
            }
            return true;
        }

        private async void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (!HaveCredentials(out string userName, out string password))
            {
                return;
            }
            RememberUserCredential.SaveUserCredentialInRegistery(userName, password, chkRemember.IsChecked == true);
            btnRefresh.IsEnabled = false;
            txtStatus.Text = "Searching devices...";
            await deviceManager.RefreshDevices();
            BindTree();
            List<DEVICE_INFO> devices = deviceManager.lstDevice_Info.ToList();
            await Task.Run(() => Parallel.ForEach(devices, device =>
                deviceManager.validateDeviceCredentials(userName, password, device.strIpAddress, device.Port, device.ManufactureType)));
            ApplyFilter();
            txtStatus.Text = string.Empty;
            btnRefresh.IsEnabled = true;
        }

        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            deviceManager.SearchDevices(rbAll.IsChecked == true, rbOnvif.IsChecked == true, rbIP.IsChecked == true,
                txtFilterStartIP.Address, txtFilterEndIP.Address, chkIPFilter.IsChecked == true, txtSearch.Text.Trim(), chkExactIP.IsChecked == true);
            BindTree();
        }

        private void BindTree()
        {
            deviceTree.ItemsSource = null;
            deviceTree.ItemsSource = deviceManager.lst;
        }

        /// <summary>
        /// Checking a model's group checks or clears all its rows.
        /// </summary>
        private void GroupCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            MyDeviceInfo group = deviceManager.GetGroupedData(((MyDeviceInfo)checkBox.DataContext).HardwareName);
            group?.Items.ForEach(device => device.IsChildChecked = checkBox.IsChecked == true);
        }

        private List<DEVICE_INFO> CheckedDevices()
        {
            return deviceManager.lstDevice_Info.Where(device => device.IsChildChecked).ToList();
        }

        private void btnAddDevice_Click(object sender, RoutedEventArgs e)
        {
            if (HaveCredentials(out string userName, out string password))
            {
                new AddDeviceManually(userName, password) { Owner = this }.ShowDialog();
                ApplyFilter();
            }
        }

        private void btnChangeCredentials_Click(object sender, RoutedEventArgs e)
        {
            if (HaveCredentials(out string userName, out string password))
            {
                new ChangeCredentials(userName, password, CheckedDevices(), false) { Owner = this }.ShowDialog();
                ApplyFilter();
            }
        }

        private async void btnInitialPassword_Click(object sender, RoutedEventArgs e)
        {
            if (HaveCredentials(out string userName, out string password))
            {
                List<DEVICE_INFO> defaultDevices = await deviceManager.GetDefaultNextDevices(CheckedDevices());
                new ChangeCredentials(userName, password, defaultDevices, true) { Owner = this }.ShowDialog();
                ApplyFilter();
            }
        }
    }
}
