/*
 * Keeps one process-wide registry of network cameras and the state used to list, authenticate,
 * configure and upgrade them. Discovery refills lstDevice_Info and checks each device against a
 * firmware library, which LoadXml reads from an XML file and GetFirmwareList matches against a
 * folder of uploaded files. BindTreeData then filters that list and groups it by product name into
 * a single root Device kept in lst. Credential checks, credential changes, network updates and
 * firmware upgrades all go through one cached CameraManager per IP address, which has to be moved
 * to a new key when a device's address changes. LoadXml must run before firmware checks can match
 * any model, because dictModelFirmware starts empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using MiviTix.Utils;
using VIManager;
using VIManager.Common;
using Common = VIManager.Common;
using VIManager.CameraManufacturer;
using static VIManager.NetworkSettings;
using static ViManager.utilities.IPAddressExtensions;
using static ViManager.utilities.Common;
using System.Net;
using MiviTix.SearchDevice;
using System.Windows;
using MiviTix.FirmwareManagement;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace MiviTix
{   
    /// <summary>
    /// Only one instance exists per process. CreateDeviceManager hands it out, and the private
    /// constructor stops any other code from creating one, so every caller shares the same device
    /// list and camera manager cache.
    /// </summary>
    public class DeviceManager
    {
        public List<ViManager.cDevice> lstcDevices = new List<ViManager.cDevice>();
        /// <summary>
        /// Master list of known devices, filled by discovery and extended by
        /// validateDeviceCredentials. Entries are looked up by strIpAddress throughout, so the
        /// first entry with a given IP wins. Being an ObservableCollection, it raises change
        /// notifications on every Add and Clear.
        /// </summary>
        public ObservableCollection<DEVICE_INFO> lstDevice_Info = new ObservableCollection<DEVICE_INFO>();
        /// <summary>
        /// Result of the most recent BindTreeData filter: matching devices ordered and grouped by
        /// ProductName. It keeps its previous value when a call selects no branch.
        /// </summary>
        public List<IGrouping<string, DEVICE_INFO>> groupbyName;
        /// <summary>
        /// One MyDeviceInfo per product-name group from the last bind. BindTreeData and
        /// DiscoverLocalDevices replace or clear it, and GetGroupedData reads it.
        /// </summary>
        public List<MyDeviceInfo> cdeviceNamesList = new List<MyDeviceInfo>();
        /// <summary>
        /// Holds the single root Device built by the last BindTreeData call. It is null until the
        /// first bind and is what LoadAllDevices returns.
        /// </summary>
        public List<Device> lst;
        /// <summary>
        /// Becomes true on the first BindTreeData call and is not set back to false anywhere in
        /// this class.
        /// </summary>
        public bool IsFilterApplied = false;
        /// <summary>
        /// Maps a firmware key from the XML to the models, manufacturer and ONVIF version prefix it
        /// covers. The key is '#'-separated, and its first part is matched against file names in
        /// the upload folder. LoadXml fills it and CheckFirmwareUpgrades reads it.
        /// </summary>
        public Dictionary<String, DeviceFirmwareDetails> dictModelFirmware = new Dictionary<string, DeviceFirmwareDetails>();
        /// <summary>
        /// Caches the highest library version found for each firmware key. CheckFirmwareUpgrades
        /// sets it when matching files exist and removes the key when none do.
        /// </summary>
        public Dictionary<string, System.Version> dictFirmwareKeyLatestVersion = new Dictionary<string, System.Version>();
        /// <summary>
        /// One CameraManager per device, keyed by the device's IP string. Managers are created on
        /// first use, reused by every later call for that IP, re-keyed when the IP changes and
        /// dropped on a Static-to-DHCP switch.
        /// </summary>
        ConcurrentDictionary<string, CameraManager> concurrentDictCameraManager = new ConcurrentDictionary<string, CameraManager>();
        public static DeviceManager deviceManager = null;
        private static readonly object _lock = new object();
        public string logFilePath = AppDomain.CurrentDomain.BaseDirectory + "logfile.txt";

        private DeviceManager() { }

        /// <summary>
        /// Create single instance of DeviceManager, as there are HttpClient instances created.
        /// </summary>
        /// <returns></returns>
        public static DeviceManager CreateDeviceManager()
        {
            // Double-checked creation. The outer test skips the lock once the instance exists. The
            // inner test, made while holding the lock, stops two threads that both saw null from
            // each creating an instance.
            if (deviceManager == null)
            {
                lock (_lock)
                {
                    if (deviceManager == null)
                    {
                        deviceManager = new DeviceManager();
                    }
                }
            }
            return deviceManager;
        }

        /// <summary>
        /// Load each manufacturer's model and its firmware details
        /// </summary>
        public void LoadXml()
        {
            // Builds dictModelFirmware from the library XML. Each root child is a manufacturer,
            // each manufacturer child is one firmware entry, and each child of that entry names
            // device models.
            Common.Log.Writelog("LoadXml() begins");
            try
            {
                // The upload folder is created even when the XML is absent, so GetFirmwareList
                // finds a directory to scan.
                var firmwareLibPath = AppDomain.CurrentDomain.BaseDirectory + "Firmware_Library_Uploads";
                if (!Directory.Exists(firmwareLibPath))
                {
                    Directory.CreateDirectory(firmwareLibPath);
                }
                var xmlPath = AppDomain.CurrentDomain.BaseDirectory + "FirmwareLibrary.xml";
                // Without the XML the method returns with the dictionary empty, and every later
                // firmware check logs the model as not found in the library.
                if (!File.Exists(xmlPath))
                {
                    return;
                }
                // The root element must be named FirmWareLibrary. Any other root makes Element
                // return null, and nothing is loaded.
                XElement xmlLoad = XDocument.Load(xmlPath).Element("FirmWareLibrary");
                if (xmlLoad != null)
                {
                    foreach (var manufacturers in xmlLoad.Elements())
                    {
                        var firmwareKey = string.Empty;
                        // Onvif survives only when the manufacturer has no Id attribute. A failed
                        // Enum.TryParse sets the out value to the enum's default instead.
                        var manufacturerId = ManufactureType.Onvif;
                        foreach (var attribute in manufacturers.Attributes())
                        {
                            if (attribute.Name == "Id")
                            {
                                //Getting the Manufacturer id from xml                                    
                                Enum.TryParse(attribute.Value, out manufacturerId);
                            }
                        }
                        foreach (var models in manufacturers.Elements())
                        {
                            DeviceFirmwareDetails deviceFirmware = new DeviceFirmwareDetails();
                            deviceFirmware.manufactureType = manufacturerId;
                            // The Onvif attribute ends the scan, so firmwareKey takes the value of
                            // the last attribute before it, and attributes after it are ignored.
                            // For example, Key="CamX#.bin" followed by Onvif="2.1." gives the key
                            // "CamX#.bin" and the version prefix "2.1.".
                            foreach (var attribute in models.Attributes())
                            {
                                if (attribute.Name == "Onvif")
                                {
                                    deviceFirmware.OnvifFirmwareVer = attribute.Value;
                                    break;
                                }
                                firmwareKey = attribute.Value;
                            }
                            var deviceName = string.Empty;
                            deviceFirmware.DeviceModels = new List<string>();
                            // load the model info into the current firmware
                            foreach (var model in models.Elements())
                            {
                                // Every attribute on a model child counts as a model name, so a
                                // child with two attributes adds two names to DeviceModels.
                                foreach (var attribute in model.Attributes())
                                {
                                    deviceName = attribute.Value;
                                    deviceFirmware.DeviceModels.Add(deviceName);
                                }
                            }
                            // set each device firmware by firmware name (which is practically a version). 
                            dictModelFirmware.Add(firmwareKey, deviceFirmware);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // A duplicate firmware key makes Dictionary.Add throw and lands here. Entries
                // loaded before it stay, and the rest of the file is skipped.
                Common.Log.LogExp(ex, "DeviceManager->LoadXml()->Exception", true);
            }
        }

        /// <summary>
        /// Refresh Device List Call
        /// </summary>
        /// <returns></returns>
        public async Task<List<Device>> LoadAllDevices()
        {
            // Discovery ends by rebinding all devices, which sets lst. If discovery throws before
            // that rebind, lst keeps the tree from the previous bind, or null if there was none.
            await DiscoverLocalDevices();

            if (lst != null)
            {
                return lst;
            }

            return null;
        }

        /// <summary>
        /// Clear the device list and discover the devices again
        /// </summary>
        /// <returns></returns>
        public async Task RefreshDevices()
        {
            lstDevice_Info.Clear();
            await LoadAllDevices();
        }

        /// <summary>
        /// Function to Discover Devices
        /// </summary>
        /// <returns></returns>
        async Task DiscoverLocalDevices()
        {
            Common.Log.Writelog("DiscoverLocalDevices begins");
            // Each call uses a fresh DeviceDiscovery, so only cameras that answer this time end up
            // in the list.
            DeviceDiscovery deviceDis = new DeviceDiscovery();
            List<MiviTix.Utils.Camera> lstCamera = new List<MiviTix.Utils.Camera>();

            // The token is never cancelled here, so discovery runs until DiscoverLocalCameras
            // returns by itself.
            System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
            var abort = cts.Token;
            // Both lists are cleared so the results replace the old ones rather than add to them.
            // Devices added earlier through validateDeviceCredentials are dropped as well.
            cdeviceNamesList.Clear();               
            lstDevice_Info.Clear();
            try
            {
                var category = new Category();
                category.all = true;
                // Discovery runs on a thread-pool thread. The await means NewCameras is read only
                // after it has finished.
                await Task.Run(() => deviceDis.DiscoverLocalCameras(abort, category));

                // ToList takes a snapshot of the discovered cameras before the loop adds entries
                // and runs firmware checks.
                foreach (var camera in deviceDis.NewCameras.Values.ToList())
                {
                    PhysicalAddress physicAddress = camera.Info.MacAddress;
                    string strMacAddress = Util.GetMACString(physicAddress);

                    string bootTime = Util.ChangeTimeFromSec(Convert.ToDouble(camera.Info.BootTime));

                    DEVICE_INFO deviceInfo = new DEVICE_INFO(camera.Info.ServerName, camera.Info.ProductName,
                       physicAddress,
                       camera.Info.IpAddress1,
                       IPAddress.None, IPAddress.None, IPAddress.None, IPAddress.None, IPAddress.None, string.Empty,
                       bootTime, camera.Info.Manufacturer, camera.Info.IpAddress, strMacAddress,
                       null, camera.Info.FirmwareVersion, null, null, false, null, null,
                       camera.Info.Port, camera.Info.IPMode, false, false, null, camera.Info.ManufactureType);                    

                    lstDevice_Info.Add(deviceInfo);
                    Common.Log.Writelog("Add Device in list" + deviceInfo.strIpAddress);

                    // The firmware check runs right after the Add, because CheckFirmwareUpgrades
                    // finds the device by looking up its IP in lstDevice_Info.
                    CheckFirmwareUpgrades(deviceInfo.strIpAddress);
                }
              
                // Rebinds with the all-devices flag and no IP range or search text, so the tree
                // shows every discovered device.
                SearchDevices(true, false, false, "", "", false, "", false);
            }
            catch (Exception Excp)
            {
                Console.WriteLine(Excp);
                Common.Log.LogExp(Excp, "DeviceManager->DiscoverLocalDevices()->Exception", true);
            }
        }

        /// <summary>
        /// loop device list and check the firmware upgrades based on the loaded firmware
        /// </summary>
        public void CheckFirmwareUpgrades(string ipAddress)
        {
            try
            {
                // Finds the first list entry with this IP. A device with no reported firmware
                // version is skipped entirely and keeps its current upgrade flags.
                DEVICE_INFO selectedDevice = lstDevice_Info.Where(t => t.strIpAddress == ipAddress).FirstOrDefault();
                if (!string.IsNullOrEmpty(selectedDevice.FirmwareVersion))
                {
                    // get the selected device firmware, onvif version data from the list of firmwares
                    string deviceFirmware = dictModelFirmware.Where(t => t.Value.DeviceModels.Contains(selectedDevice.ProductName)).Select(t => t.Key).FirstOrDefault();
                    // When no entry matches, the manufacturer becomes the enum's default and
                    // deviceSeries below becomes null, but neither is used because the key is
                    // null.
                    var camManufacturer = dictModelFirmware.Where(t => t.Value.DeviceModels.Contains(selectedDevice.ProductName)).Select(t => t.Value.manufactureType).FirstOrDefault();
                    System.Version latestFirmwareVersion = new System.Version();
                    // deviceSeries is the entry's Onvif attribute. It is treated as a prefix and
                    // stripped from the device's reported version before comparing.
                    string deviceSeries = dictModelFirmware.Where(t => t.Value.DeviceModels.Contains(selectedDevice.ProductName)).Select(t => t.Value.OnvifFirmwareVer).FirstOrDefault();

                    if (deviceFirmware != null)
                    {
                        // The key's '#' parts are reused below as literal text to cut out of file
                        // names when no regex pattern is available.
                        string[] separtors = deviceFirmware.Split('#');
                        string firmwarePattern;
                        // GetFirmwareList returns the matching file names and, for IP devices, the
                        // regex it built. The pattern is stored on the device for later use.
                        var firmwareList = GetFirmwareList(deviceFirmware, out firmwarePattern, camManufacturer);
                        selectedDevice.FirmwareStructurePattern = firmwarePattern;
                        if (firmwareList.Count() > 0)
                        {
                            // The key is seeded so the assignment after the loop has an entry to
                            // update.
                            if (!dictFirmwareKeyLatestVersion.ContainsKey(deviceFirmware))
                            {
                                dictFirmwareKeyLatestVersion.Add(deviceFirmware, new System.Version());
                            }
                            selectedDevice.IsFirmwareAvailableInLibrary = true;
                            List<System.Version> firmwareVersions = new List<System.Version>();
                            // Each file name is reduced to a bare version string. With a pattern,
                            // the matched text is removed. Otherwise every key part except "." and
                            // "-" is removed. For example, key "CamX#.bin" and file
                            // "CamX1.2.3.bin" give "1.2.3".
                            foreach (string firmware in firmwareList)
                            {
                                string strVersion = firmware;
                                System.Version firmwareVersion = null;
                                if (!string.IsNullOrWhiteSpace(firmwarePattern))
                                {
                                    strVersion = Regex.Replace(strVersion, firmwarePattern, "");
                                }
                                else
                                {
                                    foreach (var sep in separtors)
                                    {
                                        if (!string.IsNullOrWhiteSpace(sep) && (sep != "." && sep != "-"))
                                        {
                                            strVersion = strVersion.Replace(sep, string.Empty);
                                        }
                                    }
                                }
                                firmwareVersion = GetFwVersion(strVersion);
                                firmwareVersions.Add(firmwareVersion);
                            }
                            // The highest parsed version among all matching library files becomes
                            // the cached latest version for this key.
                            latestFirmwareVersion = firmwareVersions.Max();
                            // Exactly one key can equal deviceFirmware, so this loop just
                            // overwrites that key's cached value.
                            foreach (var key in dictFirmwareKeyLatestVersion.Where(kvp => kvp.Key == deviceFirmware).Select(kvp => kvp.Key).ToList())
                                dictFirmwareKeyLatestVersion[key] = latestFirmwareVersion;
                        }
                        else
                        {
                            // With no files for this key, its cache entry is removed. The lookup
                            // below then yields null, and the device ends up with
                            // IsFirmwareUpgrade false.
                            dictFirmwareKeyLatestVersion?.Remove(deviceFirmware);
                            selectedDevice.IsFirmwareAvailableInLibrary = false;
                        }

                        // get the selected device firmware version
                        var deviceVersion = selectedDevice.FirmwareVersion;
                        // A parenthesised suffix is cut off. For example, "2.1.3(build7)" becomes
                        // "2.1.3".
                        if (selectedDevice.FirmwareVersion.Contains("("))
                        {
                            deviceVersion = selectedDevice.FirmwareVersion.Substring(0, selectedDevice.FirmwareVersion.IndexOf("("));
                        }
                        string deviceFirmwareVersion = string.Empty;
                        if (camManufacturer == ManufactureType.IP)
                        {
                            var last = deviceVersion.LastIndexOf(".") + 1;
                            deviceSeries = deviceVersion.Substring(0, last);
                        }
                        // When either part is empty, deviceFirmwareVersion stays empty and that
                        // empty string is what gets parsed. Replace removes every occurrence of
                        // the series, not only a leading one.
                        if (!string.IsNullOrEmpty(deviceVersion) && !string.IsNullOrEmpty(deviceSeries))
                        {
                            deviceFirmwareVersion = deviceVersion.Replace(deviceSeries, string.Empty);
                        }

                        var selectedDeviceFirmwareVer = GetFwVersion(deviceFirmwareVersion);

                        // get the latest firmware version of the particular device firmware
                        latestFirmwareVersion = dictFirmwareKeyLatestVersion.Where(kvp => kvp.Key == deviceFirmware).Select(kvp => kvp.Value).FirstOrDefault();
                        // compare the selected device firmware version with latest   
                        int? compareLatestFirmware = latestFirmwareVersion?.CompareTo(selectedDeviceFirmwareVer);

                        System.Version zeroVersion = new System.Version(0, 0, 0);

                        // An upgrade is flagged only when the device version is above 0.0.0 and
                        // the library holds a newer one. For example, device 2.1.3 against library
                        // 2.1.5 gives true. A null device version, or a null comparison, gives
                        // false.
                        if (selectedDeviceFirmwareVer > zeroVersion && compareLatestFirmware > 0)
                        {                         
                                // compare succeed, ready for upgrade to latest firmware
                                selectedDevice.IsFirmwareUpgrade = true;
                        }                       
                        else
                        {
                            selectedDevice.IsFirmwareUpgrade = false;
                        }
                    }
                    else
                    {
                        // Models missing from the library keep whatever upgrade flags they already
                        // had.
                        Common.Log.Writelog("DeviceManager-> CheckFirmwareUpgrades() Camera Model:- " + selectedDevice.ProductName + " not found in Firmware library");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, "DeviceManager-> CheckFirmwareUpgrades() exception ->", true);
            }
        }

        /// <summary>
        /// Get all the firmwares from firmware library that are matching the selected device's firmware pattern.
        /// </summary>
        /// <param name="deviceFirmware">the firmware of selected device, parts seperated by #</param>
        /// <param name="firmwarePattern">the regular expression pattern used to find the firmwares, if any</param>
        /// <param name="manufactureType">the manufacturer of the device</param>
        /// <returns></returns>
        public List<string> GetFirmwareList(string deviceFirmware, out string firmwarePattern, ManufactureType manufactureType = ManufactureType.Onvif)
        {
            // The pattern stays empty except in the IP branch, so callers fall back to
            // literal-part stripping.
            firmwarePattern = "";
            // A key without '#' or a missing upload folder makes the method return null rather
            // than an empty list.
            if (!string.IsNullOrEmpty(deviceFirmware) && deviceFirmware.Contains("#"))
            {
                var firmwareLibPath = AppDomain.CurrentDomain.BaseDirectory + "Firmware_Library_Uploads";
                if (Directory.Exists(firmwareLibPath))
                {
                    var info = new DirectoryInfo(firmwareLibPath);
                    string[] separtors = deviceFirmware.Split('#');
                    // Only the first '#' part of the key is used to find files.
                    string strToSearch = separtors[0];
                    List<string> lstFileNames = null;
                    if (manufactureType == ManufactureType.IP)
                    {
                        // Using Regular Expression                                                                                     
                        int count = 0;
                        int last = 0;
                        int length = 0;
                        try
                        {
                            // Builds a regex from the first five dot-terminated segments of the
                            // search text: the first and fifth are kept literally, and the middle
                            // three become \d{1,2}. For example, "FW-A.10.2.3.B." gives
                            // "FW-A.\d{1,2}.\d{1,2}.\d{1,2}.B.". The dots are regex wildcards.
                            while (count < 5)
                            {
                                last = strToSearch.IndexOf(@".", length) + 1;
                                // get the first and last letters i.e; T and O in TYInSnRp(x-v10.0.0.10260211-O) for Regex pattern as multiple firmwares are there and place . and from V to V .9
                                count++;
                                if (count == 1 || count == 5)
                                {
                                    firmwarePattern = firmwarePattern + strToSearch.Substring(length, last - length);
                                }
                                else
                                {
                                    firmwarePattern = firmwarePattern + "\\d{1,2}.";
                                }
                                length = last;
                            }
                            if (!string.IsNullOrWhiteSpace(firmwarePattern))
                            {
                                Regex reg = new Regex(firmwarePattern);
                                // Match is not anchored, so a file qualifies when the pattern
                                // matches anywhere in its name.
                                lstFileNames = info.GetFiles().Where(t => reg.Match(t.Name).Success).Select(t => t.Name).ToList();
                                // Files are sorted in descending order of the text left after
                                // removing the match, compared as strings. So a remainder of "9"
                                // sorts above "10".
                                lstFileNames = lstFileNames.Select(i => new { i, m = i.Replace(reg.Match(i).Value, "") }).OrderByDescending(b => b.m.Trim()).Select(b => b.i).ToList();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A search text with too few dots can make Substring throw.
                            // lstFileNames then stays null and the substring search below is used,
                            // while the partly built pattern is still returned through the out
                            // parameter.
                            Log.LogExp(ex, "DeviceManager-> Faild in fetching Topview firmwares from library using rege exp. exception ->", true);
                        }
                    }
                    if (lstFileNames == null)
                    {
                        // Get the latest firmware for the device.
                        lstFileNames = info.GetFiles().Where(t => t.Name.Contains(strToSearch)).Select(t => t.Name).OrderByDescending(t => t).ToList();
                    }
                    // The list may be empty when the folder holds no matching files.
                    return lstFileNames;
                }
            }
            return null;
        }

        /// <summary>
        /// Search the devices with the selected filters and bind them to the tree
        /// </summary>
        /// <param name="IsCheckedAll"></param>
        /// <param name="IsCheckedOnvif"></param>
        /// <param name="IsCheckedIP"></param>
        /// <param name="isCheckedIPFilter"></param>
        /// <param name="IsNeedToSearchExactIp"></param>
        public void SearchDevices(bool IsCheckedAll, bool IsCheckedOnvif, bool IsCheckedIP, string startIPAddress, string endIPAddress, bool isCheckedIPFilter, string searchString, bool IsNeedToSearchExactIp = false)
        {
            // Only the first true flag is used, in the order All, Onvif, IP. When all three are
            // false, nothing is rebound and the previous tree stays in place.
            if (IsCheckedAll)
            {
                BindTreeData(ManufactureType.Onvif, true, startIPAddress, endIPAddress, isCheckedIPFilter, searchString, IsNeedToSearchExactIp);
            }
            else if (IsCheckedOnvif)
            {
                BindTreeData(ManufactureType.Onvif, false, startIPAddress, endIPAddress, isCheckedIPFilter, searchString, IsNeedToSearchExactIp);
            }
            else if (IsCheckedIP)
            {
                BindTreeData(ManufactureType.IP, false, startIPAddress, endIPAddress, isCheckedIPFilter, searchString, IsNeedToSearchExactIp);
            }
        }

        /// <summary>
        /// Supporting for all type of devices, manufacturers onvif, VictorEye, Topview etc.,
        /// </summary>
        /// <param name="manufactureType"></param>
        /// <param name="IsAllDevices"></param>
        /// <returns></returns>
        public List<Device> BindTreeData(ManufactureType manufactureType, bool IsAllDevices, string startIPAddress, string endIPAddress, bool isCheckedIPFilter, string searchString, bool IsNeedToMatchExactIP = false)
        {
            // New list objects replace the old ones rather than clearing them, so a tree already
            // handed out by LoadAllDevices keeps its old contents.
            IsFilterApplied = true;
            cdeviceNamesList = new List<MyDeviceInfo>();
            lst = new List<Device>();

            string startIP = startIPAddress;
            string endIP = endIPAddress;

            // The string "..." is treated the same as an empty address.
            if (startIP == "...")
            {
                startIP = string.Empty;
            }
            if (endIP == "...")
            {
                endIP = string.Empty;
            }

            long startIPValue = 0;
            long endIPValue = 0;

            // The numeric range is computed only when both ends are present. Every range filter
            // below repeats that check, so the zero defaults are never used for filtering.
            if (!string.IsNullOrEmpty(startIP) && !string.IsNullOrEmpty(endIP))
            {
                startIPValue = startIP.GetIpNumber();
                endIPValue = endIP.GetIpNumber();
            }

            // Any product whose name contains "next", in any case, is re-tagged as Next on every
            // bind, overwriting the type set by discovery. Such devices then drop out of the Onvif
            // and IP filters, and GetDefaultNextDevices picks them up.
            var nextDevices = lstDevice_Info.Where(v => v.ProductName.IndexOf("next", StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            if (nextDevices != null)
            {
                nextDevices.ForEach(item => { item.ManufactureType = ManufactureType.Next; });
            }

            // Exact-IP mode compares searchString with strIpAddress and ignores the manufacturer,
            // range and text filters.
            if (IsNeedToMatchExactIP)
            {
                groupbyName = lstDevice_Info.Where(w => w.strIpAddress == searchString).OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();
            }
            else if (IsAllDevices)
            {
                if (isCheckedIPFilter && !string.IsNullOrEmpty(startIP) && !string.IsNullOrEmpty(endIP))
                {                  
                    if (!string.IsNullOrEmpty(searchString))
                    {
                        // In the all-devices range branch, the text search checks product name and
                        // IP only, not the MAC address, unlike the other search branches.
                        groupbyName = lstDevice_Info.Where(w => (w.IpAddress >= startIPValue && w.IpAddress <= endIPValue) && (w.ProductName.ToLower().Contains(searchString.ToLower()) || w.IpAddress1.ToString().ToLower().Contains(searchString.ToLower()))).OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();                       
                    }
                    else
                    {
                        groupbyName = lstDevice_Info.Where(w => (w.IpAddress >= startIPValue && w.IpAddress <= endIPValue)).OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(searchString))
                    {
                        // Searches are lowercase substring matches over product name, IP text and
                        // MAC address. A null MAC is treated as an empty string.
                        groupbyName = lstDevice_Info.Where(w => w.ProductName.ToLower().Contains(searchString.ToLower()) || w.IpAddress1.ToString().ToLower().Contains(searchString.ToLower()) || (w.StrMacAddress == null ? string.Empty : w.StrMacAddress).ToString().ToLower().Contains(searchString.ToLower())).OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();
                    }
                    else
                    {
                        groupbyName = lstDevice_Info.OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();
                    }
                }
            }
            else
            {
                // The Onvif filter keeps only devices whose type is exactly Onvif.
                if (manufactureType == ManufactureType.Onvif)
                {
                    if (isCheckedIPFilter && !string.IsNullOrEmpty(startIP) && !string.IsNullOrEmpty(endIP))
                    {
                        if (!string.IsNullOrEmpty(searchString))
                        {
                            groupbyName = lstDevice_Info.Where(w => (w.IpAddress >= startIPValue && w.IpAddress <= endIPValue) && w.ManufactureType == ManufactureType.Onvif && (w.ProductName.ToLower().Contains(searchString.ToLower()) || w.IpAddress1.ToString().ToLower().Contains(searchString.ToLower()) || (w.StrMacAddress == null ? string.Empty : w.StrMacAddress).ToString().ToLower().Contains(searchString.ToLower()))).OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();
                        }
                        else
                        {
                            groupbyName = lstDevice_Info.Where(w => (w.IpAddress >= startIPValue && w.IpAddress <= endIPValue) && w.ManufactureType == ManufactureType.Onvif).OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(searchString))
                        {
                            groupbyName = lstDevice_Info.Where(w => w.ManufactureType == ManufactureType.Onvif && (w.ProductName.ToLower().Contains(searchString.ToLower()) || w.IpAddress1.ToString().ToLower().Contains(searchString.ToLower()) || (w.StrMacAddress == null ? string.Empty : w.StrMacAddress).ToString().ToLower().Contains(searchString.ToLower()))).OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();
                        }
                        else
                        {
                            groupbyName = lstDevice_Info.Where(w => w.ManufactureType == ManufactureType.Onvif).OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();
                        }
                    }
                }
                else if (manufactureType == ManufactureType.IP)
                {
                    if (isCheckedIPFilter && !string.IsNullOrEmpty(startIP) && !string.IsNullOrEmpty(endIP))
                    {
                        if (!string.IsNullOrEmpty(searchString))
                        {
                            groupbyName = lstDevice_Info.Where(w => (w.IpAddress >= startIPValue && w.IpAddress <= endIPValue) && (w.ManufactureType == ManufactureType.IP || w.ManufactureType == ManufactureType.Topview) && (w.ProductName.ToLower().Contains(searchString.ToLower()) || w.IpAddress1.ToString().ToLower().Contains(searchString.ToLower()) || (w.StrMacAddress == null ? string.Empty : w.StrMacAddress).ToString().ToLower().Contains(searchString.ToLower()))).OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();
                        }
                        else
                        {
                            groupbyName = lstDevice_Info.Where(w => (w.IpAddress >= startIPValue && w.IpAddress <= endIPValue) && (w.ManufactureType == ManufactureType.IP || w.ManufactureType == ManufactureType.Topview)).OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(searchString))
                        {
                            groupbyName = lstDevice_Info.Where(w => (w.ManufactureType == ManufactureType.IP || w.ManufactureType == ManufactureType.Topview) && (w.ProductName.ToLower().Contains(searchString.ToLower()) || w.IpAddress1.ToString().ToLower().Contains(searchString.ToLower()) || (w.StrMacAddress == null ? string.Empty : w.StrMacAddress).ToString().ToLower().Contains(searchString.ToLower()))).OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();
                        }
                        else
                        {
                            groupbyName = lstDevice_Info.Where(w => w.ManufactureType == ManufactureType.IP || w.ManufactureType == ManufactureType.Topview).OrderBy(w => w.ProductName).GroupBy(x => x.ProductName).ToList();
                        }
                    }
                }
            }

            // One MyDeviceInfo is built per product-name group, in product-name order, holding
            // that group's devices and their count.
            foreach (var nameGroup in groupbyName)
            {
                MyDeviceInfo cdeviceNames = new MyDeviceInfo
                {
                    HardwareName = nameGroup.Key,
                    Items = nameGroup.ToList<DEVICE_INFO>(),
                    ItemCount = nameGroup.Count()
                };
                cdeviceNamesList.Add(cdeviceNames);
            }

            int totalChildItemCount = 0;
            // A group's root is marked checked only when every device in it has IsChildChecked.
            // The total device count across groups becomes the root's ParentItemCount.
            foreach (MyDeviceInfo nameGroup in cdeviceNamesList)
            {
                int childItemCount = nameGroup.Items.Count();                
                totalChildItemCount = totalChildItemCount + childItemCount;
                if (nameGroup.Items.All(c => c.IsChildChecked == true))
                {
                    nameGroup.IsRootChecked = true;
                }
            }

            // The tree always has exactly one root Device, even when the filter matched nothing;
            // in that case its Items list is empty.
            Device device = new Device();
            device.Items = cdeviceNamesList;
            device.ParentItemCount = totalChildItemCount;
            lst.Add(device);
            return lst;
        }

        /// <summary>
        /// Returns the group for this product name from the last bind, or null if that product was
        /// not in the filtered result.
        /// </summary>
        public MyDeviceInfo GetGroupedData(string productName)
        {
            return cdeviceNamesList.FirstOrDefault(x => x.HardwareName == productName);
        }

        /// <summary>
        /// to validate connection credentials are correct in IP devices and returns success of fail return message
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="IpAddress"></param>
        /// <param name="Port"></param>
        /// <param name="manufactureType"></param>
        /// <returns></returns>
        public bool validateDeviceCredentials(string Username, string Password, string IpAddress, string Port, ManufactureType manufactureType, bool isIPSearch = false)
        {
            try
            {
                bool isConnected = false;
                string productName = string.Empty;
                string firmwareVer = string.Empty;
                string serialNumber = string.Empty;
                string hardwareId = string.Empty;
                string Mac = string.Empty;
                string defaultGateway = string.Empty;
                bool isDHCP = false;
                bool isFirmwareUpgrade = false;
                string strSubnetMask = string.Empty;

                Regex regex = new Regex(@"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$");

                try
                {
                    if (regex.IsMatch(IpAddress))
                    {
                        // Only the IP and user name are logged.
                        Common.Log.Writelog(" camera " + IpAddress + " Username " + Username);

                        DeviceInputsInfo info = new DeviceInputsInfo(Username, Password, IpAddress,
                            Port, null, null, manufactureType, "");

                        // only a local search should call get settings, because for global search we have all the info we need. 
                        info.IsIPRangeSearch = isIPSearch;

                        // Passing true writes these credentials into an already cached manager
                        // before validating. A device with no cached manager gets a new one built
                        // with them.
                        ViManager.DeviceNetworkData deviceNetworkData =
                            GetSetConcurrentDictCameraManager(info, true)
                            .ValidateUserCredentials(info);

                        // A null result means validation failed, and every local value keeps its
                        // empty or false default.
                        if (deviceNetworkData != null)
                        {
                            isConnected = true;
                            productName = deviceNetworkData.Model;
                            firmwareVer = deviceNetworkData.FirmwareVersion;
                            serialNumber = deviceNetworkData.SerialNumber;
                            hardwareId = deviceNetworkData.HardwareId;
                            Mac = deviceNetworkData.MacAddress;
                            defaultGateway = deviceNetworkData.NetworkDefaultGateway;
                            isDHCP = deviceNetworkData.IsDHCP;
                            isFirmwareUpgrade = deviceNetworkData.IsFirmwareUpgrade;
                            strSubnetMask = deviceNetworkData.SubnetMask;
                        }

                        // A device that is not yet listed is added with only IP, numeric IP and
                        // port, and only when validation succeeded. A failed check for an unknown
                        // IP adds nothing.
                        DEVICE_INFO deviceInfo = lstDevice_Info.FirstOrDefault(item => item.strIpAddress == info.IpAddress);
                        if (deviceInfo == null && deviceNetworkData != null)
                        {
                            // add to the list if the device isn't there already.                     
                            deviceInfo = new DEVICE_INFO()
                            {
                                IpAddress1 = System.Net.IPAddress.Parse(info.IpAddress),
                                IpAddress = info.IpAddress.GetIpNumber(),
                                Port = Port
                            };
                            lstDevice_Info.Add(deviceInfo);
                        }

                        // update the device properties if the device was found on the list of devices... 
                        if (deviceInfo != null)
                        {
                            if (deviceNetworkData == null)
                            {
                                isConnected = false;
                            }
                            else
                            {
                                isConnected = true;
                            }
                            // Model is overwritten even when empty, so a failed check clears it.
                            // ProductName is kept unless a new name arrived.
                            deviceInfo.Model = productName;
                            // product name can't be null or empty in deviceInfo so if it is set it with isconnected setting in previous block.
                            if (!string.IsNullOrEmpty(productName))
                            {
                                deviceInfo.ProductName = productName;
                            }

                            deviceInfo.SerialNumber = serialNumber;
                            deviceInfo.HardwareId = hardwareId;
                            // The credentials are stored on the device even when validation
                            // failed, in which case IsAuthorized is false.
                            deviceInfo.IsAuthorized = isConnected;
                            deviceInfo.DeviceUserName = info.Username;
                            deviceInfo.DevicePassword = info.Password;
                            if (!string.IsNullOrEmpty(Mac))
                            {
                                deviceInfo.StrMacAddress = Mac;
                            }
                            if (!string.IsNullOrEmpty(firmwareVer))
                            {
                                deviceInfo.FirmwareVersion = firmwareVer;
                            }
                            if (!string.IsNullOrEmpty(defaultGateway))
                            {
                                deviceInfo.Gateway1 = IPAddress.Parse(defaultGateway);
                            }
                            // A failed check leaves isDHCP false, so the device's IPMode becomes
                            // Static.
                            deviceInfo.IPMode = isDHCP == false ? IpModEnum.Static.ToString() : IpModEnum.DHCP.ToString();
                            // The flag reported by the device is set first. The library check
                            // below overwrites it whenever the device's model is found in the
                            // library.
                            deviceInfo.IsFirmwareUpgrade = isFirmwareUpgrade;
                            deviceInfo.DeviceNotAuthorized = string.Empty;
                            if (!string.IsNullOrEmpty(strSubnetMask))
                            {
                                deviceInfo.Subnet1 = IPAddress.Parse(strSubnetMask);
                            }
                            if(deviceNetworkData?.HostName != null)
                                deviceInfo.ServerName = deviceNetworkData.HostName;
                            // The library check runs after FirmwareVersion has been updated, so it
                            // compares the freshly reported version.
                            CheckFirmwareUpgrades(deviceInfo.strIpAddress);
                        }

                        // The return sits inside the valid-IP branch. An invalid IP, or an
                        // exception in the inner block, falls through to the false return at the
                        // end.
                        return isConnected;
                    }
                }
                catch(Exception ex)
                {
                    Common.Log.LogExp(ex, "DeviceManager-> validateDeviceCredentials() Failed at checking firmware upgrade exception ->", true);
                }
            }
            catch (Exception ex)
            {
                Common.Log.LogExp(ex, "DeviceManager-> validateDeviceCredentials() exception ->", true);
            }
            return false;
        }

        /// <summary>
        /// change the default credentials of the selected device
        /// </summary>
        /// <param name="username"></param>
        /// <param name="globalPassword"></param>
        /// <param name="newPassword"></param>
        /// <param name="ipAddress"></param>
        /// <param name="port"></param>
        /// <param name="manufactureType"></param>
        /// <returns></returns>
        public bool ChangeDeviceCredentials(string username, string globalPassword, string newPassword, string ipAddress, string port, ManufactureType manufactureType)
        {
            bool isDeviceUpdateSuccess = false;
            try
            {
                // The inputs carry the new password, but passing false below means an already
                // cached manager keeps its old credentials. These inputs only matter when a new
                // manager has to be created.
                DeviceInputsInfo info = new DeviceInputsInfo(username, newPassword, ipAddress,
                           port, null, null, manufactureType, "");
                // ChangeCredentials receives both the current global password and the new one,
                // along with the address and port.
                isDeviceUpdateSuccess = GetSetConcurrentDictCameraManager(info,false)
                                .ChangeCredentials(username, globalPassword, newPassword, ipAddress, port);
                if (isDeviceUpdateSuccess)
                {
                    // Every list entry with this IP is updated. On success, the new password is
                    // stored and the error text is cleared.
                    lstDevice_Info.Where(w=>w.strIpAddress == ipAddress).ToList().ForEach(w=>{
                        w.IsAuthorized = true;
                        w.DevicePassword = newPassword;
                        w.DeviceNotAuthorized = string.Empty;
                    });
                }                    
                else
                {
                    // On failure, the entries fall back to the global password and show the
                    // failure message. An exception leaves the entries untouched and returns
                    // false.
                    lstDevice_Info.Where(w => w.strIpAddress == ipAddress).ToList().ForEach(w => {
                        w.IsAuthorized = false;
                        w.DevicePassword = globalPassword;
                        w.DeviceNotAuthorized = "Failed to change device credentials";
                    });
                }
            }
            catch (Exception ex)
            {
                Common.Log.LogExp(ex, "DeviceManager-> ChangeDeviceCredentials() exception ->", true);
            }
            return isDeviceUpdateSuccess;
        }

        /// <summary>
        /// upgrade the firmware of the selected device with the given firmware file
        /// </summary>
        /// <param name="selectedDevice"></param>
        /// <param name="firmwareFile"></param>
        /// <param name="firmwareFileByteArray"></param>
        /// <returns></returns>
        public async Task<FirmwareUpgradeResponse> UpgradeFirmware(DeviceInputsInfo selectedDevice,string firmwareFile, byte[] firmwareFileByteArray)
        {
            // The upgrade uses the device's cached manager. Exceptions are not caught here and
            // reach the caller.
            FirmwareUpgradeResponse response =
                await GetSetConcurrentDictCameraManager(selectedDevice, false)
                .UpgradeDeviceFirmware(selectedDevice, 
                firmwareFile, 
                firmwareFileByteArray);
            return response;
        }

        /// <summary>
        /// update the network settings
        /// </summary>
        /// <param name="selectedDevice"></param>
        /// <param name="networkSettings"></param>
        /// <returns></returns>
        public async Task UpdateNetworkSettings(DeviceInputsInfo selectedDevice, NetworkSettings networkSettings)
        {
            try
            {
                // The cached manager is reused, or created from selectedDevice if none exists yet.
                CameraManager manager =
                GetSetConcurrentDictCameraManager(selectedDevice, false);
                Common.Log.Writelog("DeviceManager->CameraManager info IP address : " + manager?._ipAddress +
                    ",port number: " + manager?._port + ",User name: " + manager?._username);
                Common.Log.Writelog("DeviceManager->Before update network details,IP address : " + networkSettings?.IpAddress +
                    ",port number: " + networkSettings?.Port + ",Gateway: " + networkSettings?.Gateway + ",SubnetMask: " + networkSettings?.SubnetMask);
                // networkSettings is passed by ref, so the flags and addresses read afterwards are
                // the values the manager left in it.
                manager.UpdateDeviceNetworkSettings(selectedDevice, ref networkSettings);
                Common.Log.Writelog("DeviceManager->After Update network details,IP address : " + networkSettings?.IpAddress +
                    ",port number: " + networkSettings?.Port + ",Gateway: " + networkSettings?.Gateway + ",SubnetMask: " + networkSettings?.SubnetMask);

                // After a port change, the cached manager's port is updated so later calls reach
                // the device on the new port.
                if (networkSettings.IsPortChanged)
                {
                    concurrentDictCameraManager.Where(t => t.Key == selectedDevice.IpAddress).ToList().ForEach(w =>
                    {
                        w.Value._port = networkSettings.Port;
                    });
                }

                if (networkSettings.IsIPAddressChanged)
                {
                    CameraManager manager1 = null;

                    // Static to DHCP: the device gets a new address, so drop its cached camera manager
                    if (selectedDevice.IpMode == IpModEnum.Static.ToString() &&
                        networkSettings.Ipmode == IpModEnum.DHCP.ToString())
                    {
                        // The return skips the rename branch. The next call for the device's new
                        // address builds a fresh manager.
                        concurrentDictCameraManager.TryRemove(selectedDevice.IpAddress, out manager1);
                        return;
                    }

                    // The manager is moved to the new address key and keeps its credentials. If a
                    // manager is already stored under the new key, TryAdd returns false and the
                    // moved one is not stored.
                    if (selectedDevice.IpAddress != networkSettings.IpAddress)
                    {
                        // remove the item and re-add it since you can't add based on changing the key alphanumeric key in the dictionary.
                        if (concurrentDictCameraManager.TryRemove(selectedDevice.IpAddress, out manager1))
                        {
                            manager1._ipAddress = networkSettings.IpAddress;
                            concurrentDictCameraManager.TryAdd(networkSettings.IpAddress, manager1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Log.LogExp(ex, "DeviceManager-> UpdateNetworkSettings() exception ->", true);
            }
        }

        /// <summary>
        /// To set global credentials and get the camera manager of the device
        /// </summary>
        /// <param name="selectedDevice"></param>
        /// <param name="setGlobalCredentials"></param>
        /// <returns></returns>
        public CameraManager GetSetConcurrentDictCameraManager(DeviceInputsInfo selectedDevice, bool setGlobalCredentials)
        {
            CameraManager cameraManager = null;
            // Managers are matched by IP alone. The port and manufacturer passed in are used only
            // when a new manager is created.
            if (concurrentDictCameraManager.Keys.Contains(selectedDevice.IpAddress))
            {
                // Credentials are overwritten only when the caller asks for it. Otherwise the
                // cached manager keeps the credentials it already had.
                if (setGlobalCredentials)
                {
                    concurrentDictCameraManager.Where(t => t.Key == selectedDevice.IpAddress).ToList().ForEach(w =>
                    {
                        w.Value._username = selectedDevice.Username;
                        w.Value._password = selectedDevice.Password;
                    });
                }
                cameraManager = concurrentDictCameraManager.Where(t => t.Key == selectedDevice.IpAddress).Select(t => t.Value).FirstOrDefault();
            }
            else
            {
                // A new manager is built from all the inputs and cached under the IP for later
                // calls.
                cameraManager = new CameraManager(selectedDevice.manufactureType, selectedDevice.IpAddress,
                      selectedDevice.Port, selectedDevice.Username, selectedDevice.Password);
                concurrentDictCameraManager.TryAdd(selectedDevice.IpAddress, cameraManager);
            }
            return cameraManager;
        }

        /// <summary>
        /// to get the devices which are in default state, 
        /// </summary>
        public async Task<List<DEVICE_INFO>> GetDefaultNextDevices(List<DEVICE_INFO> devices)
        {
            List<DEVICE_INFO> defaultDevices = new List<DEVICE_INFO>();
            try
            {
                // A null or empty argument means all Next devices in the list; otherwise the given
                // devices are narrowed to Next. The Next type is set by BindTreeData, so devices
                // appear here only after a bind has tagged them.
                if (devices == null || devices.Count == 0)
                {
                    devices = lstDevice_Info.Where(item => item.ManufactureType == ManufactureType.Next).ToList();
                }
                else
                {
                    devices = devices.Where(item => item.ManufactureType == ManufactureType.Next).ToList();
                }
                // A device counts as being in default state when a GET on this path returns 200
                // OK. Any other status, or an error, leaves it out.
                string urlFormat = "http://{0}/cgi-bin/initpwd.cgi";
                foreach (DEVICE_INFO dev in devices)
                {
                    try
                    {
                        Uri url = new Uri(string.Format(urlFormat, dev.strIpAddress));
                        using HttpClient client = new HttpClient();
                        using HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Get, url);
                        // Each probe has a 10-second timeout, and probes run one after another, so
                        // three unreachable devices can take about 30 seconds.
                        client.Timeout = new TimeSpan(0, 0, 10);
                        using var res = await client.SendAsync(req);
                        if (res.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            defaultDevices.Add(dev);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An unreachable device is not in default state; the others are still checked.
                        Common.Log.LogExp(ex, "DeviceManager-> GetDefaultNextDevices() " + dev.strIpAddress + " exception ->", true);
                    }
                }
            }
            catch (Exception ex)
            {

                Common.Log.LogExp(ex, "DeviceManager-> GetDefaultNextDevices() exception ->", true);
            }
            // The result holds only the devices that answered 200. It is empty when an outer
            // exception occurs.
            return defaultDevices;
        }

        /// <summary>
        /// Sends the new password to a device's initpwd endpoint as a POST query parameter and
        /// reports whether the device answered 200 OK.
        /// </summary>
        public bool SetDefaultCredentials(string newPassword, string ipAddress)
        {
            string urlFrmtReset = "http://{0}/cgi-bin/initpwd.cgi?pwd={1}";
            try
            {
                // The password is escaped so characters such as & or # stay part of the value. For
                // example, "a&b" becomes "a%26b". A null password is sent as an empty value.
                Uri url = new Uri(string.Format(urlFrmtReset, ipAddress, Uri.EscapeDataString(newPassword ?? string.Empty)));
                using HttpClient client = new HttpClient();
                using HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, url);
                using HttpResponseMessage res = client.SendAsync(req).Result;
                // The call blocks on Result until the response arrives, limited by HttpClient's
                // default 100-second timeout because none is set. Only status 200 counts as
                // success, and exceptions are logged and return false.
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Common.Log.LogExp(ex, "DeviceManager-> SetDefaultCredentials() exception ->", true);
            }
            return false;
        }
    }
}
