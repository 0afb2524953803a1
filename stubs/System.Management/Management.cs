// Stand-in for Windows' WMI (System.Management), which Mono does not implement.
// Only what the launcher calls: ManagementClass("win32_processor").GetInstances(), the collection
// it enumerates and casts, and Properties[name].Value. Each processor in /proc/cpuinfo is one
// instance; its "processorID" is an uppercase hex id made from that processor's identifying fields.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace System.Management
{
    public class ManagementClass
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            var instances = new List<ManagementObject>();

            // Any class other than win32_processor gives an empty collection in this stub, whereas
            // WMI returns that class's instances.
            if (string.Equals(path, "win32_processor", StringComparison.OrdinalIgnoreCase))
            {
                string[] blocks = File.ReadAllText("/proc/cpuinfo").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string block in blocks)
                {
                    var fields = new Dictionary<string, string>();
                    foreach (string line in block.Split('\n'))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0) fields[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    if (!fields.ContainsKey("processor")) continue;

                    string[] names = fields.ContainsKey("vendor_id")
                        ? new[] { "vendor_id", "cpu family", "model", "stepping" }
                        : new[] { "CPU implementer", "CPU part", "CPU variant", "CPU revision" };
                    string identity = string.Join("|", names.Select(n => fields.ContainsKey(n) ? fields[n] : ""));
                    string id = BitConverter.ToString(Encoding.ASCII.GetBytes(identity)).Replace("-", "").ToUpperInvariant();

                    var instance = new ManagementObject();
                    // Only ProcessorId is set, unlike WMI's Win32_Processor, which carries many
                    // properties. Its value is the hex of the joined cpuinfo fields, not the
                    // processor-reported id that Windows gives.
                    instance.Properties.Add("ProcessorId", id);
                    instances.Add(instance);
                }
            }
            return new ManagementObjectCollection(instances);
        }
    }

    public class ManagementObject
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator<ManagementObject> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> items = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        public PropertyData this[string name]
        {
            // A name that is not present throws KeyNotFoundException here, where WMI throws
            // ManagementException.
            get { return items[name]; }
        }

        internal void Add(string name, object value)
        {
            items[name] = new PropertyData { Value = value };
        }
    }

    public class PropertyData
    {
        public object Value { get; internal set; }
    }
}
