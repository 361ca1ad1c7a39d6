using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using VIManager.Common;

namespace MiviTix.NetworkInterfaceConfig
{
    /// <summary>
    /// Updates network adapter priority at run time
    /// </summary>
    public static class UpdateNetworkInterfacePriority
    {
        /// <summary>
        /// Will save network adapter information such as name, index, route metric and interface metric
        /// </summary>
        private static List<NWAdapterInfo> lstNWAdapterInfo = new List<NWAdapterInfo>();

        /// <summary>
        /// Filled by RunScriptForFetchAndUpdateNWInterfacePriority and read by
        /// CompareAndUpdateNetworkAdapterPrefrence, so the compare step only sees adapters from the
        /// latest fetch.
        /// </summary>
        private static List<NetworkInterface> networkInterfaces;

        /// <summary>
        /// Will be set as true if wired connection priority is updated
        /// </summary>
        private static bool isWiredPriorityUpdated = false;

        /// <summary>
        /// Will be set as true if wireless connection priority is updated
        /// </summary>
        private static bool isWirelessPriorityUpdated = false;

        /// <summary>
        /// Prefix for the exception log messages of this class.
        /// </summary>
        private static string className = "UpdateNetworkInterfacePriority";

        #region Network configuration methods

        /// <summary>
        /// Runs PowerShell script for fetching and updating network interface priority for ethernet and wifi
        /// </summary>
        public static void RunScriptForFetchAndUpdateNWInterfacePriority()
        {
            // Every exception is logged and swallowed, so callers never see a failure here.
            try
            {
                // Get all network interface except loop back and allow only Ethernet and WiFi
                networkInterfaces = NetworkInterface.GetAllNetworkInterfaces().Where(nic =>
                    nic.OperationalStatus == OperationalStatus.Up
                    && nic.Description!= "Npcap Loopback Adapter"
                    && (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                     || nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)).ToList();

                // Routes whose NextHop is not one of these gateways are dropped later, which
                // limits the update to adapters that are up and have a gateway.
                List<string> gatewayForCurrentNics = new List<string>();
                // Get gateways for available nics
                foreach (var nic in networkInterfaces)
                {
                    // A NIC with no gateway adds an empty range; only gateway addresses matter,
                    // not which NIC owns them.
                    gatewayForCurrentNics.AddRange(nic.GetIPProperties()?.GatewayAddresses?.Select(x => x.Address.ToString())?.ToList());
                }

                // Run PowerShell script through Microsoft.PowerShell.Management.NetRoute; PowerShell command: Get-NetRoute | Format-Table
                using PowerShell powerShell = PowerShell.Create();
                // Without parameters Get-NetRoute returns every route, so one interface can appear
                // in many rows.
                powerShell.AddCommand("Get-NetRoute");

                // Collect command output
                Collection<PSObject> output = powerShell.Invoke();

                // Clear existing network information
                lstNWAdapterInfo.Clear();

                // Invoke normally returns an empty collection rather than null, so the else branch
                // is rarely reached.
                if (output != null)
                {
                    foreach (PSObject item in output)
                    {
                        // Object for NWAdapterInfo to keep index, name, interface metric and route metric
                        NWAdapterInfo objNWAdapterInfo = new NWAdapterInfo();
                        // Properties that are not listed are ignored, and a missing one leaves the
                        // field at its default of 0, null or false.
                        foreach (var objInfo in item.Properties)
                        {
                            if (objInfo.Name == "InterfaceIndex")
                                objNWAdapterInfo.index = Convert.ToInt32(objInfo.Value);
                            else if (objInfo.Name == "InterfaceAlias")
                                objNWAdapterInfo.name = Convert.ToString(objInfo.Value);
                            else if (objInfo.Name == "InterfaceMetric")
                                objNWAdapterInfo.interfaceMetric = Convert.ToInt32(objInfo.Value);
                            else if (objInfo.Name == "RouteMetric")
                                objNWAdapterInfo.routeMetric = Convert.ToInt32(objInfo.Value);
                            else if (objInfo.Name == "Dhcp")
                                objNWAdapterInfo.isDHCP = Convert.ToBoolean(objInfo.Value);
                            else if (objInfo.Name == "NextHop")
                                objNWAdapterInfo.NextHop = Convert.ToString(objInfo.Value);
                        }

                        // Update only current available nics
                        if (!string.IsNullOrWhiteSpace(objNWAdapterInfo.NextHop) && gatewayForCurrentNics.Contains(objNWAdapterInfo.NextHop))
                        {
                            // Interfaces are matched by index, so each interface is kept only once
                            // even when it has several routes.
                            NWAdapterInfo objNWAdapterInfoAlreadyAdded = lstNWAdapterInfo.Where(info => info.index == objNWAdapterInfo.index).FirstOrDefault();

                            // If network information is not already added then add new
                            if (objNWAdapterInfoAlreadyAdded == null)
                            {
                                // Add network information
                                lstNWAdapterInfo.Add(objNWAdapterInfo);
                            }
                            else // Overwrite following metrics everytimes default gateway changes for same network.
                            {
                                // The highest interface metric seen across the routes of one
                                // interface wins. For example, rows with 25 and 35 keep 35.
                                if (objNWAdapterInfo.interfaceMetric > objNWAdapterInfoAlreadyAdded.interfaceMetric)
                                    objNWAdapterInfoAlreadyAdded.interfaceMetric = objNWAdapterInfo.interfaceMetric;
                            }
                        }
                    }
                    // Compare and update network adapter preference
                    CompareAndUpdateNetworkAdapterPrefrence();
                }
                else
                {
                    Log.Writelog("PowerShell command output null");
                }
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, className + "-> RunScriptForFetchAndUpdateNWInterfacePriority() Exception ->", true);
            }
        }

