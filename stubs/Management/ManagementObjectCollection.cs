// Stand-in for Windows Management Instrumentation (System.Management) off Windows: the result
// of a query.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// Unlike the System.Management collection, this one has no Count, CopyTo or Dispose and can
    /// only be enumerated.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> m_Objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            m_Objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(m_Objects);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public class ManagementObjectEnumerator : IEnumerator
        {
            private readonly List<ManagementObject> m_Objects;
            private int m_Index = -1;

            internal ManagementObjectEnumerator(List<ManagementObject> objects)
            {
                m_Objects = objects;
            }

            public ManagementObject Current
            {
                get
                {
                    return m_Objects[m_Index];
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public bool MoveNext()
            {
                return ++m_Index < m_Objects.Count;
            }

            public void Reset()
            {
                m_Index = -1;
            }
        }
    }
}
