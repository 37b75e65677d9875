using System;
using System.IO;
using System.Linq;
using Microsoft.Web.Administration;
using Xunit;

namespace Stubs.Tests
{
    /// <summary>The IIS configuration stand-in keeps what is committed in its file, as the installer, Agent and TerminalServer use it.</summary>
    public class ServerManagerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "iis-" + Guid.NewGuid().ToString("N"));
        private static readonly byte[] Hash = { 0xAB, 0x01, 0xFF, 0x10 };

        public ServerManagerTests()
        {
            Environment.SetEnvironmentVariable("IIS_CONFIG_DIR", folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("IIS_CONFIG_DIR", null);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private static void AddSite(string name, string binding)
        {
            using (var manager = new ServerManager())
            {
                manager.Sites.Add(name, binding, "/srv/" + name, Hash, "Webhosting", SslFlags.None).ApplicationDefaults.ApplicationPoolName = "timeCard10appPool";
                manager.CommitChanges();
            }
        }

        [Fact]
        public void InstallerSetup_IsReadBackByANewManager()
        {
            using (var manager = new ServerManager())
            {
                ApplicationPool pool = manager.ApplicationPools.Add("timeCard10appPool");
                pool.ManagedRuntimeVersion = "v4.0";
                pool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
                pool.StartMode = StartMode.AlwaysRunning;
                manager.CommitChanges();
            }
            using (var manager = new ServerManager())
            {
                manager.ApplicationPools.Where(p => p.Name == "timeCard10appPool").First().ProcessModel.IdentityType = ProcessModelIdentityType.LocalSystem;
                manager.CommitChanges();
            }
            AddSite("TerminalServer", "*:8001:*");
            using (var manager = new ServerManager())
            {
                ConfigurationSection section = manager.GetApplicationHostConfiguration().GetSection("system.webServer/security/authentication/anonymousAuthentication", "TerminalServer");
                section["enabled"] = false;
                manager.CommitChanges();
            }

            using (var manager = new ServerManager())
            {
                ApplicationPool pool = manager.ApplicationPools.Single();
                Assert.Equal(("v4.0", StartMode.AlwaysRunning, ProcessModelIdentityType.LocalSystem), (pool.ManagedRuntimeVersion, pool.StartMode, pool.ProcessModel.IdentityType));
                Site site = manager.Sites["TerminalServer"];
                Binding binding = site.Bindings.Single();
                Assert.Equal("https", binding.Protocol);
                Assert.Equal(Hash, binding.CertificateHash);
                Assert.Equal("Webhosting", binding.CertificateStoreName);
                Assert.Equal(8001, binding.EndPoint.Port);
                Assert.Equal("timeCard10appPool", site.Applications.Single().ApplicationPoolName);
                Assert.Equal("false", manager.GetApplicationHostConfiguration().GetSection("system.webServer/security/authentication/anonymousAuthentication", "TerminalServer")["enabled"]);
                Assert.Null(manager.GetApplicationHostConfiguration().GetSection("system.webServer/security/authentication/anonymousAuthentication", "WebTerminal")["enabled"]);
            }
        }

        [Fact]
        public void SiteStop_ActsAtOnce_AndOtherManagersCommitsKeepIt()
        {
            AddSite("WebTerminal", "*:443:*");
            using (var older = new ServerManager())
            {
                using (var manager = new ServerManager())
                    manager.Sites.Where(s => s.Name == "WebTerminal").Single().Stop();

                older.ApplicationPools.Add("other");
                older.CommitChanges();
            }

            using (var manager = new ServerManager())
            {
                Assert.Equal(ObjectState.Stopped, manager.Sites["WebTerminal"].State);
                Assert.NotNull(manager.ApplicationPools.SingleOrDefault(p => p.Name == "other"));
                manager.Sites["WebTerminal"].Start();
            }
            using (var manager = new ServerManager())
                Assert.Equal(ObjectState.Started, manager.Sites["WebTerminal"].State);
        }

        [Fact]
        public void Bindings_AreRebound_AndMissingOrDuplicateSitesFail()
        {
            AddSite("WebTerminal", "*:443:*");
            byte[] newHash = { 0x01, 0x02 };
            using (var manager = new ServerManager())
            {
                Site site = manager.Sites["WebTerminal"];
                foreach (Binding old in site.Bindings.ToList())
                {
                    Binding binding = site.Bindings.CreateElement();
                    binding.Protocol = old.Protocol;
                    binding.BindingInformation = old.BindingInformation;
                    binding.CertificateHash = newHash;
                    binding.CertificateStoreName = "Webhosting";
                    site.Bindings.Remove(old);
                    site.Bindings.Add(binding);
                }
                manager.CommitChanges();
            }

            using (var manager = new ServerManager())
            {
                Binding binding = manager.Sites["WebTerminal"].Bindings.Single();
                Assert.Equal(newHash, binding.CertificateHash);
                Assert.Equal(443, binding.EndPoint.Port);

                Assert.Null(manager.Sites["eAUtimeCard"]);
                Assert.Throws<ArgumentNullException>(() => manager.Sites.Remove(manager.Sites["eAUtimeCard"]));
                Assert.Throws<InvalidOperationException>(() => manager.Sites.Add("WebTerminal", "*:444:*", "/srv", newHash, "Webhosting", SslFlags.None));
                // A site that is not committed yet can't be started.
                manager.Sites.Add("WebTerminalEntraLogin", "*:4449:*", "/srv", newHash, "Webhosting", SslFlags.None);
                Assert.Throws<InvalidOperationException>(() => manager.Sites["WebTerminalEntraLogin"].Start());
            }
        }
    }
}
