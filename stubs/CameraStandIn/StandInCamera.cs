// Stand-in for an IP camera (a device, not rebuilt), for the tests only. It listens on a loopback
// address of its own and answers from its own state: the ONVIF device-service operations the camera
// library calls (SOAP 1.2; a WS-Security UsernameToken digest is wanted once the camera has users,
// GetSystemDateAndTime answers anyone), cgi-bin/initpwd.cgi (GET answers 200 only in the default
// state, POST ?pwd= sets the first password), and an HTTP-Digest protected firmware upload whose
// image text becomes the camera's firmware version. DiscoveryResponder answers WS-Discovery Probes
// for the cameras it hosts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace CameraStandIn
{
    public class StandInCamera : IDisposable
    {
        private const string Tds = "http://www.onvif.org/ver10/device/wsdl";
        private const string Tt = "http://www.onvif.org/ver10/schema";
        private const string Realm = "StandInCamera";
        private readonly object sync = new object();
        private readonly HashSet<string> nonces = new HashSet<string>();
        private TcpListener listener;

        public StandInCamera(string ipAddress)
        {
            IpAddress = ipAddress;
            Address = ipAddress;
        }

        public string IpAddress { get; }
        public int HttpPort { get; private set; } = 80;
        /// <summary>User names and passwords; with none the camera answers anyone.</summary>
        public Dictionary<string, string> Users { get; } = new Dictionary<string, string>();
        /// <summary>Not yet given its first password through initpwd.cgi.</summary>
        public bool DefaultState { get; set; }
        /// <summary>The user that initpwd.cgi gives its password to.</summary>
        public string InitialUser { get; set; } = "ADMIN";
        public string Manufacturer { get; set; } = "StandIn";
        public string Model { get; set; } = "Camera";
        public string FirmwareVersion { get; set; } = "1.0.0";
        public string SerialNumber { get; set; } = "SN0001";
        public string HardwareId { get; set; } = "HW1";
        public string MacAddress { get; set; } = "00-11-22-33-44-55";
        public string HostName { get; set; } = "camera";
        public string Address { get; set; }
        public int PrefixLength { get; set; } = 24;
        public string Gateway { get; set; } = "127.0.0.254";
        public bool Dhcp { get; set; }
        public string UploadDelay { get; set; } = "PT0S";
        public string ExpectedDownTime { get; set; } = "PT1S";
        /// <summary>The algorithm the upload's digest challenge names; null leaves the field out.</summary>
        public string DigestAlgorithm { get; set; } = "MD5";
        /// <summary>The body of the answer to an accepted upload.</summary>
        public string UploadAnswer { get; set; } = "OK";
        public DateTime BootTime { get; private set; } = DateTime.UtcNow;
        public string EndpointId { get; } = "urn:uuid:" + Guid.NewGuid();

        public StandInCamera Start()
        {
            Listen(HttpPort);
            return this;
        }

        public void Dispose()
        {
            lock (sync)
            {
                listener?.Stop();
                listener = null;
            }
        }

        private void Listen(int port)
        {
            lock (sync)
            {
                listener?.Stop();
                listener = new TcpListener(IPAddress.Parse(IpAddress), port);
                listener.Start();
                HttpPort = port;
                TcpListener current = listener;
                Task.Run(() => AcceptLoop(current));
            }
        }

        private async Task AcceptLoop(TcpListener current)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await current.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    string requestLine = ReadLine(stream);
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
                    {
                        int colon = line.IndexOf(':');
                        headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    string value;
                    if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    {
                        Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    }
                    byte[] body = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
                    for (int read = 0; read < body.Length;)
                    {
                        int n = stream.Read(body, read, body.Length - read);
                        if (n == 0) break;
                        read += n;
                    }
                    string[] parts = requestLine.Split(' ');
                    Respond(stream, Handle(parts[0], parts[1], headers, body));
                }
                catch (Exception)
                {
                }
            }
        }

        private Response Handle(string method, string target, Dictionary<string, string> headers, byte[] body)
        {
            string path = target.Split('?')[0];
            if (path == "/cgi-bin/initpwd.cgi")
            {
                lock (sync)
                {
                    if (!DefaultState)
                        return new Response(403, "Forbidden", "text/plain", "Forbidden");
                    if (method == "GET")
                        return new Response(200, "OK", "text/plain", "default");
                    Match pwd = Regex.Match(target, @"[?&]pwd=([^&]*)");
                    if (method != "POST" || !pwd.Success)
                        return new Response(400, "Bad Request", "text/plain", "Bad Request");
                    Users[InitialUser] = Uri.UnescapeDataString(pwd.Groups[1].Value);
                    DefaultState = false;
                    return new Response(200, "OK", "text/plain", "OK");
                }
            }
            if (path == "/firmware/upload" && method == "POST")
            {
                return Upload(headers, body);
            }
            if (path == "/onvif/device_service" && method == "POST")
            {
                return Soap(Encoding.UTF8.GetString(body));
            }
            return new Response(404, "Not Found", "text/plain", "Not Found");
        }

        private Response Upload(Dictionary<string, string> headers, byte[] body)
        {
            string authorization;
            headers.TryGetValue("Authorization", out authorization);
            lock (sync)
            {
                if (authorization == null || !DigestValid(authorization, "POST"))
                {
                    string nonce = Guid.NewGuid().ToString("N");
                    nonces.Add(nonce);
                    var challenge = new Response(401, "Unauthorized", "text/plain", "Unauthorized");
                    challenge.Headers.Add("WWW-Authenticate: Digest realm=\"" + Realm + "\", nonce=\"" + nonce + "\", qop=\"auth\"" + (DigestAlgorithm == null ? "" : ", algorithm=" + DigestAlgorithm));
                    return challenge;
                }
                FirmwareVersion = Encoding.UTF8.GetString(body).Trim();
                BootTime = DateTime.UtcNow;
                return new Response(200, "OK", "text/plain", UploadAnswer);
            }
        }

        /// <summary>RFC 2617 check of an Authorization: Digest answer to one of this camera's nonces.</summary>
        private bool DigestValid(string authorization, string method)
        {
            if (!authorization.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
                return false;
            var fields = Regex.Matches(authorization.Substring(7), @"(\w+)\s*=\s*(?:""([^""]*)""|([^\s,]*))").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value.ToLowerInvariant(), m => m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
            string user, nonce, password;
            if (!fields.TryGetValue("username", out user) || !fields.TryGetValue("nonce", out nonce)
                || !nonces.Contains(nonce) || !Users.TryGetValue(user, out password))
                return false;
            string ha1 = Md5(user + ":" + Realm + ":" + password);
            string ha2 = Md5(method + ":" + Field(fields, "uri"));
            string expected = Md5(ha1 + ":" + nonce + ":" + Field(fields, "nc") + ":" + Field(fields, "cnonce") + ":" + Field(fields, "qop") + ":" + ha2);
            return expected == Field(fields, "response");
        }

        private static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : string.Empty;
        }

        private Response Soap(string requestText)
        {
            XDocument request = XDocument.Parse(requestText);
            XElement operation = request.Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
            string name = operation.Name.LocalName;
            lock (sync)
            {
                if (name != "GetSystemDateAndTime" && Users.Count > 0 && !TokenValid(request))
                    return Fault("ter:NotAuthorized", "Sender not authorized");
                string result;
                switch (name)
                {
                    case "GetSystemDateAndTime":
                        DateTime now = DateTime.UtcNow;
                        result = "<tds:SystemDateAndTime><tt:DateTimeType>Manual</tt:DateTimeType><tt:DaylightSavings>false</tt:DaylightSavings><tt:UTCDateTime>"
                            + $"<tt:Time><tt:Hour>{now.Hour}</tt:Hour><tt:Minute>{now.Minute}</tt:Minute><tt:Second>{now.Second}</tt:Second></tt:Time>"
                            + $"<tt:Date><tt:Year>{now.Year}</tt:Year><tt:Month>{now.Month}</tt:Month><tt:Day>{now.Day}</tt:Day></tt:Date></tt:UTCDateTime></tds:SystemDateAndTime>";
                        break;
                    case "GetUsers":
                        result = string.Concat(Users.Keys.Select(u => $"<tds:User><tt:Username>{Esc(u)}</tt:Username><tt:UserLevel>Administrator</tt:UserLevel></tds:User>"));
                        break;
                    case "SetUser":
                        foreach (XElement user in Children(operation, "User"))
                            Users[Text(user, "Username")] = Text(user, "Password");
                        result = "";
                        break;
                    case "GetDeviceInformation":
                        result = $"<tds:Manufacturer>{Esc(Manufacturer)}</tds:Manufacturer><tds:Model>{Esc(Model)}</tds:Model><tds:FirmwareVersion>{Esc(FirmwareVersion)}</tds:FirmwareVersion>"
                            + $"<tds:SerialNumber>{Esc(SerialNumber)}</tds:SerialNumber><tds:HardwareId>{Esc(HardwareId)}</tds:HardwareId>";
                        break;
                    case "GetNetworkDefaultGateway":
                        result = $"<tds:NetworkGateway><tt:IPv4Address>{Esc(Gateway)}</tt:IPv4Address></tds:NetworkGateway>";
                        break;
                    case "SetNetworkDefaultGateway":
                        Gateway = Children(operation, "IPv4Address").First().Value;
                        result = "";
                        break;
                    case "GetNetworkInterfaces":
                        string address = $"<tt:Address>{Esc(Address)}</tt:Address><tt:PrefixLength>{PrefixLength}</tt:PrefixLength>";
                        result = $"<tds:NetworkInterfaces token=\"eth0\"><tt:Enabled>true</tt:Enabled><tt:Info><tt:Name>eth0</tt:Name><tt:HwAddress>{Esc(MacAddress)}</tt:HwAddress><tt:MTU>1500</tt:MTU></tt:Info>"
                            + "<tt:IPv4><tt:Enabled>true</tt:Enabled><tt:Config>"
                            + (Dhcp ? $"<tt:FromDHCP>{address}</tt:FromDHCP>" : $"<tt:Manual>{address}</tt:Manual>")
                            + $"<tt:DHCP>{(Dhcp ? "true" : "false")}</tt:DHCP></tt:Config></tt:IPv4></tds:NetworkInterfaces>";
                        break;
                    case "SetNetworkInterfaces":
                        if (Text(operation, "InterfaceToken") != "eth0")
                            return Fault("ter:InvalidArgVal", "Unknown interface token");
                        XElement ipv4 = Descendant(operation, "IPv4");
                        XElement manual = Descendant(ipv4, "Manual");
                        if (Descendant(ipv4, "DHCP") != null)
                            Dhcp = bool.Parse(Text(ipv4, "DHCP"));
                        if (manual != null)
                        {
                            Address = Text(manual, "Address");
                            PrefixLength = int.Parse(Text(manual, "PrefixLength"));
                            Dhcp = false;
                        }
                        result = "<tds:RebootNeeded>true</tds:RebootNeeded>";
                        break;
                    case "GetHostname":
                        result = $"<tds:HostnameInformation><tt:FromDHCP>false</tt:FromDHCP><tt:Name>{Esc(HostName)}</tt:Name></tds:HostnameInformation>";
                        break;
                    case "GetNetworkProtocols":
                        result = $"<tds:NetworkProtocols><tt:Name>HTTP</tt:Name><tt:Enabled>true</tt:Enabled><tt:Port>{HttpPort}</tt:Port></tds:NetworkProtocols>"
                            + "<tds:NetworkProtocols><tt:Name>RTSP</tt:Name><tt:Enabled>true</tt:Enabled><tt:Port>554</tt:Port></tds:NetworkProtocols>";
                        break;
                    case "SetNetworkProtocols":
                        XElement http = Children(operation, "NetworkProtocols").FirstOrDefault(p => Text(p, "Name") == "HTTP");
                        int port = http == null ? HttpPort : int.Parse(Text(http, "Port"));
                        if (port != HttpPort)
                            Listen(port);
                        result = "";
                        break;
                    case "SystemReboot":
                        BootTime = DateTime.UtcNow;
                        result = "<tds:Message>Rebooting</tds:Message>";
                        break;
                    case "StartFirmwareUpgrade":
                        result = $"<tds:UploadUri>http://{IpAddress}:{HttpPort}/firmware/upload</tds:UploadUri><tds:UploadDelay>{UploadDelay}</tds:UploadDelay><tds:ExpectedDownTime>{ExpectedDownTime}</tds:ExpectedDownTime>";
                        break;
                    default:
                        return Fault("ter:ActionNotSupported", "Operation not supported");
                }
                return Envelope(200, "OK", $"<tds:{name}Response>{result}</tds:{name}Response>");
            }
        }

        /// <summary>A WS-Security UsernameToken of a known user whose digest matches its nonce and time.</summary>
        private bool TokenValid(XDocument request)
        {
            XElement token = request.Descendants().FirstOrDefault(e => e.Name.LocalName == "UsernameToken");
            string password;
            if (token == null || !Users.TryGetValue(Text(token, "Username") ?? string.Empty, out password))
                return false;
            byte[] nonce = Convert.FromBase64String(Text(token, "Nonce"));
            byte[] text = Encoding.UTF8.GetBytes(Text(token, "Created") + password);
            using (SHA1 sha1 = SHA1.Create())
            {
                return Convert.ToBase64String(sha1.ComputeHash(nonce.Concat(text).ToArray())) == Text(token, "Password");
            }
        }

        private static Response Fault(string subcode, string reason)
        {
            return Envelope(400, "Bad Request", "<s:Fault><s:Code><s:Value>s:Sender</s:Value><s:Subcode><s:Value>" + subcode + "</s:Value></s:Subcode></s:Code>"
                + "<s:Reason><s:Text xml:lang=\"en\">" + reason + "</s:Text></s:Reason></s:Fault>");
        }

        private static Response Envelope(int status, string reason, string body)
        {
            return new Response(status, reason, "application/soap+xml; charset=utf-8",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:tds=\"" + Tds
                + "\" xmlns:tt=\"" + Tt + "\" xmlns:ter=\"http://www.onvif.org/ver10/error\"><s:Body>" + body + "</s:Body></s:Envelope>");
        }

        private static IEnumerable<XElement> Children(XElement parent, string localName)
        {
            return parent.Elements().Where(e => e.Name.LocalName == localName);
        }

        private static XElement Descendant(XElement parent, string localName)
        {
            return parent?.Descendants().FirstOrDefault(e => e.Name.LocalName == localName);
        }

        private static string Text(XElement parent, string localName)
        {
            return Descendant(parent, localName)?.Value;
        }

        private static string Esc(string text)
        {
            return SecurityElement.Escape(text ?? string.Empty);
        }

        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
            {
                if (b != '\r') line.Append((char)b);
            }
            return line.ToString();
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private static void Respond(Stream stream, Response response)
        {
            byte[] body = Encoding.UTF8.GetBytes(response.Body);
            string head = $"HTTP/1.1 {response.Status} {response.Reason}\r\nContent-Type: {response.ContentType}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n"
                + string.Concat(response.Headers.Select(h => h + "\r\n")) + "\r\n";
            Write(stream, Encoding.ASCII.GetBytes(head).Concat(body).ToArray());
        }

        private class Response
        {
            public Response(int status, string reason, string contentType, string body)
            {
                Status = status;
                Reason = reason;
                ContentType = contentType;
                Body = body;
            }

            public int Status { get; }
            public string Reason { get; }
            public string ContentType { get; }
            public string Body { get; }
            public List<string> Headers { get; } = new List<string>();
        }
    }

    /// <summary>
    /// Answers each WS-Discovery Probe sent to 127.0.0.1 on the given UDP port with one ProbeMatch
    /// per hosted camera.
    /// </summary>
    public class DiscoveryResponder : IDisposable
    {
        private readonly UdpClient socket;
        private readonly StandInCamera[] cameras;

        public DiscoveryResponder(int port, params StandInCamera[] cameras)
        {
            this.cameras = cameras;
            socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            Task.Run(Loop);
        }

        public void Dispose()
        {
            socket.Close();
        }

        private async Task Loop()
        {
            while (true)
            {
                UdpReceiveResult probe;
                try
                {
                    probe = await socket.ReceiveAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    XDocument request = XDocument.Parse(Encoding.UTF8.GetString(probe.Buffer));
                    if (!request.Descendants().Any(e => e.Name.LocalName == "Probe"))
                        continue;
                    string messageId = request.Descendants().First(e => e.Name.LocalName == "MessageID").Value;
                    foreach (StandInCamera camera in cameras)
                    {
                        byte[] answer = Encoding.UTF8.GetBytes(ProbeMatches(camera, messageId));
                        await socket.SendAsync(answer, answer.Length, probe.RemoteEndPoint);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private static string ProbeMatches(StandInCamera camera, string relatesTo)
        {
            string scopes = "onvif://www.onvif.org/type/video_encoder onvif://www.onvif.org/hardware/" + Uri.EscapeDataString(camera.Model)
                + " onvif://www.onvif.org/name/" + Uri.EscapeDataString(camera.HostName) + " onvif://www.onvif.org/MAC/" + Uri.EscapeDataString(camera.MacAddress);
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\" "
                + "xmlns:d=\"http://schemas.xmlsoap.org/ws/2005/04/discovery\" xmlns:dn=\"http://www.onvif.org/ver10/network/wsdl\"><s:Header>"
                + $"<a:MessageID>uuid:{Guid.NewGuid()}</a:MessageID><a:RelatesTo>{SecurityElement.Escape(relatesTo)}</a:RelatesTo>"
                + "<a:To>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</a:To><a:Action>http://schemas.xmlsoap.org/ws/2005/04/discovery/ProbeMatches</a:Action>"
                + $"</s:Header><s:Body><d:ProbeMatches><d:ProbeMatch><a:EndpointReference><a:Address>{camera.EndpointId}</a:Address></a:EndpointReference>"
                + $"<d:Types>dn:NetworkVideoTransmitter</d:Types><d:Scopes>{SecurityElement.Escape(scopes)}</d:Scopes>"
                + $"<d:XAddrs>http://{camera.IpAddress}:{camera.HttpPort}/onvif/device_service</d:XAddrs><d:MetadataVersion>1</d:MetadataVersion>"
                + "</d:ProbeMatch></d:ProbeMatches></s:Body></s:Envelope>";
        }
    }
}
