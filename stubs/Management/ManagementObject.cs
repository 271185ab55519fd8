// Stand-in for Windows Management Instrumentation (System.Management) off Windows: one instance
// of a WMI class, its properties read from this machine by MachineClasses.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> m_Properties =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Property names match without regard to case, as WMI's do; an unknown name gives null.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                return m_Properties.TryGetValue(propertyName, out value) ? value : null;
            }
            set
            {
                m_Properties[propertyName] = value;
            }
        }
    }
}
