using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MiviTix.Utils;
using VIManager;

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

        /// <summary>
        /// Opens the network settings of the one checked device.
        /// </summary>
        private void btnNetworkSettings_Click(object sender, RoutedEventArgs e)
        {
            List<DEVICE_INFO> devices = CheckedDevices();
            if (devices.Count != 1)
            {
                new CustomMessageBox("Please check one device", false, true, "Message") { Owner = this }.ShowDialog();
                return;
            }
            new ChangeNetworkSettings(devices[0]) { Owner = this }.ShowDialog();
            ApplyFilter();
        }

        internal static DeviceInputsInfo Inputs(DEVICE_INFO device)
        {
            return new DeviceInputsInfo(device.DeviceUserName, device.DevicePassword, device.strIpAddress, device.Port,
                device.Gateway1?.ToString(), device.Subnet1?.ToString(), device.ManufactureType, device.IPMode);
        }

        /// <summary>
        /// Offers the library files that fit the checked devices, then the devices the chosen file
        /// fits; each of those is upgraded, and after its expected down time its new version is read
        /// back.
        /// </summary>
        private async void btnUpgradeFirmware_Click(object sender, RoutedEventArgs e)
        {
            List<DEVICE_INFO> devices = CheckedDevices();
            var filesOfDevice = new Dictionary<DEVICE_INFO, List<string>>();
            foreach (DEVICE_INFO device in devices)
            {
                var firmware = deviceManager.dictModelFirmware.FirstOrDefault(t => t.Value.DeviceModels.Contains(device.ProductName));
                if (firmware.Key != null)
                {
                    filesOfDevice[device] = deviceManager.GetFirmwareList(firmware.Key, out _, firmware.Value.manufactureType) ?? new List<string>();
                }
            }
            var chooseFile = new UpgradeFirmware(filesOfDevice.Values.SelectMany(files => files).Distinct().ToList(), false, null, null) { Owner = this };
            chooseFile.ShowDialog();
            if (!chooseFile.IsUpgradeFile)
            {
                return;
            }
            string firmwareFile = chooseFile.selectedFirmwareFile;
            List<DEVICE_INFO> applicable = filesOfDevice.Where(t => t.Value.Contains(firmwareFile)).Select(t => t.Key).ToList();
            var confirm = new UpgradeFirmware(applicable.Select(device => device.strIpAddress).ToList(), true,
                applicable.Count.ToString(), devices.Count.ToString()) { Owner = this };
            confirm.ShowDialog();
            if (!confirm.IsUpgradeDevice)
            {
                return;
            }
            byte[] image = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "Firmware_Library_Uploads", firmwareFile));
            FirmwareUpgradeResponse[] responses = await Task.WhenAll(applicable.Select(device => deviceManager.UpgradeFirmware(Inputs(device), firmwareFile, image)));
            string outcome = string.Join(Environment.NewLine, applicable.Select((device, i) =>
                device.strIpAddress + ": " + (responses[i].IsFirmwareUpgraded ? "firmware uploaded, the device is restarting" : responses[i].ResponseMessage ?? "upgrade failed")));
            new CustomMessageBox(outcome, false, responses.Any(r => !r.IsFirmwareUpgraded), DisplayMessages.FirmwareProgress) { Owner = this }.ShowDialog();
            await Task.WhenAll(Enumerable.Range(0, applicable.Count).Where(i => responses[i].IsFirmwareUpgraded).Select(async i =>
            {
                DEVICE_INFO device = applicable[i];
                TimeSpan downTime = responses[i].ExpectedDownTime - DateTime.Now;
                if (downTime > TimeSpan.Zero)
                {
                    await Task.Delay(downTime);
                }
                FirmwareUpgradeResponse readBack = await deviceManager.UpgradeFirmware(Inputs(device), string.Empty, new byte[0]);
                if (readBack.IsFirmwareUpgraded && !string.IsNullOrEmpty(readBack.UpgradedFirmwareVersion))
                {
                    device.FirmwareVersion = readBack.UpgradedFirmwareVersion;
                }
                deviceManager.CheckFirmwareUpgrades(device.strIpAddress);
            }));
            ApplyFilter();
        }

        /// <summary>
        /// Replaces the firmware library with the files of a chosen zip file or folder, after
        /// backing up the library and its definition file, and checks every device against it.
        /// </summary>
        private async void btnFirmwareLibrary_Click(object sender, RoutedEventArgs e)
        {
            var selection = new CustomFileFolderSelection { Owner = this };
            if (selection.ShowDialog() != true)
            {
                return;
            }
            string source = selection.selectedFileFolderpath;
            bool isFolder = selection.isFolderTabSelected;
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            txtStatus.Text = DisplayMessages.LoadingLibrary;
            await Task.Run(() =>
            {
                var backup = new UpdateFwLibAndDefinationFileHelper();
                backup.backUpFwFileLibDefination(baseDirectory, 0);
                backup.backUpFwFileLibDefination(baseDirectory, 1);
                string library = Directory.CreateDirectory(baseDirectory + "Firmware_Library_Uploads").FullName;
                Func<string, string> target = name => Path.Combine(
                    string.Equals(name, "FirmwareLibrary.xml", StringComparison.OrdinalIgnoreCase) ? baseDirectory : library, name);
                if (isFolder)
                {
                    foreach (string file in Directory.GetFiles(source))
                    {
                        File.Copy(file, target(Path.GetFileName(file)), true);
                    }
                }
                else
                {
                    using (ZipArchive zip = ZipFile.OpenRead(source))
                    {
                        foreach (ZipArchiveEntry entry in zip.Entries.Where(entry => entry.Name.Length > 0))
                        {
                            entry.ExtractToFile(target(entry.Name), true);
                        }
                    }
                }
                deviceManager.dictModelFirmware.Clear();
                deviceManager.LoadXml();
                foreach (DEVICE_INFO device in deviceManager.lstDevice_Info.ToList())
                {
                    deviceManager.CheckFirmwareUpgrades(device.strIpAddress);
                }
            });
            txtStatus.Text = string.Empty;
            ApplyFilter();
        }
    }
}
