using System;
using System.IO;
using eAU_Manager.core;
using Microsoft.Win32;

namespace eAU.Tests
{
    /// <summary>
    /// dakota.ag as the eAU core finds it: a fresh set of its folders below the temp folder (lower
    /// case: the reply reader lowers the paths it finds) and its registry key (in the tests' registry,
    /// TestMachine) pointing at them and at the stand-in beside the tests. The key's values are put
    /// back as they were.
    /// </summary>
    public sealed class DakotaFolders : IDisposable
    {
        private static readonly string[] Names = { "System", "Program", "SendPath", "ReceivePath", "eXtraPath", "StammdatenPath" };
        private readonly object[] saved = new object[Names.Length];
        private readonly bool keyExisted;

        public string Root { get; }
        public string System => Path.Combine(Root, "system");
        public string Send => Path.Combine(Root, "send");
        public string Receive => Path.Combine(Root, "receive");
        public string Extra => Path.Combine(Root, "extra");

        public DakotaFolders()
        {
            TestMachine.Use();
            Root = Path.Combine(Path.GetTempPath(), "eau-tests-" + Guid.NewGuid().ToString("N"));
            foreach (string folder in new[] { System, Send, Receive, Extra })
                Directory.CreateDirectory(folder);

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Dakota.RegistryPath))
            {
                keyExisted = key != null;
                for (int i = 0; i < Names.Length; i++)
                    saved[i] = key?.GetValue(Names[i]);
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Dakota.RegistryPath))
            {
                key.SetValue("System", System);
                key.SetValue("Program", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dakota.exe"));
                key.SetValue("SendPath", Send);
                key.SetValue("ReceivePath", Receive);
                key.SetValue("eXtraPath", Extra);
                key.SetValue("StammdatenPath", Path.Combine(Root, "stammdaten"));
            }
        }

        /// <summary>Writes the stand-in's answers of the insurers (Antworten.ini).</summary>
        public void Answers(params string[] lines)
        {
            File.WriteAllLines(Path.Combine(System, "Antworten.ini"), lines);
        }

        /// <summary>Gives dakota.ag a selected certificate valid until the given day.</summary>
        public void Certificate(string number, DateTime validUntil)
        {
            File.WriteAllLines(Path.Combine(System, "Zertifikat.ini"), new[] { "[ZERTIFIKAT]", "SELECTED=" + number });
            Directory.CreateDirectory(Path.Combine(System, number));
            File.WriteAllLines(Path.Combine(System, number, "Zert.ini"),
                new[] { "[INFO]", "BEZEICHNUNG=Test", "[TCANTRAG]", "VALIDUNTIL=" + validUntil.ToString("yyyy-MM-dd") });
        }

        public void Dispose()
        {
            if (!keyExisted)
            {
                Registry.LocalMachine.DeleteSubKeyTree(Dakota.RegistryPath, false);
            }
            else
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Dakota.RegistryPath))
                {
                    for (int i = 0; i < Names.Length; i++)
                    {
                        if (saved[i] == null)
                            key.DeleteValue(Names[i], false);
                        else
                            key.SetValue(Names[i], saved[i]);
                    }
                }
            }
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
