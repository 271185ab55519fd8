// Stand-in for Windows Management Instrumentation (System.Management) off Windows: answers
// "SELECT ... FROM <class>" for the classes that MachineClasses reads from this machine.
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string m_Query;

        public ManagementObjectSearcher(string queryString)
        {
            m_Query = queryString;
        }

        /// <summary>
        /// Every property of the class is read whatever the select list names; an unknown class
        /// throws, as WMI does for an invalid class.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            Match match = Regex.Match(m_Query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new ArgumentException("Invalid query: " + m_Query);
            }
            return new ManagementObjectCollection(MachineClasses.Read(match.Groups[1].Value));
        }
    }
}
