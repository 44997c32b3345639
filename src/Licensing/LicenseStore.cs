/*
 * Stores licence details for the current Windows user in one file, encrypted with DPAPI under an
 * extra entropy value. Save Base64-encodes each text field, joins the fields after the expiry
 * ticks and writes the protected bytes. Load reverses this and returns a LicenseInfo, falling back
 * to one with empty text when the file is missing or cannot be read. Every member looks up the
 * file path again, so a changed environment override takes effect on the next call.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Resources;

namespace Licensing
{
    internal static class LicenseStore
    {
        /// <summary>
        /// Extra entropy passed to both Protect and Unprotect; data saved with one value can only
        /// be read back with the same value.
        /// </summary>
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes(StringTable.GetString173());

        private static string GetStorePath()
        {
            // An environment variable with a non-empty value replaces the default path under the
            // local application data folder.
            var overridePath = Environment.GetEnvironmentVariable(StringTable.GetString169());
            if (!string.IsNullOrEmpty(overridePath))
            {
                return overridePath;
            }

            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                StringTable.GetString170(),
                StringTable.GetString171());
        }

        internal static LicenseInfo Load()
        {
            try
            {
                // A missing file gives a LicenseInfo with an empty CustomerName rather than an
                // exception.
                if (!File.Exists(GetStorePath()))
                {
                    return new LicenseInfo { CustomerName = string.Empty };
                }

                var protectedBytes = File.ReadAllBytes(GetStorePath());
                // Unprotect with CurrentUser scope succeeds only for the Windows user who saved
                // the file. Any failure here, a bad Base64 field or ticks outside the DateTime
                // range throws and ends in the catch below.
                var plain = Encoding.UTF8.GetString(ProtectedData.Unprotect(
                    protectedBytes,
                    Entropy,
                    DataProtectionScope.CurrentUser));
                var text = plain.Split(new[] { '\n' });
                long rawTicks;
                if (text.Length == 0 || !long.TryParse(text[0], out rawTicks))
                {
                    return new LicenseInfo { CustomerName = string.Empty };
                }

                // The second, third and fourth lines fill LicenseKey, CustomerName and ProductName
                // in that order, as Save writes them. A missing line becomes an empty string, and so does an empty
                // Base64 line.
                var licenseKey = text.Length > 1 ? Encoding.UTF8.GetString(Convert.FromBase64String(text[1])) : string.Empty;
                var studioName = text.Length > 2 ? Encoding.UTF8.GetString(Convert.FromBase64String(text[2])) : string.Empty;
                var accountName = text.Length > 3 ? Encoding.UTF8.GetString(Convert.FromBase64String(text[3])) : string.Empty;
                return new LicenseInfo
                {
                    ExpiresAt = new DateTime(rawTicks),
                    CustomerName = studioName,
                    LicenseKey = licenseKey,
                    ProductName = accountName
                };
            }
            catch
            {
                return new LicenseInfo { CustomerName = string.Empty, LicenseKey = string.Empty, ProductName = string.Empty };
            }
        }

        /// <summary>
        /// Each text field is Base64-encoded so that its text cannot contain the separator, and
        /// null or empty fields are stored as empty strings. Errors from encryption or from writing
        /// the file are not caught, so they reach the caller.
        /// </summary>
        internal static void Save(DateTime expiry, string licenseKeyText, string studioNameText, string accountNameText)
        {
            var licenseKey = string.IsNullOrEmpty(licenseKeyText)
                ? string.Empty
                : Convert.ToBase64String(Encoding.UTF8.GetBytes(licenseKeyText));
            var studioName = string.IsNullOrEmpty(studioNameText)
                ? string.Empty
                : Convert.ToBase64String(Encoding.UTF8.GetBytes(studioNameText));
            var accountName = string.IsNullOrEmpty(accountNameText)
                ? string.Empty
                : Convert.ToBase64String(Encoding.UTF8.GetBytes(accountNameText));
            var plain = expiry.Ticks.ToString() + StringTable.GetString172() + licenseKey
                + StringTable.GetString172() + studioName + StringTable.GetString172() + accountName;
            var protectedBytes = ProtectedData.Protect(
                Encoding.UTF8.GetBytes(plain),
                Entropy,
                DataProtectionScope.CurrentUser);
            Directory.CreateDirectory(Path.GetDirectoryName(GetStorePath()));
            File.WriteAllBytes(GetStorePath(), protectedBytes);
        }

        internal static void Clear()
        {
            Delete();
        }

        /// <summary>
        /// Removes the store file only if it exists, so a missing file is not an error.
        /// </summary>
        internal static void Delete()
        {
            if (File.Exists(GetStorePath()))
            {
                File.Delete(GetStorePath());
            }
        }
    }
}
