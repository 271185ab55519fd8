/*
 * Logs on as a local account through ImpersonationController and checks that the current Windows
 * identity changes to that account and then returns to the earlier one. A failed logon comes back
 * as a nonzero return code rather than an exception.
 */
using System.Net;
using System.Security.Principal;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class ImpersonationTests
    {
        [Fact]
        public void ImpersonatesALocalAccountAndUndoesIt()
        {
            string before = WindowsIdentity.GetCurrent().Name;
            // The password is handed over in the form EncryptString produces, with the account
            // name as its second argument.
            var credentials = new NetworkCredential("nobody", EncryptionController.EncryptString("pw", "nobody"));
            Assert.Equal(0, ImpersonationController.ImpersonateAs(credentials));
            string during = WindowsIdentity.GetCurrent().Name;
            // Both calls return 0 on success; the identity seen in between is checked only after
            // undoing, so the thread is no longer impersonating when that check runs.
            Assert.Equal(0, ImpersonationController.UndoImpersonation());
            Assert.Equal("nobody", during);
            Assert.Equal(before, WindowsIdentity.GetCurrent().Name);
        }

        [Fact]
        public void UnknownAccountFailsToLogOn()
        {
            var credentials = new NetworkCredential("no-such-account", "pw");
            // An unknown account is reported through the return value 1326, not through an
            // exception.
            Assert.Equal(1326, ImpersonationController.ImpersonateAs(credentials));
        }
    }
}
