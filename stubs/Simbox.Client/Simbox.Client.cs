// Stand-in for the maker's Simbox.Client library, which cannot be had here (see README):
// the machine's id and the log callback that the scenario cloud library registers.
using System;
using System.IO;

namespace Simbox.Client
{
    public static class HardwareValues
    {
        private const string MachineIdFile = "/etc/machine-id";

        /// <summary>One stable id for this machine.</summary>
        public static string getUuid()
        {
            if (File.Exists(MachineIdFile))
            {
                return File.ReadAllText(MachineIdFile).Trim();
            }
            return Environment.MachineName;
        }
    }

    public static class SimboxManager
    {
        private static Action<string> _logWriteCallback;

        public static void RegisterLogWriteCallback(Action<string> callback)
        {
            _logWriteCallback = callback;
        }
    }
}
