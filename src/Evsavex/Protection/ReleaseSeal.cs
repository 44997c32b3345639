/*
 * Appends a signed configuration block to a copy of a program file, and reads it back only after
 * checking the signature. Seal normalises the text with CanonicalConfig, signs a Digest over the
 * file bytes plus the config, and writes file, config, signature and a 24-byte footer.
 * ReadVerifiedConfig parses that footer from the end, checks its lengths, verifies the RSA
 * signature against the same Digest, and requires the stored text to already be canonical.
 * EmbeddedPublicKey supplies the XML public key that ReadVerifiedConfig expects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Evsavex.Protection
{
    internal static class ReleaseSeal
    {
        private const string Marker = "YCREL002";
        private const string Domain = "CyneZa.ReleaseSeal.v2\0";
        /// <summary>
        /// The footer holds two Int32 lengths, one Int64 image length and an 8-byte marker: 4 + 4 +
        /// 8 + 8 bytes.
        /// </summary>
        private const int FooterLength = 24;

        /// <summary>
        /// Reads exactly size bytes, looping over short reads, and throws InvalidDataException if
        /// the stream ends first.
        /// </summary>
        private static byte[] Exact(Stream stream, int size)
        {
            byte[] value = new byte[size];
            int done = 0;
            while (done < size)
            {
                int read = stream.Read(value, done, size - done);
                if (read == 0) throw new InvalidDataException(Resources.StringTable.GetString297());
                done += read;
            }
            return value;
        }
        /// <summary>
        /// Hashes, in order: a domain string, the 8-byte image length, the first imageLength bytes
        /// of the stream, the 4-byte config length and the config bytes. This binds file and config
        /// into one SHA-256 value, and the stored lengths fix where one ends and the other begins.
        /// </summary>
        private static byte[] Digest(Stream stream, long imageLength, byte[] config)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] domain = Encoding.UTF8.GetBytes(Domain);
                sha.TransformBlock(domain, 0, domain.Length, domain, 0);
                // BitConverter uses the machine's byte order, so sealing and verifying must share
                // that order to produce the same digest.
                byte[] length = BitConverter.GetBytes(imageLength);
                sha.TransformBlock(length, 0, length.Length, length, 0);
                // Rewinds to the start wherever the caller left the stream. When verifying a
                // sealed file, the length limit keeps the appended block out of the hash.
                stream.Position = 0;
                byte[] buffer = new byte[65536];
                long remaining = imageLength;
                while (remaining > 0)
                {
                    int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining));
                    if (read == 0) throw new InvalidDataException(Resources.StringTable.GetString299());
                    sha.TransformBlock(buffer, 0, read, buffer, 0);
                    remaining -= read;
                }
                byte[] size = BitConverter.GetBytes(config.Length);
                sha.TransformBlock(size, 0, size.Length, size, 0);
                sha.TransformFinalBlock(config, 0, config.Length);
                return sha.Hash;
            }
        }

        /// <summary>
        /// Parses key=value lines and rebuilds them in one fixed form, throwing on anything else.
        /// The text must be 1 to 4096 characters, every non-empty line needs a key before '=', keys
        /// are trimmed and must be unique, and exactly the two expected keys must be present.
        /// </summary>
        internal static string CanonicalConfig(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Length > 4096)
                throw new InvalidDataException(Resources.StringTable.GetString300());
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (string raw in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = raw.IndexOf('=');
                // A line with no '=', or with '=' as its first character, has no key and is
                // rejected.
                if (equals < 1) throw new InvalidDataException(Resources.StringTable.GetString301());
                string key = raw.Substring(0, equals).Trim();
                if (values.ContainsKey(key)) throw new InvalidDataException(Resources.StringTable.GetString302());
                values.Add(key, raw.Substring(equals + 1).Trim());
            }
            string endpoint, hash;
            if (values.Count != 2 || !values.TryGetValue(Resources.StringTable.GetString141(), out endpoint) ||
                !values.TryGetValue(Resources.StringTable.GetString142(), out hash))
                throw new InvalidDataException(Resources.StringTable.GetString303());
            // The endpoint must be an absolute https URI with no user info, query or fragment, and
            // a fixed path, ignoring a trailing slash.
            Uri uri;
            if (!Uri.TryCreate(endpoint, UriKind.Absolute, out uri) ||
                uri.Scheme != Uri.UriSchemeHttps || !string.IsNullOrEmpty(uri.UserInfo) ||
                !string.IsNullOrEmpty(uri.Query) || !string.IsNullOrEmpty(uri.Fragment) ||
                uri.AbsolutePath.TrimEnd('/') != Resources.StringTable.GetString304())
                throw new InvalidDataException(Resources.StringTable.GetString305());
            // Two substrings from the string table are replaced and the result upper-cased, before
            // checking for exactly 64 hex digits.
            hash = hash.Replace(Resources.StringTable.GetString143(), Resources.StringTable.GetString144()).Replace(Resources.StringTable.GetString109(), Resources.StringTable.GetString144()).ToUpperInvariant();
            if (hash.Length != 64) throw new InvalidDataException(Resources.StringTable.GetString306());
            foreach (char c in hash)
                if ((c < '0' || c > '9') && (c < 'A' || c > 'F')) throw new InvalidDataException(Resources.StringTable.GetString307());
            // The output is built from fixed pieces around the normalised URI and hash. Inputs
            // that differ only in spacing, line order or hash letter case therefore give the same
            // text.
            return Resources.StringTable.GetString308() + uri.AbsoluteUri.TrimEnd('/') + Resources.StringTable.GetString309() + hash + Resources.StringTable.GetString310();
        }

        /// <summary>
        /// The output file must not already exist: CreateNew throws rather than overwrite it.
        /// </summary>
        internal static void Seal(string template, string output, string config, RSAParameters privateKey)
        {
            config = CanonicalConfig(config);
            byte[] configData = Encoding.UTF8.GetBytes(config);
            using (FileStream image = File.OpenRead(template))
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                // Keeps the imported private key out of the machine's key container.
                rsa.PersistKeyInCsp = false;
                rsa.ImportParameters(privateKey);
                byte[] signature = rsa.SignHash(Digest(image, image.Length, configData),
                    CryptoConfig.MapNameToOID(Resources.StringTable.GetString311()));
                using (FileStream outFile = new FileStream(output, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                using (BinaryWriter writer = new BinaryWriter(outFile, Encoding.UTF8))
                {
                    image.Position = 0;
                    // Writes original bytes, config, signature, config length, signature length,
                    // image length and marker, so a reader can locate everything from the last 24
                    // bytes.
                    image.CopyTo(outFile);
                    writer.Write(configData);
                    writer.Write(signature);
                    writer.Write(configData.Length);
                    writer.Write(signature.Length);
                    writer.Write(image.Length);
                    writer.Write(Encoding.ASCII.GetBytes(Marker));
                }
            }
        }

        /// <summary>
        /// Returns the config only after the footer, the RSA signature and the canonical form all
        /// check out. Every failure is an InvalidDataException.
        /// </summary>
        internal static string ReadVerifiedConfig(string executable, string publicKey)
        {
            using (FileStream stream = File.OpenRead(executable))
            {
                if (stream.Length < FooterLength) throw new InvalidDataException(Resources.StringTable.GetString313());
                stream.Position = stream.Length - FooterLength;
                using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8))
                {
                    int configLength = reader.ReadInt32(), signatureLength = reader.ReadInt32();
                    long imageLength = reader.ReadInt64();
                    // Besides the marker, the lengths must fit exactly: a 384-byte signature (the
                    // size a 3072-bit key produces), a config of 1 to 4096 bytes, and an image of
                    // at least 512 bytes. Image, config, signature and footer must also add up to
                    // the file length, so the file holds nothing outside these parts.
                    if (Encoding.ASCII.GetString(Exact(stream, 8)) != Marker ||
                        configLength < 1 || configLength > 4096 || signatureLength != 384 ||
                        imageLength < 512 || imageLength > stream.Length - FooterLength ||
                        imageLength + configLength + signatureLength + FooterLength != stream.Length)
                        throw new InvalidDataException(Resources.StringTable.GetString314());
                    stream.Position = imageLength;
                    byte[] configData = Exact(stream, configLength), signature = Exact(stream, signatureLength);
                    using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                    {
                        rsa.PersistKeyInCsp = false;
                        rsa.FromXmlString(publicKey);
                        // Any key that is not 3072 bits is rejected before the signature is
                        // checked.
                        if (rsa.KeySize != 3072 || !rsa.VerifyHash(Digest(stream, imageLength, configData),
                            CryptoConfig.MapNameToOID(Resources.StringTable.GetString311()), signature))
                            throw new InvalidDataException(Resources.StringTable.GetString0());
                    }
                    // Strict UTF-8 decoding throws on invalid bytes instead of substituting
                    // characters.
                    string verified = new UTF8Encoding(false, true).GetString(configData);
                    string canonical = CanonicalConfig(verified);
                    // The stored text must already be canonical, so a config signed without
                    // passing through CanonicalConfig is refused even when its signature is valid.
                    if (canonical != verified) throw new InvalidDataException(Resources.StringTable.GetString315());
                    return verified;
                }
            }
        }

        internal static string EmbeddedPublicKey()
        {
            // Reads the public key XML from an embedded resource; a missing resource throws
            // instead of returning null.
            using (Stream stream = typeof(ReleaseSeal).Assembly.GetManifestResourceStream(Resources.StringTable.GetString316()))
            {
                if (stream == null) throw new InvalidDataException(Resources.StringTable.GetString317());
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8)) return reader.ReadToEnd();
            }
        }
    }
}
