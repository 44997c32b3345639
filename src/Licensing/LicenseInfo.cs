/*
 * The licence details that LicenseStore saves for the current user and loads back.
 */
using System;

namespace Licensing
{
    internal sealed class LicenseInfo
    {
        public DateTime ExpiresAt { get; set; }
        public string CustomerName { get; set; }
        public string LicenseKey { get; set; }
        public string ProductName { get; set; }
    }
}
