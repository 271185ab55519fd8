/*
 * Gathers a machine description as a list of readable lines for the top of a trace file: operating
 * system, hardware, graphics cards, domain or workgroup, the computer and user names, and then the
 * local IPv4 addresses. GetDefaultTraceFileHeader joins the system lines and the network line in
 * that order. Missing parts of the system information are skipped rather than failing. A failed
 * name lookup still yields an IP line, so a header is produced even when the machine is only
 * partly readable.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Microsoft.UltraCam.Core.Managed.SystemInformation;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Encapsulates all necesarry infos to build a trace file header.
    /// </summary>
    public class TraceFileHeader
    {
        /// <summary>
        /// Gets the computer system information.
        /// </summary>
        public static List<string> GetCommonSystemInformation()
        {
            // Read system information
            List<string> returnValue = new List<string>();

            SystemInfo info = SystemInformationController.ReadSystemInformation();

            // Without OS information the OS line is left out, and the list goes on with the
            // computer lines.
            if(info.OSInformation != null)
            {
                // Only the Revision part of the OS version goes into this line;
                // Environment.OSVersion adds the full version string in parentheses.
                returnValue.Add("OS: " + info.OSInformation.OperatingSystemName +                  // Operating system
                ", Architecture: " + info.OSInformation.OperatingSystemArchitecture +              // Architecture
                ", Revision: " + info.OSInformation.OperatingSystemVersion.Revision +              // Revision
                ", ServicePack: " + info.OSInformation.ServicePackVersion +                        // Service pack
                ", (" + Environment.OSVersion.VersionString + ")");                                // OS version string
            }

            // The memory, graphics, domain and name lines sit inside this check too, so without
            // computer information none of them is written.
            if(info.ComputerInformation != null)
            {
                returnValue.Add("Model: " + info.ComputerInformation.Model +                       // Model
                ", Manufacturer: " + info.ComputerInformation.Manufacturer +                       // Manufacturer
                ", SystemType: " + info.ComputerInformation.SystemType);                            // System type (32Bit, 64Bit)

                // One line per processor entry, in the order the collection gives them.
                foreach (var item in info.ComputerInformation.Processors)                           // Processors
                {
                    returnValue.Add("Processor: " + item.Name);
                }
                
                returnValue.Add("PhysicalMemory: " + info.MemoryCapacity + " MB");              // Physical memory in MB

                if (info.VideoInformation != null)
                {
                    foreach (var item in info.VideoInformation)
                    {
                        returnValue.Add("GraphicCard: " + item.VideoModel +                            // Graphic card
                        ", Manufacturer: " + item.VideoManufacturer +                                  // Graphic card manufacturer
                        ", Memory: " + item.VideoMemoryInMB + " MB"                                    // Video memory in MB
                        );
                    }
                }

                // Exactly one of the two lines is written, chosen by domain membership.
                if(info.ComputerInformation.IsPartOfDomain)
                {
                    returnValue.Add("Domain: " + info.ComputerInformation.Domain);                      // Domain
                }
                else
                {
                    returnValue.Add("Workgroup: " + info.ComputerInformation.Workgroup);                // Workgroup
                }
            
                returnValue.Add("Computer: " + info.ComputerInformation.ComputerName);                 // Computername
                returnValue.Add("User: " + info.ComputerInformation.UserName);                      // Username

            }

            return returnValue;
        }

        /// <summary>
        /// Get the network information.
        /// </summary>
        public static List<string> GetNetworkInformation()
        {
            // Read network information
            List<string> returnValue = new List<string>();
            
            string ip = string.Empty;
            try
            {
                // Get IP address
                IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());
                foreach (IPAddress item in ips)
                {
                    // Only IPv4 addresses are kept; IPv6 entries are skipped.
                    if (item.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ip += item.ToString() + ", ";
                    }
                }
                // Each address was followed by a comma and a space, so two addresses A and B build
                // "A, B, ", which is trimmed here to "A, B".
                ip = ip.TrimEnd(' ', ',');
            }
            catch (Exception)
            { }

            // If name resolution throws, the error is dropped and the line reads "IP: " with
            // nothing after it.
            returnValue.Add("IP: " + ip);

            return returnValue;
        }

        /// <summary>
        /// Returns the default tracer header.
        /// </summary>
        public static List<string> GetDefaultTraceFileHeader()
        {
            List<string> returnValue = new List<string>();
            
            returnValue.AddRange(GetCommonSystemInformation());
            returnValue.AddRange(GetNetworkInformation());

            return returnValue;
        }
    }
}
