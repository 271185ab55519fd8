/*
 * Checks SystemInformationController on this machine against /etc/os-release, /proc/meminfo, the
 * DNS host name and the user name. Also checks its averaged CPU utilisation and the XML round trip
 * of SystemInfo through XmlFileIOController with SystemInformationXmlIO. The last test damages one
 * element of a written file at a time to check the error that each read reports.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.UltraCam.Core.Managed;
using Microsoft.UltraCam.Core.Managed.SystemInformation;
using Xunit;

namespace ManagedCore.Tests
{
    public class SystemInformationTests
    {
        [Fact]
        public void ReadsThisMachine()
        {
            SystemInfo info = SystemInformationController.ReadSystemInformation();
            Assert.NotNull(info);
            // A second call returns the same instance, so the information is read once and kept.
            Assert.Same(info, SystemInformationController.ReadSystemInformation());
            // The expected name is the PRETTY_NAME value without quotes; Substring(12) skips the
            // 12 characters of "PRETTY_NAME=".
            string prettyName = File.ReadAllLines("/etc/os-release").First(l => l.StartsWith("PRETTY_NAME=")).Substring(12).Trim('"');
            Assert.Equal(prettyName, info.OSInformation.OperatingSystemName);
            // MemTotal is given in kilobytes, and dividing by 1024 gives megabytes, so for example
            // 16384000 kB is compared as 16000.
            long memTotalKilobytes = long.Parse(Regex.Match(File.ReadAllText("/proc/meminfo"), @"MemTotal:\s+(\d+)").Groups[1].Value);
            Assert.Equal(memTotalKilobytes / 1024, info.MemoryCapacity);
            Assert.NotEmpty(info.ComputerInformation.Processors);
            Assert.All(info.ComputerInformation.Processors, p => Assert.NotEmpty(p.Name));
            Assert.NotEmpty(info.ComputerInformation.SystemType);
            Assert.True(info.ComputerInformation.NumberOfCores > 0);
            Assert.Equal(Dns.GetHostName(), info.ComputerInformation.ComputerName);
            // The user name carries some prefix and a backslash before the account name.
            Assert.EndsWith("\\" + Environment.UserName, info.ComputerInformation.UserName);
        }

        [Fact]
        public void ControllerAveragesCpuUtilization()
        {
            using (var controller = new SystemInformationController())
            {
                // Five samples, 3 s apart, make the first average; one core is kept busy meanwhile,
                // and the placeholder before it is 0.
                DateTime end = DateTime.Now.AddSeconds(13.5);
                // Spinning for 13.5 seconds covers the 12 seconds between the first and fifth of
                // five samples taken 3 s apart, with 1.5 s to spare.
                while (DateTime.Now < end)
                {
                }
                // The lower bound of 0.1 excludes the placeholder value 0, so a real first average
                // must have been published.
                Assert.InRange(controller.AverageCpuUtilization, 0.1, 100.0);
            }
        }

        /// <summary>
        /// Builds a fresh controller on each call, so writing and reading use separate instances
        /// and share only the file.
        /// </summary>
        private static XmlFileIOController<SystemInfo, SystemInformationXmlIO> Controller()
        {
            return new XmlFileIOController<SystemInfo, SystemInformationXmlIO>("SystemInformation", 1, 1, "tests");
        }

        [Fact]
        public void SavedInformationReadsBack()
        {
            // Works on a SystemInfo built from the machine's information rather than on the
            // instance ReadSystemInformation keeps, and adds a 256 MB video entry.
            var info = new SystemInfo(SystemInformationController.ReadSystemInformation());
            info.VideoInformation.Add(new VideoInformation { VideoManufacturer = "maker", VideoModel = "card", VideoMemoryInMB = 256 });
            string path = Path.Combine(TestFolder.Create(), "system.xml");
            Assert.True(Controller().WriteToFile(path, info, new SystemInformationXmlIO()).IsOk());

            var copy = new SystemInfo();
            string creator = null;
            // ReadFromFile fills copy and creator through ref; they start as an empty SystemInfo
            // and null.
            Assert.True(Controller().ReadFromFile(path, ref copy, new SystemInformationXmlIO(), ref creator).IsOk());
            Assert.Equal(info.OSInformation.OperatingSystemName, copy.OSInformation.OperatingSystemName);
            Assert.Equal(info.OSInformation.OperatingSystemVersion, copy.OSInformation.OperatingSystemVersion);
            Assert.Equal(info.MemoryCapacity, copy.MemoryCapacity);
            Assert.Equal(info.ComputerInformation.ComputerName, copy.ComputerInformation.ComputerName);
            Assert.Equal(info.ComputerInformation.Model, copy.ComputerInformation.Model);
            Assert.Equal(info.ComputerInformation.NumberOfCores, copy.ComputerInformation.NumberOfCores);
            // Processors are compared in order, each by its name joined with its clock speed.
            Assert.Equal(info.ComputerInformation.Processors.Select(p => p.Name + p.MaxClockSpeed),
                copy.ComputerInformation.Processors.Select(p => p.Name + p.MaxClockSpeed));
            // The video memory reads back as the unsigned value 256.
            Assert.Equal(256u, copy.VideoInformation.Single().VideoMemoryInMB);

            // A machine without processor entries reads back as well.
            info.ComputerInformation.Processors.Clear();
            Assert.True(Controller().WriteToFile(path, info, new SystemInformationXmlIO()).IsOk());
            Assert.True(Controller().ReadFromFile(path, ref copy, new SystemInformationXmlIO(), ref creator).IsOk());
        }

        [Fact]
        public void CopyKeepsHostDetails()
        {
            var info = new SystemInfo();
            ComputerInformation computer = info.ComputerInformation;
            computer.Model = "model";
            computer.Manufacturer = "maker";
            computer.SystemType = "x86_64";
            computer.Domain = "domain";
            computer.Workgroup = "group";
            computer.IsPartOfDomain = true;
            // Passing info to the SystemInfo constructor keeps the model, manufacturer, system
            // type, domain, workgroup and domain membership.
            ComputerInformation copy = new SystemInfo(info).ComputerInformation;
            Assert.Equal(new object[] { "model", "maker", "x86_64", "domain", "group", true },
                new object[] { copy.Model, copy.Manufacturer, copy.SystemType, copy.Domain, copy.Workgroup, copy.IsPartOfDomain });
        }

        /// <summary>
        /// Each case changes one element of a freshly written file: a missing MemoryCapacity, a
        /// non-numeric core count and a negative clock speed each give their own message.
        /// </summary>
        [Theory]
        [InlineData("//MemoryCapacity", null, "Cannot find <MemoryCapacity>")]
        [InlineData("//NumberOfCores", "x", "Invalid value for <NumberOfCores>: x")]
        [InlineData("//Processor/Clockspeed", "-1", "Invalid value for <Clockspeed>: -1")]
        public void BrokenFileStopsWithError(string xpath, string value, string error)
        {
            string path = Path.Combine(TestFolder.Create(), "system.xml");
            // Written from the real machine, so every element exists before one is changed.
            Controller().WriteToFile(path, SystemInformationController.ReadSystemInformation(), new SystemInformationXmlIO());
            var document = new XmlDocument();
            document.Load(path);
            XmlNode node = document.SelectSingleNode(xpath);
            // A null value means the element is removed; otherwise its text is replaced.
            if (value == null)
            {
                node.ParentNode.RemoveChild(node);
            }
            else
            {
                node.InnerText = value;
            }
            document.Save(path);
            var copy = new SystemInfo();
            string creator = null;
            Status status = Controller().ReadFromFile(path, ref copy, new SystemInformationXmlIO(), ref creator);
            // Only the message is checked: the expected text must appear in the last error item of
            // the returned status.
            Assert.Contains(error, status.GetLastError().Message);
        }
    }
}
