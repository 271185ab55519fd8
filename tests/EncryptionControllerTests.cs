/*
 * EncryptString either returns a ciphertext that DecryptString turns back into the input, or
 * returns null and logs two error lines, which the test reads from the log file. Decrypting text
 * that is not valid Base64 gives null.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class EncryptionControllerTests
    {
        [Fact]
        public void EncryptsOrLogsWhyNot()
        {
            // A fresh log folder means the log file holds only this test's lines; the Tracer is
            // closed in finally before the file is read.
            Tracer.InitTracer(TestFolder.Create(), "Encryption.log", typeof(EncryptionControllerTests).Assembly, TraceLevel.Info, null, 14, 1, false, false);
            string encrypted;
            try
            {
                encrypted = EncryptionController.EncryptString("secret", "key");
            }
            finally
            {
                Tracer.Close();
            }
            // NotEqual passes for null too, so both outcomes reach the branch below.
            Assert.NotEqual("secret", encrypted);
            if (encrypted == null)
            {
                // Mono has no CryptDeriveKey: null comes back and the log tells why.
                string[] lines = File.ReadAllLines(Tracer.LogFilePath);
                Assert.Contains(lines, l => l.EndsWith(";ERR;ManagedCore.dll;EncryptString;;\"Unexpected exception during string encryption.\""));
                Assert.Contains(lines, l => l.StartsWith(";ERR;;;;\"Exception: "));
            }
            else
            {
                Assert.Equal("secret", EncryptionController.DecryptString(encrypted, "key"));
            }
            // Invalid Base64 gives null here rather than an exception.
            Assert.Null(EncryptionController.DecryptString("not base64!", "key"));
        }
    }
}
