/*
 * Tests for licence storage and for the licence client and activation dialog against a local HTTPS
 * server. LicenseStoreTests point the store at a fresh temporary path through an environment
 * variable, then check a save-and-load round trip, empty results for a missing or foreign file,
 * and deletion. The LicenceServer fixture makes a self-signed certificate, starts a Python server
 * with it, computes the certificate's SHA-256 pin, and seals two configs that differ only in the
 * pin. LicenceServerTests share that one fixture and reload the right config before each test,
 * because the client's config is static.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Licensing;
using Resources;
using Xunit;

namespace PrivaVio.Tests
{
    public class LicenseStoreTests
    {
        /// <summary>
        /// The tests rely on LicenseStore taking its file path from the variable named by
        /// GetString169. That variable is process-wide, so every test that touches the store calls
        /// this first. The folder is not created here, so the first Load finds no file.
        /// </summary>
        internal static string UseStore()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "licence");
            Environment.SetEnvironmentVariable(StringTable.GetString169(), path);
            return path;
        }

        [Fact]
        public void SavedLicenceLoadsBackFieldByField()
        {
            UseStore();
            // Non-zero seconds make the round trip prove that the time of day survives, not only
            // the date.
            var expiry = new DateTime(2031, 5, 6, 7, 8, 9);
            LicenseStore.Save(expiry, "KEY-1", "Licensee", "Tag");
            var loaded = LicenseStore.Load();
            Assert.Equal(expiry, loaded.ExpiresAt);
            Assert.Equal("KEY-1", loaded.LicenseKey);
            Assert.Equal("Licensee", loaded.CustomerName);
            Assert.Equal("Tag", loaded.ProductName);
        }

        [Fact]
        public void MissingOrUnreadableStoreGivesEmptyTextAndDeleteRemovesIt()
        {
            var path = UseStore();
            Assert.Equal(string.Empty, LicenseStore.Load().CustomerName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Text not written by Save must load as empty fields rather than throw.
            File.WriteAllText(path, "not protected");
            var loaded = LicenseStore.Load();
            Assert.Equal(string.Empty, loaded.CustomerName);
            Assert.Equal(string.Empty, loaded.LicenseKey);
            // default(DateTime) is 0001-01-01 00:00:00, the expiry reported when nothing readable
            // is stored.
            Assert.Equal(default(DateTime), loaded.ExpiresAt);
            LicenseStore.Delete();
            Assert.False(File.Exists(path));
        }
    }

    /// <summary>
    /// Runs the licence-server stand-in on this machine with a certificate made for the run, and
    /// seals copies of the program whose config points at it.
    /// </summary>
    public sealed class LicenceServer : IDisposable
    {
        internal const string BlockedKey = "BLOCKED-KEY";
        private readonly Process _server;
        internal readonly string Sealed;
        internal readonly string WrongPin;

        public LicenceServer()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string cert = Path.Combine(folder, "cert.pem"), key = Path.Combine(folder, "key.pem");
            // Makes a one-day self-signed RSA 2048 certificate for CN=localhost with an
            // unencrypted key. WaitForExit makes sure both files exist before the server reads
            // them.
            Process.Start(new ProcessStartInfo("openssl", "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=localhost -keyout " + key + " -out " + cert)
            {
                UseShellExecute = false,
                RedirectStandardError = true
            }).WaitForExit();
            // The script must sit beside the test assembly, and python3 must be on PATH. Standard
            // output is redirected because its first line carries the port.
            _server = Process.Start(new ProcessStartInfo("python3",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "licence_server.py") + " --cert " + cert + " --key " + key + " --blocked " + BlockedKey)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            var endpoint = "https://localhost:" + _server.StandardOutput.ReadLine().Split(' ')[1] + "/304";
            string pin;
            using (var sha = SHA256.Create())
                pin = BitConverter.ToString(sha.ComputeHash(new X509Certificate2(cert).GetRawCertData())).Replace("-", "");
            Sealed = StartTests.Seal(StartTests.Config(endpoint, pin));
            WrongPin = StartTests.Seal(StartTests.Config(endpoint, new string('0', 64)));
        }

        public void Dispose()
        {
            // xUnit disposes a class fixture after the last test of the class. The temporary
            // folder is left in place.
            _server.Kill();
        }
    }

    public class LicenceServerTests : IClassFixture<LicenceServer>
    {
        private readonly LicenceServer _server;

        public LicenceServerTests(LicenceServer server)
        {
            _server = server;
            // xUnit builds a new test-class instance for each test. Reloading here undoes
            // ServerIsOnlineOnlyWithTheRightPin's switch to WrongPin.
            LicenseClient.LoadConfig(server.Sealed);
        }

        private static LicenseActivationDialog Activate(string key)
        {
            var dialog = new LicenseActivationDialog(new LicenseClient(), key);
            dialog.Show();
            // The button is found by Name, not caption, and its click is raised directly. The
            // caller disposes the returned dialog.
            TestForms.Find<Button>(dialog, button => button.Name == StringTable.GetString202()).PerformClick();
            return dialog;
        }

        [Fact]
        public void ActivationShowsTheServersRefusalInRed()
        {
            using (var dialog = Activate("SOME-KEY"))
            {
                var status = TestForms.Find<Label>(dialog, label => label.Text.Contains("SOME-KEY"));
                Assert.NotNull(status);
                // The status label is found by the key it quotes, and it must be drawn in RGB
                // (176, 73, 64).
                Assert.Equal(System.Drawing.Color.FromArgb(176, 73, 64), status.ForeColor);
            }
        }

        [Fact]
        public void BlockedKeyDeletesTheStoredLicence()
        {
            var path = LicenseStoreTests.UseStore();
            // An expired licence is stored under the key that the server was started to block.
            // Activation is expected to open a MessageDialog, which is closed as soon as it
            // appears so the test does not hang.
            LicenseStore.Save(DateTime.Now.AddDays(-1), LicenceServer.BlockedKey, "Licensee", "Tag");
            using (TestForms.CloseWhenOpen<MessageDialog>())
                Activate(LicenceServer.BlockedKey).Dispose();
            TestForms.TakeQuit();
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void ServerIsOnlineOnlyWithTheRightPin()
        {
            Assert.True(LicenseClient.IsServerOnline());
            LicenseClient.LoadConfig(_server.WrongPin);
            // The endpoint and server are unchanged and only the pin differs, so the false result
            // and the null from Find come from the pin check.
            Assert.False(LicenseClient.IsServerOnline());
            Assert.Null(new LicenseClient().Find("SOME-KEY"));
        }
    }
}
