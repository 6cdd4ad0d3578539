/*
 * Covers the pieces MainWindow.Initialize relies on: command-line switches, skin branding from a
 * resources file, the configuration file, localized mode names, and the error log. Each test gets
 * a fresh, empty temporary folder as the current directory, because several of these pieces read
 * or write files relative to it; Dispose restores the directory that was current before. Since the
 * tests change process-wide state such as the current directory and static properties, parallel
 * test runs are disabled for the whole assembly.
 */
using Flow.Core;
using Flow.Core.Localization;
using Flow.Core.Localization.LocalizableStrings;
using FlowTray;
using FlowTraySkin;
using System;
using System.IO;
using System.Resources;
using Xunit;

// The tests share the registry, the current folder and the stand-in's endpoints.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlowTray.Tests
{
    /// <summary>
    /// What MainWindow.Initialize does on start, each in a folder of its own as the exe's folder.
    /// </summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the folder before
        /// the constructor changes it.
        /// </summary>
        readonly string previousFolder = Directory.GetCurrentDirectory();

        public StartTests()
        {
            // A random name gives each test its own empty folder, so files such as
            // SkinSettings.resources or SmartAudio.config never carry over between tests.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previousFolder);
        }

        [Fact]
        public void CommandLineSetsTheSwitchesWhateverTheirCase()
        {
            // The instance is discarded; the switches are read through static properties. Upper-
            // and lower-case switches are both recognized, and LaunchSaOnStartup stays false
            // because no switch for it is passed.
            new CommandLine(new[] { "Flow.exe", "/UNINSTALL", "/relaunch" });

            Assert.True(CommandLine.UninstallInProgress);
            Assert.False(CommandLine.LaunchSaOnStartup);
            Assert.True(CommandLine.ErrorRelaunch);
        }

        [Fact]
        public void SkinClassBrandsWithTheProductNameOnceWhenFamilyAndLevelAreEqual()
        {
            // With equal name and level the name appears once, giving "Flow Audio Controls"; with
            // "Flow" and "Tray" both parts appear.
            Assert.Equal("Flow Audio Controls", SkinFrom("Flow", "Flow").BrandingString);
            SkinClass skin = SkinFrom("Flow", "Tray");
            Assert.Equal("Flow Tray Audio Controls", skin.BrandingString);
            // The resource holds the string "2", which SkinClass exposes as the integer 2.
            Assert.Equal(2, skin.BrandingType);
        }

        static SkinClass SkinFrom(string appName, string appLevel1)
        {
            // Clearing the static map makes SkinClass read the file written next instead of values
            // kept from an earlier call.
            SkinSettingsAccess.resourceMap.Clear();
            // Disposing the writer finishes the file before SkinClass reads it.
            using (var writer = new ResourceWriter("SkinSettings.resources"))
            {
                writer.AddResource("StringAppPublisher", "Publisher");
                writer.AddResource("StringAppName", appName);
                writer.AddResource("StringAppLevel1", appLevel1);
                writer.AddResource("BrandingType", "2");
            }
            return new SkinClass("Audio Controls");
        }

        [Fact]
        public void CreateConfigurationWritesTheDefaultFolderThenReadsTheFolderWrittenThere()
        {
            string defaultFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "SmartAudio");

            // In the empty folder no config exists yet, so one is created whose first line names
            // the default folder.
            SmartAudioConfiguration.CreateConfiguration();
            Assert.Equal("SmartAudioFolder=" + defaultFolder, File.ReadAllLines("SmartAudio.config")[0]);

            File.WriteAllText("SmartAudio.config", "SmartAudioFolder=D:\\Audio\r\n");
            // With a file already present, the folder is read from it instead of being reset to
            // the default.
            SmartAudioConfiguration.CreateConfiguration();
            Assert.Equal("D:\\Audio", SmartAudioConfiguration.SmartAudioFolder);
        }

        [Fact]
        public void NamedStringsGiveTheModeTextsAfterSetLocale()
        {
            new SetLocalization().SetLocale("de-DE");

            Assert.Equal("Music Mode", NamedStrings.MusicMode);
            Assert.Equal("Voice Mode", NamedStrings.VoiceMode);
            Assert.Equal("Movie Mode", NamedStrings.MovieMode);
        }

        [Fact]
        public void SaveOnExitAppendsTheLoggedErrorToFlowLog()
        {
            // A unique marker identifies this run's entry, since Flow.log may already hold earlier
            // entries.
            string marker = Guid.NewGuid().ToString();
            FlowLog.Log("FlowTray:MainWindow:MainWindow()", Severity.Error, new InvalidOperationException(marker));

            FlowLog.SaveOnExit();

            // The log lives in the system temp folder, not in the test's current folder.
            Assert.Contains(marker, File.ReadAllText(Path.Combine(Path.GetTempPath(), "Flow.log")));
        }
    }
}
