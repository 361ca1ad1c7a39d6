/*
 * A value object for a network endpoint: setting the host also derives its IP version, and
 * equality, hashing and the == and != operators all compare host, port and the secured flag.
 */
using System;

using ViManager.utilities;

namespace VIManager.CameraManufacturer.Onvif
{
    public class EndPoint
    {
        private string host;

        public string Host
        {
            get { return host; }
            set
            {
                host = value;
                // Version is recomputed on each Host assignment; assigning Version directly can
                // leave it out of step until Host is set again.
                Version = host.GetIpVersion();
            }
        }

        public int Port { get; set; }

        public bool Secured { get; set; }

        public IPAddressExtensions.IPVersion Version { get; set; }

        public EndPoint() { }

        public EndPoint(bool secured, string host, int port)
        {
            Secured = secured;
            Host = host;
            Port = port;
        }

        public override int GetHashCode()
        {
            // The hash comes from the ToString text, which holds the same three fields Equals
            // compares, so equal endpoints hash alike; Version affects neither.
            return this.ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as EndPoint;

            if (other == null)
                return false;

            return Host == other.Host && Port == other.Port && Secured == other.Secured;
        }

        public override string ToString()
        {
            return string.Format("Host={0}, Port={1}, Secured={2}", Host, Port, Secured);
        }

        public static Boolean operator ==(EndPoint e1, EndPoint e2)
        {
            // Two nulls are equal and a null left side alone is unequal; a null right side reaches
            // Equals, which returns false.
            if (ReferenceEquals(e1, null) && ReferenceEquals(e2, null))
                return true;

            if (ReferenceEquals(e1, null))
                return false;

            return e1.Equals(e2);
        }

        public static Boolean operator !=(EndPoint e1, EndPoint e2)
        {
            return !(e1 == e2);
        }
    }
}
