/*
 * The licence server's answer to an activation request, as IFinder.Find returns it.
 */
using System;

namespace Licensing
{
    internal sealed class LicenseResult
    {
        public bool Success { get; set; }
        public string ErrorCode { get; set; }
        public string Message { get; set; }
        public DateTime Expiry { get; set; }
        public string Edition { get; set; }
        public string MachineId { get; set; }
    }
}
