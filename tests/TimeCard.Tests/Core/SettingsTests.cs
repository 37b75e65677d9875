using System;
using Brabenia.TimeCard.Core;
using Xunit;

namespace Brabenia.TimeCard.Tests.Core
{
    /// <summary>
    /// The settings in the registry (Mono's registry on this machine): what is written comes back
    /// in a new ApplicationProperties, secrets only encrypted, and unset settings fall back to
    /// their defaults. The values touched are put back as they were.
    /// </summary>
    [Collection("Registry")]
    public class SettingsTests : IDisposable
    {
        private readonly string oldProxyUser = RegistryUtils.ReadString(Settings.ProxyUsername.ToString());
        private readonly string oldLocale = RegistryUtils.ReadString(Settings.Locale.ToString());
        private readonly string oldUser2 = RegistryUtils.ReadString(SecretSettings.User_2.ToString());

        public void Dispose()
        {
            Restore(Settings.ProxyUsername.ToString(), oldProxyUser);
            Restore(Settings.Locale.ToString(), oldLocale);
            Restore(SecretSettings.User_2.ToString(), oldUser2);
        }

        private static void Restore(string key, string value)
        {
            if (value == null)
                RegistryUtils.DeleteKey(key);
            else
                RegistryUtils.WriteString(key, value);
        }

        [Fact]
        public void SettingsWrittenAreReadBackAndSecretsAreStoredEncrypted()
        {
            var config = new ApplicationProperties();
            config.Add(Settings.ProxyUsername, "proxy-user");
            config.Add(SecretSettings.User_2, "geheim;Passwort");

            var reloaded = new ApplicationProperties();
            Assert.Equal("proxy-user", reloaded.Get(Settings.ProxyUsername));
            Assert.Equal("geheim;Passwort", reloaded.Get(SecretSettings.User_2));

            string stored = RegistryUtils.ReadString(SecretSettings.User_2.ToString());
            Assert.NotEqual("geheim;Passwort", stored);
            Assert.Equal("geheim;Passwort", CryptoUtils.DecryptString(stored));

            reloaded.Remove(Settings.ProxyUsername);
            Assert.Null(new ApplicationProperties().Get(Settings.ProxyUsername));
        }

        [Fact]
        public void UnsetSettingsFallBackToTheirDefaults()
        {
            RegistryUtils.DeleteKey(Settings.Locale.ToString());
            RegistryUtils.DeleteKey(SecretSettings.User_2.ToString());
            var config = new ApplicationProperties();

            Assert.Equal(DefaultValues.Locale, config.Get(Settings.Locale));
            Assert.Equal("fallback", config.Get(Settings.Locale, "fallback"));
            // A secret has no default of its own but the caller's; the SQL password's is empty.
            Assert.Null(config.Get(SecretSettings.User_2));
            Assert.Equal("<db-password>", config.Get(SecretSettings.User_2, "<db-password>"));
            Assert.Equal("", config.GetDefaultValue(SecretSettings.SQLDbPwd));
            // The remoting type is a protocol name, not the port.
            Assert.Equal("tcp", config.GetDefaultValue(Settings.RemoteType));
        }
    }
}
