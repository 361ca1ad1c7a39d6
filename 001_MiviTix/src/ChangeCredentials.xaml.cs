/*
 * Drives a dialog that sets new passwords on devices, either for the list passed to the
 * constructor or for rows read from a CSV file. The constructor's showSuccessResult flag picks the
 * mode. When true, passwords go through SetDefaultCredentials and must pass strength rules, the
 * result panel stays open and CSV upload works. When false, ChangeDeviceCredentials is called with
 * the old password and the window closes after one run. Apply checks the input, shows the spinner,
 * then runs the device calls with Parallel.ForEach on a worker thread and marshals each failed
 * address back to the UI thread into failedDeviceIPs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MiviTix.Utils;
using System.Collections.ObjectModel;
using System.Net;
namespace MiviTix
{
    /// <summary>
    /// Interaction logic for ChangeCredentials.xaml
    /// </summary>
    public partial class ChangeCredentials : Window
    {
        /// <summary>
        /// Login name passed to every device call; also shown in lblUsername when it is not empty.
        /// </summary>
        public string Username;
        /// <summary>
        /// Current device password: passed as the old password to ChangeDeviceCredentials and to
        /// validateDeviceCredentials after each success.
        /// </summary>
        private string globalPassword;
        /// <summary>
        /// Devices handled by manual apply; when null, ChangeDeviceCredentials does nothing.
        /// </summary>
        private List<DEVICE_INFO> selectedDevices;
        /// <summary>
        /// The addresses that failed or were skipped; it is the ItemsSource of the "Failed
        /// devices" list, so changes must be made on the UI thread.
        /// </summary>
        private readonly ObservableCollection<string> failedDeviceIPs;
        /// <summary>
        /// Trimmed new password from the last manual apply, read by the worker threads in
        /// ChangeDeviceCredentials, so it must be set before that call.
        /// </summary>
        public string Password;
        public string ConfirmedPassword;
        /// <summary>
        /// Set true when a manual apply passes validation outside result mode; SHowErrorMsg and
        /// CloseMark_MouseDown set it back to false.
        /// </summary>
        public bool btnChangeApplyClick = false;
        /// <summary>
        /// Fixed at construction; selects default-credential mode, the stricter password check and
        /// whether the window stays open after apply.
        /// </summary>
        public bool ShowSuccessResult { get; private set; } = false;
        /// <summary>
        /// True for the manual tab, false for the CSV tab; set by the two tab handlers and read by
        /// the apply handler to choose its path.
        /// </summary>
        bool isManualApply = true;
        private DeviceManager _deviceManager;
        /// <summary>
        /// Screen position of the cursor when it entered the tooltip icon; imgToolTip_MouseLeave
        /// compares against it.
        /// </summary>
        Point point = new Point(0, 0);

        /// <summary>
        /// In result mode the spinner is Hidden, so it keeps its layout space; otherwise it is
        /// Collapsed. The failure list is bound before any apply, so entries appear as they are
        /// added.
        /// </summary>
        public ChangeCredentials(string username, string globPassword, List<DEVICE_INFO> selectedDevs, bool showSuccessResult)
        {
            InitializeComponent();
            ShowSuccessResult = showSuccessResult;
            grdResult.Visibility = ShowSuccessResult ? Visibility.Visible : Visibility.Collapsed;
            Spinner.Visibility = ShowSuccessResult ? Visibility.Hidden : Visibility.Collapsed;
            stkTooltip.Visibility = ShowSuccessResult ? Visibility.Visible : Visibility.Collapsed;
            stkChangeCredOption.Visibility = ShowSuccessResult ? Visibility.Visible : Visibility.Collapsed;
            lblMsg.Visibility = Visibility.Hidden;
            this.Username = username;
            this.globalPassword = globPassword;
            this.selectedDevices = selectedDevs;
            failedDeviceIPs = new ObservableCollection<string>();
            listbox.ItemsSource = failedDeviceIPs;

            if (!string.IsNullOrEmpty(username))
                lblUsername.Content = username;
            this.KeyDown += ChangeCredentials_KeyDown;
            txtpassword.Focus();
            _deviceManager = DeviceManager.CreateDeviceManager();
        }

        private void ChangeCredentials_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter acts as Apply on either tab.
            if (e.Key == Key.Return)
                btnApplyCredentials_Click(sender, e);
        }

        private void CloseMark_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
            btnChangeApplyClick = false;
        }

        private async void btnApplyCredentials_Click(object sender, RoutedEventArgs e)
        {
            // Clears earlier failures so the list shows only this run.
            failedDeviceIPs.Clear();
            lblMsg.Visibility = Visibility.Hidden;
            if (isManualApply)
            {
                // Both fields are trimmed, so leading or trailing spaces never become part of the
                // password.
                Password = txtpassword.Password.Trim();
                ConfirmedPassword = txtconfirmpassword.Password.Trim();
                if (string.IsNullOrEmpty(Password))
                {
                    SHowErrorMsg("Enter Password");
                    return;
                }
                else if (string.IsNullOrEmpty(ConfirmedPassword))
                {
                    SHowErrorMsg("Enter Confirm Password");
                    return;
                }
                else if (Password.Equals(ConfirmedPassword) == false)
                {
                    SHowErrorMsg("Password and Confirm Password does not match. Try again");
                    return;
                }
                if (ShowSuccessResult)
                {
                    // The lookaheads require at least one upper-case letter, one lower-case letter
                    // and one digit, with a length of 8 to 32. The second pattern allows only
                    // letters, digits, space and !#@$%&*. For example, Abcdefg1 passes, abcdefg1
                    // fails for lack of an upper-case letter, and Abcdef1 fails for being 7
                    // characters.
                    var hasuppercase = new Regex(@"^(?=.*?[A-Z])(?=.*?[a-z])(?=.*?[0-9]).{8,32}$");
                    var patternCheck = new Regex(@"^[a-zA-Z0-9 !#@$%&*]*$");
                    if (!(hasuppercase.IsMatch(Password) && patternCheck.IsMatch(Password)))
                    {
                        SHowErrorMsg("Passwords must be 8 - 32 characters and include the following: upper case, lower case, number and special character (!#@$%&*) ");
                        return;
                    }
                }
                else
                    btnChangeApplyClick = true;

                Dispatcher.Invoke(() =>
                {
                    Spinner.Visibility = Visibility.Visible;
                });

                // The await resumes on the UI thread. The spinner is hidden and the inputs cleared
                // whether or not any device failed.
                await ChangeDeviceCredentials();

                Dispatcher.Invoke(() =>
                {
                    Spinner.Visibility = Visibility.Hidden;
                    lblMsg.Visibility = Visibility.Visible;
                    ClearInputs();
                });

                // Only result mode stays open, so the failures list can be seen.
                if (!ShowSuccessResult)
                    this.Close();
            }
            else
            {
                await UploadCSVProcess();
            }
        }
        /// <summary>
        /// Does nothing unless the window is in result mode. Each CSV row carries its own password,
        /// which is applied in parallel with SetDefaultCredentials, and failures go to
        /// failedDeviceIPs.
        /// </summary>
        private async Task UploadCSVProcess()
        {
            if (ShowSuccessResult)
            {
                // The placeholder text counts as no file.
                if (string.IsNullOrWhiteSpace(txtfilename.Text) || txtfilename.Text == "No file choosen")
                {
                    SHowErrorMsg("Please upload valid CSV file");
                    return;
                }

                Dispatcher.Invoke(() =>
                {
                    Spinner.Visibility = Visibility.Visible;
                });

                // Runs on the UI thread and may add rejected rows to failedDeviceIPs directly,
                // which is why the emptiness check below also looks at that list.
                List<DEVICE_INFO> devs = GetValidDevicesFromCsv();

                // The message appears only when nothing came out of the file. If every row was
                // rejected but had a parsable address, the failures list is shown instead.
                if (devs.Count == 0 && failedDeviceIPs.Count == 0)
                {
                    SHowErrorMsg("Please upload valid CSV file");
                }
                else
                {
                    // Device calls run on the thread pool so the window stays responsive. List
                    // updates go through Dispatcher.Invoke because the collection is bound to the
                    // UI.
                    await Task.Run(() =>
                    {
                        Parallel.ForEach(devs, (selectedDevice) =>
                        {
                            // After a successful set, the device is checked against the window's
                            // Username and globalPassword, not against the password from the CSV.
                            if (_deviceManager.SetDefaultCredentials(selectedDevice.DevicePassword, selectedDevice.strIpAddress))
                                _deviceManager.validateDeviceCredentials(Username, globalPassword, selectedDevice.strIpAddress, selectedDevice.Port, selectedDevice.ManufactureType, false);
                            else
                                Dispatcher.Invoke(() =>
                                {
                                    failedDeviceIPs.Add(selectedDevice.strIpAddress);
                                });
                        });
                    });
                    Dispatcher.Invoke(() =>
                    {
                        lblMsg.Visibility = Visibility.Visible;
                    });
                }

                Dispatcher.Invoke(() =>
                {
                    Spinner.Visibility = Visibility.Hidden;
                    ClearInputs();
                });
            }
        }

        /// <summary>
        /// Restores the placeholder file text, which the CSV check treats as no file, and empties
        /// both password boxes.
        /// </summary>
        private void ClearInputs()
        {
            txtfilename.Text = "No file choosen";
            txtpassword.Clear();
            txtconfirmpassword.Clear();
        }

        /// <summary>
        /// Reads txtfilename.Text as a path. The first line must be exactly two columns "IP
        /// Address,Password" (case-insensitive), otherwise an empty list comes back. Each later row
        /// must hold a parsable address known to the device manager and a password that passes the
        /// same rules as manual entry. Rejected rows with a parsable address go to
        /// failedDeviceIPs. Any read error ends parsing and returns the rows collected so far.
        /// </summary>
        public List<DEVICE_INFO> GetValidDevicesFromCsv()
        {
            List<DEVICE_INFO> deviceList = new List<DEVICE_INFO>();
            try
            {
                using (var reader = new StreamReader(txtfilename.Text))
                {
                    bool isHeader = true;
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        // A password that contains a comma splits into three values. That row is
                        // rejected before the address is parsed, so it is not listed as failed.
                        var values = line.Split(',');

                        if (isHeader)
                        {
                            isHeader = false;
                            // Header cells are compared without trimming, so a header with a space
                            // after the comma fails and an empty list is returned.
                            if (values == null || values.Length != 2 || !string.Equals(values[0], "IP Address", StringComparison.OrdinalIgnoreCase) || !string.Equals(values[1], "Password", StringComparison.OrdinalIgnoreCase))
                                return deviceList;
                            continue;
                        }

                        IPAddress ip = null;
                        // The row's address is parsed and then formatted again, and it must equal
                        // a known strIpAddress in that form.
                        if (values == null || values.Length != 2 || !IPAddress.TryParse(values[0], out ip) || _deviceManager.lstDevice_Info.Count(v => v.strIpAddress == ip.ToString()) == 0)
                        {
                            // ip stays null when parsing did not run or failed, so such rows are
                            // dropped without being listed.
                            if (ip != null)
                                failedDeviceIPs.Add(ip.ToString());
                            continue;
                        }
                        var hasuppercase = new Regex(@"^(?=.*?[A-Z])(?=.*?[a-z])(?=.*?[0-9]).{8,32}$");
                        var patternCheck = new Regex(@"^[a-zA-Z0-9 !#@$%&*]*$");
                        values[1] = values[1].Trim();
                        if (hasuppercase.IsMatch(values[1]) == false || patternCheck.IsMatch(values[1]) == false)
                        {
                            failedDeviceIPs.Add(ip.ToString());
                            continue;
                        }

                        // First finds a match here because the check above required one. Port and
                        // manufacturer type come from the known device; only the password comes
                        // from the file.
                        DEVICE_INFO known = _deviceManager.lstDevice_Info.First(v => v.strIpAddress == ip.ToString());
                        DEVICE_INFO device = new DEVICE_INFO
                        {
                            IpAddress1 = ip,
                            DevicePassword = values[1],
                            Port = known.Port,
                            ManufactureType = known.ManufactureType
                        };
                        deviceList.Add(device);
                    }
                }
            }
            catch (Exception)
            {
            }
            return deviceList;
        }

        /// <summary>
        /// Shows a modal message owned by this window, then clears btnChangeApplyClick and hides
        /// the spinner, so every validation failure leaves the window idle.
        /// </summary>
        public void SHowErrorMsg(string msg)
        {
            CustomMessageBox customMessageBox = new CustomMessageBox(msg, false, true, "Message")
            {
                Owner = this
            };
            customMessageBox.ShowDialog();
            btnChangeApplyClick = false;
            Dispatcher.Invoke(() =>
            {
                Spinner.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// In result mode, every device gets the same new Password as its default credential;
        /// otherwise the change uses Username and globalPassword as the old login. The task
        /// completes after every device has been tried.
        /// </summary>
        public async Task ChangeDeviceCredentials()
        {
            if (selectedDevices != null)
            {
                failedDeviceIPs.Clear();
                await Task.Run(() =>
                {
                    Parallel.ForEach(selectedDevices, (selectedDevice) =>
                    {
                        bool isSuccessful;
                        if (ShowSuccessResult)
                            isSuccessful = _deviceManager.SetDefaultCredentials(Password, selectedDevice.strIpAddress);
                        else
                            isSuccessful = _deviceManager.ChangeDeviceCredentials(Username, globalPassword, Password, selectedDevice.strIpAddress, selectedDevice.Port, selectedDevice.ManufactureType);

                        if (isSuccessful == true)
                            _deviceManager.validateDeviceCredentials(Username, globalPassword, selectedDevice.strIpAddress, selectedDevice.Port, selectedDevice.ManufactureType, false);
                        else
                            Dispatcher.Invoke(() =>
                            {
                                failedDeviceIPs.Add(selectedDevice.strIpAddress);
                            });
                    });
                });
            }
        }
        private void CredentiialsPopup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left-button drag anywhere on the popup moves the window.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows the manual grid and highlights its tab; isManualApply tells the apply handler
        /// which path to run.
        /// </summary>
        private void btnManually_Click(object sender, RoutedEventArgs e)
        {
            grdChangeCredManually.Visibility = Visibility.Visible;
            grdChangeCredcsv.Visibility = Visibility.Hidden;
            btnCSV.Background = (Brush)new BrushConverter().ConvertFromString("#32363F");
            btnManually.Background = (Brush)new BrushConverter().ConvertFromString("#358CD8");
            isManualApply = true;
            lblMsg.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows the CSV grid, highlights its tab and switches Apply to the CSV upload path.
        /// </summary>
        private void btnCSV_Click(object sender, RoutedEventArgs e)
        {
            grdChangeCredManually.Visibility = Visibility.Hidden;
            grdChangeCredcsv.Visibility = Visibility.Visible;
            btnManually.Background = (Brush)new BrushConverter().ConvertFromString("#32363F");
            btnCSV.Background = (Brush)new BrushConverter().ConvertFromString("#358CD8");
            isManualApply = false;
            txtfilename_PreviewTextInput(null, null);
            lblMsg.Visibility = Visibility.Hidden;
        }

        private void btnBrows_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog open = new Microsoft.Win32.OpenFileDialog();
            open.Multiselect = false;

            open.Filter = "CSV files (*.csv)|*.csv";
            open.FilterIndex = 0;
            open.DefaultExt = "csv";
            bool? result = open.ShowDialog();
            // A cancelled dialog leaves the previous file text in place.
            if (result == true)
            {
                txtfilename.Text = open.FileName;
            }
            txtfilename_PreviewTextInput(null, null);
            lblMsg.Visibility = Visibility.Hidden;
        }
        private void txtfilename_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }
        private void imgToolTip_MouseEnter(object sender, MouseEventArgs e)
        {
            // Opens the tooltip below the icon and remembers the cursor's screen position for the
            // leave check.
            tooltip.IsOpen = true;
            tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            point = GetMousePositionWindowsForms();
        }
        private void imgToolTip_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the icon downward by less than 20 pixels keeps the tooltip open so the
            // cursor can reach it; any other exit, or a leave from a sender other than the image,
            // closes it. For example, entering at Y 300 and leaving at Y 312 keeps it open, while
            // leaving at Y 295 closes it.
            if (tooltip.IsOpen)
            {
                var mouse = GetMousePositionWindowsForms();
                if (sender is Image)
                {
                    if ((mouse.Y >= point.Y) && ((mouse.Y - point.Y) < 20))
                        return;
                    else
                        tooltip.IsOpen = false;
                }
                else
                    tooltip.IsOpen = false;
            }
        }

        /// <summary>
        /// Using forms class to get the mouse location in desktop application
        /// </summary>
        public static Point GetMousePositionWindowsForms()
        {
            // Control.MousePosition gives screen coordinates in pixels, which are copied into a
            // WPF Point.
            System.Drawing.Point point = System.Windows.Forms.Control.MousePosition;
            return new Point(point.X, point.Y);
        }

        private void tooltip_MouseEnter(object sender, MouseEventArgs e)
        {
            // Keeps the popup open while the cursor is over it after leaving the icon.
            tooltip.IsOpen = true;
        }

        /// <summary>
        /// Builds a sample file. Its header is cased differently but still matches the
        /// case-insensitive header check in GetValidDevicesFromCsv.
        /// </summary>
        public string CreateCSVString()
        {
            var csv = new StringBuilder();
            var newLine = string.Format("{0},{1}", "Ip Address", "Password");
            csv.AppendLine(newLine);
            newLine = string.Format("{0},{1}", "172.16.0.7", "Valnebex@123!");
            csv.AppendLine(newLine);
            newLine = string.Format("{0},{1}", "172.20.10.37", "Valnebex@123");
            csv.AppendLine(newLine);
            newLine = string.Format("{0},{1}", "172.20.10.125", "Test@1234");
            csv.AppendLine(newLine);
            return csv.ToString();
        }

        private void btnSaveCSVSample_Click(object sender, RoutedEventArgs e)
        {
            var csv = CreateCSVString();

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".csv"; // Default file extension

            dlg.FileName = "InitialPasswordSample"; // Default file name

            // Writes the sample only if the user confirms a file name.
            if (dlg.ShowDialog().GetValueOrDefault())
                File.WriteAllText(dlg.FileName, csv); // Choosen file path output
        }

        private void grdChangeCredManually_MouseEnter(object sender, MouseEventArgs e)
        {
            // Moving into the manual grid closes a tooltip that the icon's leave handler kept
            // open.
            if (tooltip.IsOpen) tooltip.IsOpen = false;
        }
    }
}
