using System;
using System.IO;
using Microsoft.Win32;

namespace eAU.Tests
{
    /// <summary>
    /// The machine as the eAU tests change it, in a temporary folder of their own: Mono's registry
    /// (MONO_REGISTRY_PATH, set before anything in the test process reads the registry, and
    /// inherited by the dakota.ag stand-in the tests run) and %ProgramData% (where the requests and
    /// replies are archived). The folder goes when the tests end.
    /// </summary>
    internal static class TestMachine
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "eau-tests-machine-" + Guid.NewGuid().ToString("N"));
        public static readonly string ProgramData = Path.Combine(Root, "programdata");

        static TestMachine()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("ProgramData", ProgramData);
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\eAUTests").Close();
            if (!Directory.Exists(Path.Combine(Root, "registry", "LocalMachine", "software", "eautests")))
                throw new InvalidOperationException("Mono does not keep the registry in MONO_REGISTRY_PATH; the eAU tests would change this machine's registry.");
            // The tests run in an application domain of their own, which goes before the process ends.
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Remove();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Remove();
        }

        private static void Remove()
        {
            try
            {
                Directory.Delete(Root, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Makes sure the test process uses the tests' registry and %ProgramData%.</summary>
        public static void Use()
        {
        }
    }
}
