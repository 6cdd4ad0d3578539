/*
 * Exercises the registry helpers against the HKLM AppSyncKey: reading and writing Int32 values
 * with RegistryUtils, persisting options through DatabaseAccess, and change notification from
 * RegistryMonitor. Each test first deletes or writes the values it depends on, so results do not
 * hinge on what an earlier run left behind. Running them needs write access to HKEY_LOCAL_MACHINE.
 */
using Flow.Core;
using Flow.Core.Utilities;
using Microsoft.Win32;
using System.Collections.Concurrent;
using System.Threading;
using Xunit;
using static Flow.Core.GlobalDefinitions;

namespace FlowTray.Tests
{
    /// <summary>
    /// The flags that Flow and the companion panel trade under HKLM AppSyncKey.
    /// </summary>
    public class RegistryTests
    {
        const RegistryHive Hklm = RegistryHive.LocalMachine;

        /// <summary>
        /// Opens the key, creating it if absent, and removes each named value; passing false to
        /// DeleteValue means a name that is already missing is skipped instead of throwing.
        /// </summary>
        static void Delete(params string[] names)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(AppSyncKey))
            {
                foreach (string name in names)
                    key.DeleteValue(name, false);
            }
        }

        [Fact]
        public void ReadInt32LeavesTheValueWhenMissingAndReadsWhatWriteInt32Wrote()
        {
            Delete(RegistryConst.UtilStatus);
            int value = -1;

            // ReadInt32 returns false both for a missing value and for a missing subkey, and in
            // both cases leaves the ref argument untouched, so value stays -1.
            Assert.False(RegistryUtils.ReadInt32(Hklm, AppSyncKey, RegistryConst.UtilStatus, ref value));
            Assert.False(RegistryUtils.ReadInt32(Hklm, AppSyncKey + @"\Missing", RegistryConst.UtilStatus, ref value));
            Assert.Equal(-1, value);

            RegistryUtils.WriteInt32(Hklm, AppSyncKey, RegistryConst.UtilStatus, (int)UtilValues.vUtilityStart);
            Assert.True(RegistryUtils.ReadInt32(Hklm, AppSyncKey, RegistryConst.UtilStatus, ref value));
            Assert.Equal((int)UtilValues.vUtilityStart, value);
        }

        [Fact]
        public void DatabaseAccessDefaultsKeepsOptionsAndRereadsThemOnRequest()
        {
            // With both values deleted, a new DatabaseAccess falls back to its defaults:
            // FollowSkypeLync false, ShowHelperAdd true.
            Delete("FollowSkypeLync", "ShowHelperAdd");
            var database = new DatabaseAccess();
            Assert.False(database.FollowSkypeLync);
            Assert.True(database.ShowHelperAdd);

            // Setting the properties persists them, which is why a second, fresh instance reads
            // the new values.
            database.FollowSkypeLync = true;
            database.ShowHelperAdd = false;
            var nextStart = new DatabaseAccess();
            Assert.True(nextStart.FollowSkypeLync);
            Assert.False(nextStart.ShowHelperAdd);

            // The companion panel changes the option, then raises vFollowActive.
            RegistryUtils.WriteInt32(Hklm, AppSyncKey, "FollowSkypeLync", 0);
            // The existing instance still holds true here; only ReadUserOptions picks up the
            // external write of 0.
            database.ReadUserOptions();
            Assert.False(database.FollowSkypeLync);
        }

        [Fact]
        public void RegistryMonitorRaisesTheNewValueWhenItChanges()
        {
            // The value is set before the monitor exists, so starting the monitor alone must raise
            // no event.
            RegistryUtils.WriteInt32(Hklm, AppSyncKey, RegistryConst.ModeStatus, (int)OutputModeValues.Voice);
            var monitor = new RegistryMonitor<int>(Hklm, AppSyncKey, RegistryConst.ModeStatus);
            // The handler may run on another thread; the blocking collection lets the test wait up
            // to 5000 ms for it.
            var changes = new BlockingCollection<int>();
            monitor.RegistryKeyChangedEvent += (sender, e) =>
            {
                Assert.Same(monitor, sender);
                // The EventArgs is cast to RegistryValueEventArgs to read valueAfter, the value
                // after the change.
                changes.Add(((RegistryMonitor<int>.RegistryValueEventArgs)e).valueAfter);
            };
            monitor.Start();
            Thread.Sleep(600);
            Assert.Empty(changes);

            // The written value is the bitwise OR of the two flags, and the event must carry that
            // combined value.
            RegistryUtils.WriteInt32(Hklm, AppSyncKey, RegistryConst.ModeStatus, (int)(OutputModeValues.Movie | OutputModeValues.Pending));

            int value;
            Assert.True(changes.TryTake(out value, 5000));
            Assert.Equal((int)(OutputModeValues.Movie | OutputModeValues.Pending), value);
            // A second quiet wait checks that one write raised exactly one event.
            Thread.Sleep(600);
            Assert.Empty(changes);
        }
    }
}
