namespace Flow.Core
{
    public static class GlobalDefinitions
    {
        /// <summary>
        /// Key under HKLM that Flow and the companion control panel share.
        /// </summary>
        public const string AppSyncKey = @"SOFTWARE\Flow\AppSync";

        public enum OutputModeValues { Playback, Voice, Movie, Pending = 0x100 }

        public enum UtilValues { vSA_Open = 1, vUtilityStart, vFollowActive }

        public enum IconStates { Ok }

        public static class RegistryConst
        {
            public const string ModeStatus = "ModeStatus";
            public const string UtilStatus = "UtilStatus";
        }
    }
}
