/*
 * Checks GetShares against a share file in smb.conf format that the NETSHARE_CONFIG environment
 * variable points to, and checks IsLocalHost against local and other names. The variable is set
 * before the calls and cleared in finally, so later tests see no share file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class NetworkToolsTests
    {
        [Fact]
        public void ListsTheSharesOfThisHost()
        {
            string shareFile = Path.Combine(TestFolder.Create(), "smb.conf");
            // Three sections: data has a path and is expected as a disk share, global is expected
            // to be left out, and plotter is printable and expected as a printer share with its
            // non-ASCII remark intact.
            File.WriteAllText(shareFile,
                "[data]\n   comment = Measured data\n   path = /srv/data\n[global]\n   comment = G\n   printable = yes\n" +
                "[plotter]\n   comment = Größe A0\n   printable = yes\n");
            Environment.SetEnvironmentVariable("NETSHARE_CONFIG", shareFile);
            try
            {
                List<NetworkTools.NetShare> shares;
                Assert.Equal(NetworkTools.NetError.NERR_Success, NetworkTools.GetShares("localhost", out shares));
                // Only two shares come back, because the global section is not listed even though
                // it is printable.
                Assert.Equal(2, shares.Count);
                Assert.Equal("data", shares[0].ShareName);
                Assert.Equal(NetworkTools.NetShareType.Disk, shares[0].ShareType);
                Assert.Equal("Measured data", shares[0].ShareRemark);
                Assert.Equal("plotter", shares[1].ShareName);
                Assert.Equal(NetworkTools.NetShareType.Printer, shares[1].ShareType);
                Assert.Equal("Größe A0", shares[1].ShareRemark);

                // A host other than this one gives ERROR_BAD_NETPATH and an empty, non-null list.
                Assert.Equal(NetworkTools.NetError.ERROR_BAD_NETPATH, NetworkTools.GetShares("other-host", out shares));
                Assert.Empty(shares);
            }
            finally
            {
                Environment.SetEnvironmentVariable("NETSHARE_CONFIG", null);
            }
        }

        [Fact]
        public void TellsWhetherANameIsThisHost()
        {
            // The name comparison ignores case, both for localhost and for this machine's
            // upper-cased DNS host name.
            Assert.True(NetworkTools.IsLocalHost("LocalHost"));
            Assert.True(NetworkTools.IsLocalHost(Dns.GetHostName().ToUpper()));
            Assert.False(NetworkTools.IsLocalHost("other-host"));
        }
    }
}
