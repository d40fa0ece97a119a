/*
 * Calls AccountingCallbackHandler.TryApplyConfiguration through reflection on the
 * CommandLineRunner assembly loaded into the test process. Before the call, each case writes a
 * temporary configuration file and a settings file that may hold a saved endpoint section. Each
 * case then checks the returned flag and the section lines left in the settings file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace WritebackTests
{
    /// <summary>
    /// AccountingCallbackHandler.TryApplyConfiguration, in the program's own assembly: saved
    /// settings first, then the configuration file, then the saved binding and port with the
    /// configuration file's host address; the first that answers wins and a fallback is saved.
    /// </summary>
    public sealed class SettingsFallbackTests : IDisposable
    {
        private const string Section = "[18_2_1_EagleSoftAccountWriteback]";
        private readonly PmsStandIn pms = new PmsStandIn();
        private readonly string settings = Path.Combine(PmsStandIn.Folder("CommandLineRunner"), "SscSettings.ini");
        /// <summary>
        /// GetTempFileName creates an empty file for each instance. The case fills it, and Dispose
        /// deletes it.
        /// </summary>
        private readonly string config = Path.GetTempFileName();

        [Theory]
        [InlineData("3020", Section + ";Binding=net.tcp;Host=127.0.0.1;Port=3020", true, Section + ";Binding=net.tcp;Host=127.0.0.1;Port=3020")]
        [InlineData("3020", Section + ";Binding=net.tcp;Host=localhost;Port=1", true, Section + ";Binding=net.tcp;Host=localhost;Port=3020")]
        [InlineData("3020", "", true, Section + ";Binding=net.tcp;Host=localhost;Port=3020")]
        [InlineData("1", Section + ";Binding=net.tcp;Host=127.0.0.2;Port=3020", true, Section + ";Binding=net.tcp;Host=127.0.0.1;Port=3020")]
        [InlineData("1", "", false, "")]
        public void FirstEndpointThatAnswersWinsAndAFallbackIsSaved(string primaryPort, string saved, bool applied, string savedAfter)
        {
            File.WriteAllText(config, "<ESEncryptedConfigurationData><Binding>net.tcp</Binding><Host>localhost</Host><PrimaryPort>" + primaryPort + "</PrimaryPort></ESEncryptedConfigurationData>");
            File.WriteAllLines(settings, new[] { "[Pms]", "ConfigFilePath=" + config }.Concat(saved.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)));
            Assembly program = Assembly.LoadFrom(Path.Combine(PmsStandIn.Folder("CommandLineRunner"), "CommandLineRunner.exe"));
            // Also sets the program's static ConfigFilePath to the temporary file the settings
            // entry names.
            program.GetType("CommandLineRunner").GetField("ConfigFilePath").SetValue(null, config);
            Type handler = program.GetType("AccountingCallbackHandler");

            Assert.Equal(applied, handler.GetMethod("TryApplyConfiguration").Invoke(Activator.CreateInstance(handler), null));
            // Skips the [Pms] header and the ConfigFilePath line, so only what the call saved is
            // compared. The result is empty when nothing was saved.
            Assert.Equal(savedAfter, string.Join(";", File.ReadAllLines(settings).Skip(2)));
        }

        /// <summary>
        /// Restores the settings file to hold only the shared configuration path.
        /// </summary>
        public void Dispose()
        {
            pms.Dispose();
            File.Delete(config);
            PmsStandIn.ResetSettings("CommandLineRunner");
        }
    }
}
