/*
 * Reads the processor ID of the first processor that WMI reports.
 */
using System.Linq;
using System.Management;

namespace MelroLia.Utilities
{
    public static class LocalInfo
    {
        /// <summary>
        /// Throws if WMI returns no processor instances or if the processorID value is null.
        /// </summary>
        public static string ProcessorID()
        {
            ManagementClass mc = new ManagementClass("win32_processor");
            ManagementObject mos;
            ManagementObjectCollection moc = mc.GetInstances();

            string cpuId = string.Empty;

            mos = moc.Cast<ManagementObject>().ToList()[0];

            cpuId = mos.Properties["processorID"].Value.ToString();

            return cpuId;
        }
    }
}
