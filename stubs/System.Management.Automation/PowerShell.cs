// Stand-in for Windows PowerShell (a host program, not rebuilt), with the members MiviTix calls.
// Get-NetRoute lists this machine's IPv4 routes from /proc/net/route; Set-NetRoute and
// Set-NetIPInterface record the metrics they are given, and later Get-NetRoute rows show them.
// The operating system's routes are not changed.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Net;

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<int, int> routeMetrics = new Dictionary<int, int>();
        private static readonly Dictionary<int, int> interfaceMetrics = new Dictionary<int, int>();
        private string command;
        private readonly List<CommandParameter> parameters = new List<CommandParameter>();

        private PowerShell()
        {
        }

        public static PowerShell Create()
        {
            return new PowerShell();
        }

        public PowerShell AddCommand(string cmdlet)
        {
            command = cmdlet;
            return this;
        }

        public PowerShell AddParameter(string parameterName, object value)
        {
            parameters.Add(new CommandParameter(parameterName, value));
            return this;
        }

        /// <summary>This stand-in holds no runspace, so there is nothing to release.</summary>
        public void Dispose()
        {
        }

        public Collection<PSObject> Invoke()
        {
            lock (sync)
            {
                switch (command)
                {
                    case "Get-NetRoute":
                        return new Collection<PSObject>(ReadRoutes().ToList());
                    case "Set-NetRoute":
                        Record(routeMetrics, "RouteMetric");
                        return new Collection<PSObject>();
                    case "Set-NetIPInterface":
                        Record(interfaceMetrics, "InterfaceMetric");
                        return new Collection<PSObject>();
                    default:
                        throw new NotSupportedException("The term '" + command + "' is not recognized by this stand-in.");
                }
            }
        }

        private void Record(Dictionary<int, int> metrics, string metricName)
        {
            int index = Convert.ToInt32(parameters.First(p => p.Name == "InterfaceIndex").Value);
            metrics[index] = Convert.ToInt32(parameters.First(p => p.Name == metricName).Value);
        }

        private static IEnumerable<PSObject> ReadRoutes()
        {
            foreach (string line in File.ReadAllLines("/proc/net/route").Skip(1))
            {
                string[] fields = line.Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length < 7)
                {
                    continue;
                }
                string alias = fields[0];
                int index = Convert.ToInt32(File.ReadAllText("/sys/class/net/" + alias + "/ifindex").Trim());
                string nextHop = new IPAddress(long.Parse(fields[2], NumberStyles.HexNumber)).ToString();
                int routeMetric;
                int interfaceMetric;
                if (!routeMetrics.TryGetValue(index, out routeMetric))
                {
                    routeMetric = Convert.ToInt32(fields[6]);
                }
                interfaceMetrics.TryGetValue(index, out interfaceMetric);
                yield return new PSObject(new PSPropertyInfo("InterfaceAlias", alias), new PSPropertyInfo("InterfaceIndex", index),
                    new PSPropertyInfo("NextHop", nextHop), new PSPropertyInfo("RouteMetric", routeMetric),
                    new PSPropertyInfo("InterfaceMetric", interfaceMetric));
            }
        }
    }

    public class PSObject
    {
        public PSObject(params PSPropertyInfo[] properties)
        {
            Properties = new List<PSPropertyInfo>(properties);
        }

        public List<PSPropertyInfo> Properties { get; }
    }

    public class PSPropertyInfo
    {
        public PSPropertyInfo(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }
}

namespace System.Management.Automation.Runspaces
{
    public class CommandParameter
    {
        public CommandParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }
}
