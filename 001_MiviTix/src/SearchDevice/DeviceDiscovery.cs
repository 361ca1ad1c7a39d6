using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using MiviTix.Utils;
using VIManager.CameraManufacturer;
using VIManager.Common;
using ViManager.utilities;

namespace MiviTix.SearchDevice
{
    /// <summary>
    /// Finds ONVIF cameras with one WS-Discovery Probe (SOAP 1.2 over UDP) to the address and port
    /// that App.config names, and keeps one Camera per responder.
    /// </summary>
    public class DeviceDiscovery
    {
        private const string ProbeMessage =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\" " +
            "xmlns:d=\"http://schemas.xmlsoap.org/ws/2005/04/discovery\" xmlns:dn=\"http://www.onvif.org/ver10/network/wsdl\">" +
            "<s:Header><a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe</a:Action>" +
            "<a:MessageID>uuid:{0}</a:MessageID>" +
            "<a:ReplyTo><a:Address>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</a:Address></a:ReplyTo>" +
            "<a:To s:mustUnderstand=\"1\">urn:schemas-xmlsoap-org:ws:2005:04:discovery</a:To></s:Header>" +
            "<s:Body><d:Probe><d:Types>dn:NetworkVideoTransmitter</d:Types></d:Probe></s:Body></s:Envelope>";

        /// <summary>
        /// How long answers are collected after the Probe.
        /// </summary>
        private static readonly TimeSpan ListenTime = TimeSpan.FromSeconds(3);

        public Dictionary<string, Camera> NewCameras = new Dictionary<string, Camera>();

        public void DiscoverLocalCameras(CancellationToken abort, Category category)
        {
            if (!category.all && !category.onvif)
            {
                return;
            }
            try
            {
                var address = IPAddress.Parse(ConfigurationManager.AppSettings["DiscoveryAddress"]);
                int port = Convert.ToInt32(ConfigurationManager.AppSettings["DiscoveryPort"]);
                using (var client = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
                {
                    byte[] probe = Encoding.UTF8.GetBytes(string.Format(ProbeMessage, Guid.NewGuid()));
                    client.Send(probe, probe.Length, new IPEndPoint(address, port));
                    client.Client.ReceiveTimeout = 200;
                    DateTime until = DateTime.Now + ListenTime;
                    while (DateTime.Now < until && !abort.IsCancellationRequested)
                    {
                        IPEndPoint sender = null;
                        byte[] answer;
                        try
                        {
                            answer = client.Receive(ref sender);
                        }
                        catch (SocketException)
                        {
                            continue;
                        }
                        AddProbeMatches(Encoding.UTF8.GetString(answer));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, "DeviceDiscovery->DiscoverLocalCameras()->Exception", true);
            }
        }

        private void AddProbeMatches(string answer)
        {
            try
            {
                foreach (XElement match in XDocument.Parse(answer).Descendants().Where(e => e.Name.LocalName == "ProbeMatch"))
                {
                    string xAddr = Words(match, "XAddrs").FirstOrDefault(x => x.StartsWith("http", StringComparison.OrdinalIgnoreCase));
                    if (xAddr == null)
                    {
                        continue;
                    }
                    Uri uri = new Uri(xAddr);
                    IPAddress ipAddress;
                    if (!IPAddress.TryParse(uri.Host, out ipAddress))
                    {
                        continue;
                    }
                    List<string> scopes = Words(match, "Scopes").ToList();
                    var info = new DEVICE_INFO
                    {
                        IpAddress1 = ipAddress,
                        IpAddress2 = IPAddress.None,
                        IpAddress = ipAddress.ToString().GetIpNumber(),
                        Port = uri.Port.ToString(),
                        ProductName = Scope(scopes, "hardware"),
                        ServerName = Scope(scopes, "name"),
                        MacAddress = ParseMac(Scope(scopes, "MAC")),
                        BootTime = "0",
                        ManufactureType = ManufactureType.Onvif
                    };
                    string key = match.Descendants().FirstOrDefault(e => e.Name.LocalName == "Address")?.Value ?? xAddr;
                    NewCameras[key] = new Camera { Info = info };
                }
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, "DeviceDiscovery->AddProbeMatches()->Exception", true);
            }
        }

        private static IEnumerable<string> Words(XElement match, string localName)
        {
            string text = match.Elements().FirstOrDefault(e => e.Name.LocalName == localName)?.Value ?? string.Empty;
            return text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The URL-decoded rest of the scope onvif://www.onvif.org/{name}/..., "" when absent.
        /// </summary>
        private static string Scope(List<string> scopes, string name)
        {
            string prefix = "onvif://www.onvif.org/" + name + "/";
            string scope = scopes.FirstOrDefault(s => s.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            return scope == null ? string.Empty : Uri.UnescapeDataString(scope.Substring(prefix.Length));
        }

        private static PhysicalAddress ParseMac(string mac)
        {
            try
            {
                string hex = mac.Replace(":", "").Replace("-", "").ToUpperInvariant();
                return hex.Length == 12 ? PhysicalAddress.Parse(hex) : PhysicalAddress.None;
            }
            catch (FormatException)
            {
                return PhysicalAddress.None;
            }
        }
    }
}
