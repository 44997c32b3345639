/*
 * The release step: seals a copy of the program file with a signed config block.
 * Usage: Seal TEMPLATE OUTPUT CONFIG-FILE PRIVATE-KEY-XML
 */
using System.IO;
using System.Security.Cryptography;
using Evsavex.Protection;

namespace Seal
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.PersistKeyInCsp = false;
                rsa.FromXmlString(File.ReadAllText(args[3]));
                ReleaseSeal.Seal(args[0], args[1], File.ReadAllText(args[2]), rsa.ExportParameters(true));
            }
        }
    }
}
