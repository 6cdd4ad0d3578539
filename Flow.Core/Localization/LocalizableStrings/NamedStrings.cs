namespace Flow.Core.Localization.LocalizableStrings
{
    using System.Globalization;
    using System.Resources;

    public static class NamedStrings
    {
        /// <summary>
        /// The base name is this type's full name, so the resources must be embedded under that
        /// name in this assembly.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager(typeof(NamedStrings).FullName, typeof(NamedStrings).Assembly);

        /// <summary>
        /// When null, ResourceManager uses the current UI culture. A name with no resource gives
        /// null.
        /// </summary>
        public static CultureInfo Culture;

        public static string AudioControls { get { return resourceManager.GetString("AudioControls", Culture); } }

        public static string MusicMode { get { return resourceManager.GetString("MusicMode", Culture); } }

        public static string VoiceMode { get { return resourceManager.GetString("VoiceMode", Culture); } }

        public static string MovieMode { get { return resourceManager.GetString("MovieMode", Culture); } }
    }
}