        /// <summary>
        /// Compare and update network adapter priority based on below priority order where highest priority is assigned minimum metric value 
        /// ETHERNET
        /// WIFI
        /// </summary>
        public static void CompareAndUpdateNetworkAdapterPrefrence()
        {
            // Metric for Ethernet
            var ethernetRouteMetric = 0;
            var ethernetInterfaceMetric = 0;

            // Metric for WiFi
            var wifiRouteMetric = 0;
            var wifiInterfaceMetric = 0;

            // Nework index
            var indexEthernet = 0;
            var indexWifi = 0;

            try
            {
                // If several adapters share a type, the last one in the list wins, so only one
                // Ethernet and one WiFi adapter are compared.
                foreach (var nwAdapterInfo in lstNWAdapterInfo)
                {
                    // Get available network interface based on run time network interface
                    var crntNetworkInterface = networkInterfaces.Where(x => x.Name == nwAdapterInfo.name).FirstOrDefault();
                    // Matching is by alias against NetworkInterface.Name. Adapters filtered out
                    // earlier, such as ones that are down, are skipped.
                    if (crntNetworkInterface != null)
                    {
                        // Set network interface type
                        nwAdapterInfo.NetworkInterfaceType = crntNetworkInterface.NetworkInterfaceType;
                        // Get Ethernet metrices
                        if (nwAdapterInfo.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                        {
                            ethernetRouteMetric = nwAdapterInfo.routeMetric;
                            ethernetInterfaceMetric = nwAdapterInfo.interfaceMetric;
                            indexEthernet = nwAdapterInfo.index;
                        }
                        // Get WiFi metrices
                        else if (nwAdapterInfo.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                        {
                            wifiRouteMetric = nwAdapterInfo.routeMetric;
                            wifiInterfaceMetric = nwAdapterInfo.interfaceMetric;
                            indexWifi = nwAdapterInfo.index;
                        }
                    }
                }
                // With both a wired and a wireless adapter found, if any Ethernet metric is not lower than the WiFi one then HIGH priority must be set to Ethernet
                if (indexEthernet != 0 && indexWifi != 0 && (wifiRouteMetric <= ethernetRouteMetric || wifiInterfaceMetric <= ethernetInterfaceMetric))
                {
                    // Command for updating network adapter priority
                    string command = "";

                    List<CommandParameter> commandParameters = new List<CommandParameter>();

                    // Will be true if network priority for Ethernet is not already updated and metrics for WiFi are higher than one
                    if (!isWiredPriorityUpdated && wifiRouteMetric > 1 && wifiInterfaceMetric > 1)
                    {
                        // Set network priority flag as updated
                        isWiredPriorityUpdated = true;

                        // Set ethernet as high priority network
                        command = "Set-NetRoute -InterfaceIndex " + indexEthernet + " -RouteMetric " + (wifiRouteMetric - 1) + " -InterfaceMetric " + (wifiInterfaceMetric - 1);

                        // Set command arguments
                        commandParameters.Add(new CommandParameter("InterfaceIndex", indexEthernet.ToString()));
                        commandParameters.Add(new CommandParameter("RouteMetric", (wifiRouteMetric - 1).ToString()));
                        commandParameters.Add(new CommandParameter("InterfaceMetric", (wifiInterfaceMetric - 1).ToString()));

                        Log.Writelog("Update priority for Wired connection " + command + " Old priority RouteMetric " + ethernetRouteMetric + " InterfaceMetric " + ethernetInterfaceMetric);
                    }
                    // Will be true if network priority for WiFi is not already updated
                    else if (!isWirelessPriorityUpdated)
                    {
                        // Set network priority flag as updated
                        isWirelessPriorityUpdated = true;

                        // Set WiFi as low priority network
                        command = "Set-NetRoute -InterfaceIndex " + indexWifi + " -RouteMetric " + (ethernetRouteMetric + 1) + " -InterfaceMetric " + (ethernetInterfaceMetric + 1);

                        // Set command arguments
                        commandParameters.Add(new CommandParameter("InterfaceIndex", indexWifi.ToString()));
                        commandParameters.Add(new CommandParameter("RouteMetric", (ethernetRouteMetric + 1).ToString()));
                        commandParameters.Add(new CommandParameter("InterfaceMetric", (ethernetInterfaceMetric + 1).ToString()));

                        Log.Writelog("Update priority for Wireless connection " + command + " Old priority RouteMetric " + wifiRouteMetric + " InterfaceMetric " + wifiInterfaceMetric);
                    }

                    // If commands avaialble then run below PowerShell script
                    if (commandParameters.Any())
                    {
                        // Run script to update network adapter priority
                        using PowerShell powerShell = PowerShell.Create();
                        // Parameter order is fixed: [0] index, [1] route metric, [2] interface
                        // metric. The interface metric is set through Set-NetIPInterface.
                        powerShell.AddCommand("Set-NetIPInterface").AddParameter(commandParameters[0].Name, commandParameters[0].Value).AddParameter(commandParameters[2].Name, commandParameters[2].Value);
                        powerShell.Invoke();

                        using PowerShell powerShellForRouteMetric = PowerShell.Create();
                        // The route metric is set separately with Set-NetRoute on the same
                        // interface index.
                        powerShellForRouteMetric.AddCommand("Set-NetRoute").AddParameter(commandParameters[0].Name, commandParameters[0].Value).AddParameter(commandParameters[1].Name, commandParameters[1].Value);
                        // Collect command output
                        var output = powerShellForRouteMetric.Invoke();

                        if (output == null)
                        {
                            Log.Writelog("PowerShell command output null for Wireless connection " + command + " Old priority " + wifiRouteMetric);
                            
                        }

                        // Run script for fetch current NW reading and update network interfact adapter reading for next update
                        RunScriptForFetchAndUpdateNWInterfacePriority();

                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, className + "-> CompareAndUpdateNetworkAdapterPrefrence() Exception ->", true);
            }
        }

        #endregion

        #region Class

        /// <summary>
        /// Network adapter information
        /// </summary>
        public class NWAdapterInfo
        {
            /// <summary>
            /// Adapter index
            /// </summary>
            public int index
            {
                get;
                set;
            }

            /// <summary>
            /// Adapter name
            /// </summary>
            public string name
            {
                get;
                set;
            }

            /// <summary>
            /// Interface metrix
            /// </summary>
            public int interfaceMetric
            {
                get;
                set;
            }

            /// <summary>
            /// Route metrix
            /// </summary>
            public int routeMetric
            {
                get;
                set;
            }

            /// <summary>
            /// Is DHCP enabled
            /// </summary>
            public bool isDHCP
            {
                get;
                set;
            }

            /// <summary>
            /// Next hop address
            /// </summary>
            public string NextHop
            {
                get;
                set;
            }

            /// <summary>
            /// Filled during the compare step from the live NetworkInterface, not from
            /// Get-NetRoute.
            /// </summary>
            public NetworkInterfaceType NetworkInterfaceType
            {
                get;
                set;
            }
        }
        #endregion
    }
}
