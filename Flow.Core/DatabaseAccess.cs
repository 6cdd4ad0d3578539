namespace Flow.Core
{
    using Flow.Core.Utilities;
    using Microsoft.Win32;

    /// <summary>
    /// The user options, kept as DWORDs under HKLM AppSyncKey so the companion panel shares them.
    /// </summary>
    public class DatabaseAccess
    {
        private bool followSkypeLync;
        private bool showHelperAdd;

        public DatabaseAccess()
        {
            ReadUserOptions();
        }

        public bool FollowSkypeLync
        {
            get { return followSkypeLync; }
            // Writes through at once, so a new DatabaseAccess or the companion panel sees the
            // value.
            set { followSkypeLync = value; Write("FollowSkypeLync", value); }
        }

        public bool ShowHelperAdd
        {
            get { return showHelperAdd; }
            set { showHelperAdd = value; Write("ShowHelperAdd", value); }
        }

        /// <summary>
        /// Call again to pick up values that another process wrote. Until then, the cached fields
        /// are kept.
        /// </summary>
        public void ReadUserOptions()
        {
            followSkypeLync = Read("FollowSkypeLync", false);
            showHelperAdd = Read("ShowHelperAdd", true);
        }

        private static bool Read(string name, bool whenMissing)
        {
            // The seed is the default. ReadInt32 leaves it as it is when the key or value is
            // missing, and any nonzero value counts as true.
            int value = whenMissing ? 1 : 0;
            RegistryUtils.ReadInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, name, ref value);
            return value != 0;
        }

        private static void Write(string name, bool value)
        {
            RegistryUtils.WriteInt32(RegistryHive.LocalMachine, GlobalDefinitions.AppSyncKey, name, value ? 1 : 0);
        }
    }
}
