using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Runtime.InteropServices ;


namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Provides information about the network and allows simple access to network resources.
    /// </summary>
    public class NetworkTools
    {

        /// <summary>
        ///  Shared resource structure that contains information about a network resource.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NetShare
        {
            /// <summary>
            /// m_ShareName
            /// </summary>
            private string m_ShareName;

            /// <summary>
            /// m_ShareType
            /// </summary>
            private uint m_ShareType;

            /// <summary>
            /// m_ShareRemark
            /// </summary>
            private string m_ShareRemark;

            /// <summary>
            /// Constructs a new NetShare 
            /// </summary>
            /// <param name="shareName">Name of the Network share</param>
            /// <param name="shareType">Type of the Network share</param>
            /// <param name="shareRemark">Remarks of the Network share</param>
            public NetShare(string shareName, uint shareType, string shareRemark)
            {
                m_ShareName   = shareName;
                m_ShareType   = shareType;
                m_ShareRemark = shareRemark;
            }

            /// <summary>
            /// Returns a string that represents the current object.
            /// </summary>
            /// <returns>A string that represents the current object.</returns>
            public override string ToString()
            {
                return m_ShareName;
            }

            /// <summary>
            /// Gets the name of the share.
            /// </summary>
            /// <value>The name of the share.</value>
            public string ShareName
            {
                get { return m_ShareName; }
            }

            /// <summary>
            /// Gets the type of the share.
            /// </summary>
            /// <value>The type of the share.</value>
            public NetShareType ShareType
            {
                get
                {
                    // The special bit is a flag on top of the base type, such as Special | IPC.
                    if (Enum.IsDefined(typeof(NetShareType), m_ShareType & ~(uint)NetShareType.Special))
                    {
                        // The full value, including the Special bit, is returned. For example,
                        // 0x80000003 gives Special | IPC, and 0x80000000 gives Special, because
                        // the Disk base value is 0.
                        return (NetShareType)Enum.ToObject(typeof(NetShareType), m_ShareType);
                    }
                    // Reached for a base type the enum does not define, such as 4.
                    return NetShareType.Unknown;
                }
            }

            /// <summary>
            /// Gets the share remark.
            /// </summary>
            /// <value>The share remark.</value>
            public string ShareRemark
            {
                get { return m_ShareRemark; }
            }
        }

        /// <summary>
        /// Different network share types
        /// </summary>
        public enum NetShareType : uint
        {
            /// <summary>
            /// Disk share
            /// </summary>
            Disk = 0x00000000,

            /// <summary>
            /// Printer share
            /// </summary>
            Printer = 0x00000001,

            /// <summary>
            /// Device share
            /// </summary>
            Device = 0x00000002,

            /// <summary>
            /// IPC share
            /// </summary>
            IPC = 0x00000003,
            //bitmask
            /// <summary>
            /// Special share
            /// </summary>
            Special = 0x80000000,
            /// <summary>
            /// Copy of value 9999 ( just for avoidance of runtime error)
            /// </summary>
            Unknown = 0x0000270F,
            
        }

        /// <summary>
        /// Different network errors
        /// </summary>
        public enum NetError
        {
            /// <summary>
            /// Unknown ERROR
            /// </summary>
            UNKNOWN_ERROR = -1,
            
            /// <summary>
            /// Access is denied
            /// </summary>
            ERROR_NETWORK_ACCESS_DENIED = 65,

            /// <summary>
            /// Bad network path
            /// </summary>
            ERROR_BAD_NETPATH = 53,
            /// <summary>
            /// Success
            /// </summary>
            NERR_Success     = 0,

            /// <summary>
            /// The Device or directory does not exist.
            /// </summary>
            NERR_UnknownDevDir = 2116,

            /// <summary>
            /// a share with this name already exists.
            /// </summary>
            NERR_DuplicateShare = 2118,

            /// <summary>
            ///the buffer is too small to contain all of the entries.
            /// </summary>
            NERR_BufTooSmall = 2123,

            /// <summary>
            /// the requested operation is invalid on a remote server.
            /// </summary>
            NERR_InvalidComputer = 2351,
        }

        /// <summary>
        /// Releases memory Buffer that allocated for a network resource
        /// </summary>
        /// <param name="Buffer">network Buffer</param>
        /// <returns>Unknown</returns>
        [DllImport("Netapi32.dll", SetLastError = true)]
        static extern int NetApiBufferFree(IntPtr Buffer);

        /// <summary>
        /// Provides the ability to retrieve information about the shared resources in server
        /// </summary>
        /// <param name="ServerName">Server Name</param>
        /// <param name="level">Level</param>
        /// <param name="bufPtr">Buffer Pointer</param>
        /// <param name="prefmaxlen">Preferred maximum length of the returned data</param>
        /// <param name="entriesread">Number read</param>
        /// <param name="totalentries">Total number</param>
        /// <param name="resume_handle">Resume handle</param>
        /// <returns>Unknown</returns>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        static extern int NetShareEnum(StringBuilder ServerName, int level, ref IntPtr bufPtr, uint prefmaxlen, ref int entriesread, ref int totalentries, ref int resume_handle);

        /// <summary>
        /// Gets the sharenames of a host
        /// </summary>
        /// <param name="host">Hostname</param>
        /// <param name="shares">Output list with share names</param>
        /// <returns>NetError.NERR_Success if successfull</returns>
        public static NetError GetShares(string host, out List<NetShare> shares)
        {
            // shares is never null; it stays empty on every error path.
            shares = new List<NetShare>();
            // Asking for the largest length makes the API return all entries in one buffer, so one
            // call is enough and resume_handle is not used again.
            const uint MAX_PREFERRED_LENGTH = 0xFFFFFFFF;
            int entries_read = 0;
            int total_entries = 0;
            int resume_handle = 0;
            // This is the stride between entries. It holds only while NetShare's fields mirror the
            // level-1 share record in order: name, type, remark. Reordering or adding fields
            // breaks the walk.
            int nStructSize = Marshal.SizeOf(typeof(NetShare));
            IntPtr bufPtr = IntPtr.Zero;

            System.Text.StringBuilder server = new System.Text.StringBuilder(host);
            // Level 1 selects the record layout that NetShare mirrors.
            int nRet = NetShareEnum(server, 1, ref bufPtr, MAX_PREFERRED_LENGTH, ref entries_read, ref total_entries, ref resume_handle);
            // Return codes not listed in NetError collapse to UNKNOWN_ERROR, and the actual number
            // is not passed on.
            if (Enum.IsDefined(typeof(NetError), nRet))
            {
                NetError returnValue = (NetError)Enum.ToObject(typeof(NetError), nRet);
                if (returnValue == NetError.NERR_Success)
                {
                    //iterate all exported folders
                    //there is no netshareenum that can only return disk shares
                    //also there are administrative folders, that aren't marked
                    //as special shares.
                    IntPtr curPtr = bufPtr;
                    for (int i = 0; i < entries_read; i++)
                    {
                        // PtrToStructure copies the strings into managed strings, so the entries
                        // stay valid after the buffer is freed below.
                        NetShare shi1 = (NetShare)Marshal.PtrToStructure(curPtr, typeof(NetShare));
                        shares.Add(shi1);
                        // The arithmetic goes through long, so the pointer is not truncated on
                        // 64-bit processes.
                        curPtr = (IntPtr)((long)curPtr + nStructSize);
                    }
                    NetApiBufferFree(bufPtr);
                }
                return returnValue;
            }
            else
            {
                return NetError.UNKNOWN_ERROR;
            }
        }

        /// <summary>
        /// Returns true if the host name is localhost or Dns.GetHostname()
        /// </summary>
        /// <param name="hostName">Hostname</param>
        /// <returns>
        /// True or False
        /// </returns>
        public static bool IsLocalHost(string hostName)
        {
            return String.Compare(hostName.ToLower(), "localhost") == 0 || String.Compare(hostName.ToLower(), Dns.GetHostName().ToLower()) == 0;
        }

    }
}
