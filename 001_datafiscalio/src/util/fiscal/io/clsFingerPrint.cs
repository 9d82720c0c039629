using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace util.fiscal.io
{
    /// <summary>
    /// Identity of this machine. Value() computes it from the machine's own ids; Get() returns the
    /// one in use (the one last Set, else Value()); Set(empty) makes the next Get() compute it again.
    /// </summary>
    public static class clsFingerPrint
    {
        private static string _FingerPrint = string.Empty;

        public static string Get()
        {
            if (string.IsNullOrEmpty(_FingerPrint))
            {
                _FingerPrint = Value();
            }
            return _FingerPrint;
        }

        public static void Set(string pFingerPrint)
        {
            _FingerPrint = pFingerPrint ?? string.Empty;
        }

        /// <summary>
        /// A stable id of this machine: a hash of the machine name and the system's machine id,
        /// given as five groups of four hex digits.
        /// </summary>
        public static string Value()
        {
            string varMachineId = string.Empty;
            foreach (var varFile in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                try
                {
                    if (File.Exists(varFile))
                    {
                        varMachineId = File.ReadAllText(varFile).Trim();
                        break;
                    }
                }
                catch { }
            }
            var varSource = Environment.MachineName + "|" + Environment.ProcessorCount + "|" + varMachineId;
            using (var varSha = SHA256.Create())
            {
                var varHash = varSha.ComputeHash(Encoding.UTF8.GetBytes(varSource));
                var varHex = BitConverter.ToString(varHash, 0, 10).Replace("-", "");
                return string.Join("-", varHex.Substring(0, 4), varHex.Substring(4, 4), varHex.Substring(8, 4), varHex.Substring(12, 4), varHex.Substring(16, 4));
            }
        }
    }
}
