using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Handles Impersonation of Users
    /// </summary>
    public class ImpersonationController
    {
        /// <summary>
        /// Interactive logon
        /// </summary>
        private const int LOGON32_LOGON_INTERACTIVE = 2;

        /// <summary>
        /// Defatult provider
        /// </summary>
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        /// <summary>
        /// Impersonation context set by using ImpersonateAs() method.
        /// </summary>
        private static WindowsImpersonationContext m_ImpersonationContext;

        /// <summary>
        /// Logs in a user
        /// </summary>
        /// <param name="userName">UserName (without domain)</param>
        /// <param name="domain">Domain</param>
        /// <param name="password">Password</param>
        /// <param name="logonType">LogonType</param>
        /// <param name="logonProvider">LogonProvider</param>
        /// <param name="userToken">Token for the new session which has been created</param>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool LogonUser(
            String userName,
            String domain,
            String password,
            int logonType,
            int logonProvider,
            out IntPtr userToken);

        /// <summary>
        /// Closes a windows handle.
        /// </summary>
        /// <param name="handle">Handle</param>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Impersonate User
        /// </summary>
        /// <param name="userCredentials">Credentials of New User</param>        
        /// <returns>Operation Success
        /// 0: Success
        /// else error code
        /// </returns>
        public static int ImpersonateAs(NetworkCredential userCredentials)
        {
            IntPtr newAccount = IntPtr.Zero;

            // The password field is expected to hold EncryptString output keyed by the user name.
            // If decryption fails, null is passed on as the password.
            bool returnValue = LogonUser(userCredentials.UserName, userCredentials.Domain, EncryptionController.DecryptString(userCredentials.Password, userCredentials.UserName), LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out newAccount);

            if (!returnValue)
            {
                // This must be read right after LogonUser, before another P/Invoke with
                // SetLastError can replace the code.
                return Marshal.GetLastWin32Error();
            }
            try
            {
                // WindowsIdentity takes its own copy of the token, so closing newAccount in
                // finally does not end the impersonation.
                WindowsIdentity newId = new WindowsIdentity(newAccount);
                // Only one context is kept. A second call overwrites the first, and
                // UndoImpersonation then reverts only the latest one.
                m_ImpersonationContext = newId.Impersonate();

                return 0;
            }
            catch (SecurityException SecEx)
            {
                Tracer.Error(SecEx, "Security exception while impersonating user (user=<" + userCredentials.UserName + ">).");
                return Marshal.GetLastWin32Error();
            }
            finally
            {
                // Close the handle created.
                CloseHandle(newAccount);
            }
        }

        /// <summary>
        /// Undo impersonation of the current Thread
        /// </summary>
        /// <returns>Operation succes
        /// 0: Success
        /// else: Error Code
        /// </returns>
        public static int UndoImpersonation()
        {
            try
            {
                // Calling this without an active impersonation does nothing and returns 0.
                if (m_ImpersonationContext != null)
                {
                    m_ImpersonationContext.Undo();
                    // Cleared so that a repeated call does not undo the same context twice.
                    m_ImpersonationContext = null;
                }
            }
            catch (SecurityException SecEx)
            {
                Tracer.Error(SecEx, "Security exception while undoing impersonation");
                return Marshal.GetLastWin32Error();
            }
            return 0;
        }
    }
}
