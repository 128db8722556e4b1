/*
 * Writes OEM and branding entries into a resources file in a new working directory, loads the five
 * option classes from it in the program's start-up order, and checks what each one answers. The
 * first test sets every option kind and checks renamed app and device types, type matching with
 * and without a delimiter, topic lookup with its fallback, hidden link types and about-box values.
 * The second loads an OEM entry with no mappings and checks that nothing is renamed or hidden.
 * Both tests go through LoadOptionsFile, which restores the working directory and deletes its
 * folder even when a load throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Text;
using AdvancedConfigManager;
using Xunit;

namespace Parts.Tests
{
    /// <summary>
    /// The OEM and branding rules of 001, read the way the program starts them
    /// (WorkbenchStartUp.LoadAppConfig): each config loads ".\AdvancedOptions.dll" from the working
    /// directory, a .resources file whose entries are UTF-8 XML streams.
    /// One class, so the static config state and the working directory are used by one test at a time.
    /// </summary>
    public class OemOptionsTests
    {
        // The program names ".\\AdvancedOptions.dll"; this is the same relative path on any OS.
        private static readonly string OptionsPath = Path.Combine(".", "AdvancedOptions.dll");

        /// <summary>
        /// Each call uses a new GUID-named folder, so no earlier file can be read, and it switches
        /// the working directory because OptionsPath is relative.
        /// </summary>
        private static void LoadOptionsFile(Dictionary<string, string> entries)
        {
            string directory = Path.Combine(Path.GetTempPath(), "Parts.Tests.Oem." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            string previous = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = directory;
                // ResourceWriter writes the file only when it is disposed, so the loads must come
                // after this block; each value goes in as a stream of the UTF-8 bytes of its XML.
                using (var writer = new ResourceWriter(OptionsPath))
                {
                    foreach (var entry in entries)
                    {
                        writer.AddResource(entry.Key, new MemoryStream(Encoding.UTF8.GetBytes(entry.Value)));
                    }
                }

                // Same order as WorkbenchStartUp.LoadAppConfig.
                MqttTopicConfig.Load(OptionsPath);
                DevTypeMatchConfig.Load(OptionsPath);
                OemConfig.Load(OptionsPath);
                CommTypeHideConfig.Load(OptionsPath);
                AboutConfig.Load(OptionsPath);
            }
            finally
            {
                // Restored before the delete, so the folder being removed is no longer the working
                // directory.
                Environment.CurrentDirectory = previous;
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void Options_file_rebrands_names_device_types_topics_link_types_and_about_box()
        {
            // The about-box entry is named SoftwareAboutConfig, not after the AboutConfig class
            // that reads it.
            LoadOptionsFile(new Dictionary<string, string>
            {
                { "OemConfig",
                    "<OemOption Version=\"1.0\">" +
                    "<AppNameMapping OriginalName=\"PMC-EasyConfig\" NewName=\"Acme-Config\" />" +
                    "<DevTypeMapping OriginalType=\"PMC-53A\" NewType=\"ACM-53\" />" +
                    "<MatchDevType OriginalType=\"PMC-53A\"><MatchType>ACM-53B</MatchType></MatchDevType>" +
                    "</OemOption>" },
                { "DevTypeMatchConfig",
                    "<DevTypeMatchOption Version=\"1.0\"><TypeMatch DevType=\"PMC-350\">" +
                    "<AdditionalInfo><Delimiter>-</Delimiter></AdditionalInfo><MatchType>PMC-350A</MatchType>" +
                    "</TypeMatch></DevTypeMatchOption>" },
                { "MqttTopicConfig",
                    "<MqttTopicOption Version=\"1.0\"><TopicMatch DevType=\"iSmartGate\" Topic=\"acme/gate\" /></MqttTopicOption>" },
                { "CommTypeHideConfig",
                    "<CommTypeHideOption Version=\"1.0\"><CommType Name=\"Profibus\" /></CommTypeHideOption>" },
                { "SoftwareAboutConfig",
                    "<AboutOption Version=\"1.0\"><AppName>Acme Config</AppName><AppVersion>9.1</AppVersion></AboutOption>" },
            });

            Assert.True(OemConfig.IsEnabled);
            // With OEM enabled the data folder name is ConfigAppData; the second test shows the
            // program's own name when OEM is off.
            Assert.Equal("ConfigAppData", OemConfig.GetBaseDirName());
            Assert.Equal("Acme-Config", OemConfig.ObtainNewAppName("PMC-EasyConfig"));
            Assert.True(OemConfig.AppNameMatches("Acme-Config", "PMC-EasyConfig"));
            Assert.Equal("ACM-53", OemConfig.ObtainMappingDevType("PMC-53A"));
            // The device-type mapping also works backwards, from the new type to the original.
            Assert.Equal("PMC-53A", OemConfig.ObtainOriginalDevType("ACM-53"));
            // The MatchType listed under the original type matches with no delimiters; with '-' as
            // a delimiter, the original type followed by a '-' suffix also matches.
            Assert.True(OemConfig.DevTypeMatches("ACM-53B", "PMC-53A", null));
            Assert.True(OemConfig.DevTypeMatches("ACM-53B", "PMC-53A-V2", new List<string> { "-" }));

            // Three cases of one entry: the listed match type, the base type with a suffix after
            // the configured '-' delimiter, and the base type with an extra digit and no
            // delimiter, which does not match.
            Assert.True(DevTypeMatchConfig.DevTypeMatches("PMC-350", "PMC-350A"));
            Assert.True(DevTypeMatchConfig.DevTypeMatches("PMC-350", "PMC-350-4G"));
            Assert.False(DevTypeMatchConfig.DevTypeMatches("PMC-350", "PMC-3500"));

            // Only device types with a TopicMatch are listed; a type without one gets its own name
            // back as the topic.
            Assert.Equal(new List<string> { "iSmartGate" }, MqttTopicConfig.ObtainDeviceTypes());
            Assert.Equal("acme/gate", MqttTopicConfig.ObtainMqttTopic("iSmartGate"));
            Assert.Equal("PMC-350", MqttTopicConfig.ObtainMqttTopic("PMC-350"));

            // Only names listed as CommType entries are hidden.
            Assert.True(CommTypeHideConfig.HideCommType("Profibus"));
            Assert.False(CommTypeHideConfig.HideCommType("Modbus TCP"));

            // Configured about values replace the program's; unset ones keep the program's,
            // and an unset website turns the website button off.
            Assert.Equal("Acme Config", AboutConfig.GetAppName("PMC-EasyConfig"));
            Assert.Equal("9.1", AboutConfig.GetAppVersion("2.0"));
            // The company name has no entry, so the program's own value that is passed in comes
            // back.
            Assert.Equal("GARDERA", AboutConfig.GetCompanyName("GARDERA"));
            Assert.True(AboutConfig.DisableWebsite());
        }

        [Fact]
        public void Options_file_without_mappings_leaves_the_program_unbranded()
        {
            // An OEM entry whose device-type match lists no types, and no topic or hide entries.
            LoadOptionsFile(new Dictionary<string, string>
            {
                { "OemConfig", "<OemOption Version=\"1.0\"><MatchDevType OriginalType=\"PMC-53A\" /></OemOption>" },
            });

            // An entry with only an empty MatchDevType leaves OEM disabled, and the data folder
            // and app name fall back to the program's own.
            Assert.False(OemConfig.IsEnabled);
            Assert.Equal("GARDERA", OemConfig.GetBaseDirName());
            Assert.Equal("PMC-EasyConfig", OemConfig.ObtainNewAppName("PMC-EasyConfig"));
            // The option classes keep static state, so whichever test ran first, a load without
            // topic or hide entries leaves none listed.
            Assert.Empty(MqttTopicConfig.ObtainDeviceTypes());
            Assert.False(CommTypeHideConfig.HideCommType("Profibus"));
        }
    }
}
