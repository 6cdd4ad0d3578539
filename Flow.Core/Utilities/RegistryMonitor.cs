namespace Flow.Core.Utilities
{
    using Microsoft.Win32;
    using System;
    using System.Threading;

    /// <summary>
    /// Reads one registry value every 250 ms on a background thread and raises
    /// RegistryKeyChangedEvent each time it differs from the last read.
    /// </summary>
    public class RegistryMonitor<T>
    {
        public class RegistryValueEventArgs : EventArgs
        {
            public T valueAfter;
        }

        public string _registryValueName;
        public event EventHandler RegistryKeyChangedEvent;

        private readonly RegistryHive _hive;
        private readonly string _registryKey;

        public RegistryMonitor(RegistryHive hive, string key, string valueName)
        {
            _hive = hive;
            _registryKey = key;
            _registryValueName = valueName;
        }

        public void Start()
        {
            // A background thread does not keep the process alive. The loop has no exit, so each
            // Start adds one more polling thread.
            new Thread(Poll) { IsBackground = true }.Start();
        }

        private void Poll()
        {
            // The first read is only a baseline, so the value present at Start raises nothing.
            object last = Read();
            while (true)
            {
                Thread.Sleep(250);
                object now = Read();
                // The static Equals handles null, so a value that is deleted counts as a change.
                if (Equals(now, last))
                    continue;
                last = now;
                // A null or a value of another type becomes the new baseline but raises nothing.
                // Handlers run on the polling thread.
                if (now is T)
                    RegistryKeyChangedEvent?.Invoke(this, new RegistryValueEventArgs { valueAfter = (T)now });
            }
        }

        private object Read()
        {
            return RegistryUtils.ReadValue(_hive, _registryKey, _registryValueName);
        }
    }
}
