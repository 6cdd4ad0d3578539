namespace Flow.Core
{
    using System;
    using System.IO;

    public static class SmartAudioConfiguration
    {
        private const string ConfigFile = "SmartAudio.config";
        private const string FolderSetting = "SmartAudioFolder=";

        public static string SmartAudioFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "SmartAudio");

        /// <summary>
        /// Reads the companion panel's folder from SmartAudio.config in the current folder, and
        /// writes that file with the default folder when it is missing.
        /// </summary>
        public static void CreateConfiguration()
        {
            if (!File.Exists(ConfigFile))
            {
                File.WriteAllText(ConfigFile, FolderSetting + SmartAudioFolder + Environment.NewLine);
                return;
            }
            foreach (string line in File.ReadAllLines(ConfigFile))
            {
                if (line.StartsWith(FolderSetting))
                    SmartAudioFolder = line.Substring(FolderSetting.Length);
            }
        }
    }
}
