/*
 * Checks the release seal by sealing a copy of the program file with a signed config block, using
 * the private key in release-key.xml beside the program. It then reads the config back through the
 * embedded public key, and expects it to be refused once any byte changes or when the config text
 * strays from its canonical form. Test parallelisation is turned off for the whole assembly, so
 * these tests and the window tests run one at a time.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Evsavex.Protection;
using Licensing;
using Resources;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrivaVio.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Path of the assembly holding MainForm, which is the unsealed program file that Seal
        /// copies.
        /// </summary>
        internal static readonly string Program = typeof(MainForm).Assembly.Location;

        internal static string Config(string endpoint, string pin)
        {
            // Canonical form: the endpoint line first, then the pin line, each as key=value ending
            // in "\n".
            return StringTable.GetString141() + "=" + endpoint + "\n" + StringTable.GetString142() + "=" + pin + "\n";
        }

        /// <summary>
        /// Seals a fresh copy of the program file with the stand-in release key, as the release
        /// step does, and returns its path.
        /// </summary>
        internal static string Seal(string config)
        {
            // Each call gets a unique temp path, so no two tests share a sealed copy.
            var output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".exe");
            using (var rsa = new RSACryptoServiceProvider())
            {
                // Keeps the imported key out of the machine's key container store.
                rsa.PersistKeyInCsp = false;
                rsa.FromXmlString(File.ReadAllText(Path.Combine(Path.GetDirectoryName(Program), "release-key.xml")));
                // Exports the private parameters too, since sealing signs the block.
                ReleaseSeal.Seal(Program, output, config, rsa.ExportParameters(true));
            }
            return output;
        }

        [Fact]
        public void SealedCopyIsReadBackAndAnyChangeIsRefused()
        {
            var pin = new string('a', 64);
            // The input puts the pin first, with spaces around "=", uses CRLF, a lowercase pin and
            // a trailing slash. The read-back config is reordered, trimmed and upper-cased, and
            // the slash is dropped.
            var sealedCopy = Seal(" " + StringTable.GetString142() + " = " + pin + "\r\n" + StringTable.GetString141() + "=https://localhost:9/304/\n");
            Assert.Equal(Config("https://localhost:9/304", pin.ToUpperInvariant()),
                ReleaseSeal.ReadVerifiedConfig(sealedCopy, ReleaseSeal.EmbeddedPublicKey()));
            LicenseClient.LoadConfig(sealedCopy);

            var bytes = File.ReadAllBytes(sealedCopy);
            // Flips the lowest bit of the byte at offset 1000; after that, reading must throw.
            bytes[1000] ^= 1;
            File.WriteAllBytes(sealedCopy, bytes);
            Assert.Throws<InvalidDataException>(() => ReleaseSeal.ReadVerifiedConfig(sealedCopy, ReleaseSeal.EmbeddedPublicKey()));
            // The unsealed build has no block at all: the start stops at its error box.
            Assert.Throws<InvalidDataException>(() => LicenseClient.LoadConfig(Program));
        }

        [Theory]
        [InlineData("https://localhost:9/304", null)]
        [InlineData("https://localhost:9/304", "0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdef\nthird=1")]
        [InlineData("http://localhost:9/304", "0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdef")]
        [InlineData("https://localhost:9/304?a=1", "0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdef")]
        [InlineData("https://localhost:9/304", "0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcde")]
        public void ConfigOutsideTheCanonicalFormIsRefused(string endpoint, string pin)
        {
            // Each row breaks one rule: a missing pin, a third line, http instead of https, a
            // query string, or a 63-character pin.
            var text = StringTable.GetString141() + "=" + endpoint + (pin == null ? "" : "\n" + StringTable.GetString142() + "=" + pin);
            Assert.Throws<InvalidDataException>(() => ReleaseSeal.CanonicalConfig(text));
        }
    }
}
