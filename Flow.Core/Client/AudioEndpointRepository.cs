namespace Flow.Core.Client
{
    using Flow.Core.Mediator;
    using NAudio.CoreAudioApi;
    using NAudio.CoreAudioApi.Interfaces;
    using System.Collections.Generic;
    using System.Linq;

    public class AudioEndpointRepository
    {
        public List<AudioEndpoint> mActiveEndpointList = new List<AudioEndpoint>();
        public List<AudioEndpoint> mUnpluggedEndpointsList = new List<AudioEndpoint>();
        public List<AudioEndpoint> mCurrentEndpointList = new List<AudioEndpoint>();

        private readonly MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
        private readonly NotificationClient notificationClient = new NotificationClient();

        public AudioEndpointRepository()
        {
            // Each repository registers its own client, so each one raises its own ReloadList on
            // every device change.
            enumerator.RegisterEndpointNotificationCallback(notificationClient);
        }

        /// <summary>
        /// Stops the endpoints of the previous lists, then refills both lists from every render
        /// and capture endpoint that is active or unplugged, with their default flags.
        /// </summary>
        public void GetEndpointList()
        {
            // The old endpoints are stopped first, so their timers stop reading meters and their
            // peak images are reset before the lists are dropped.
            foreach (AudioEndpoint endpoint in mActiveEndpointList.Concat(mUnpluggedEndpointsList))
                endpoint.Stop();
            mActiveEndpointList.Clear();
            mUnpluggedEndpointsList.Clear();

            // The defaults are read once, before enumerating. A flow and role with no default
            // gives null, which matches no device ID, so every flag for it stays false.
            string playbackCom = DefaultId(DataFlow.Render, Role.Communications);
            string playbackMul = DefaultId(DataFlow.Render, Role.Multimedia);
            string captureCom = DefaultId(DataFlow.Capture, Role.Communications);
            string captureMul = DefaultId(DataFlow.Capture, Role.Multimedia);

            // Disabled and not-present endpoints are left out. Render and capture endpoints share
            // both lists.
            foreach (MMDevice device in enumerator.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active | DeviceState.Unplugged))
            {
                // The four flags are independent, so one device can be the default for both roles
                // and have two flags set.
                var endpoint = new AudioEndpoint(device)
                {
                    IsDefaultPlaybackComEp = device.ID == playbackCom,
                    IsDefaultPlaybackMulEp = device.ID == playbackMul,
                    IsDefaultCaptureComEp = device.ID == captureCom,
                    IsDefaultCaptureMulEp = device.ID == captureMul
                };
                (endpoint.IsUnplugged ? mUnpluggedEndpointsList : mActiveEndpointList).Add(endpoint);
            }
        }

        private string DefaultId(DataFlow flow, Role role)
        {
            // HasDefaultAudioEndpoint is checked first because GetDefaultAudioEndpoint throws when
            // the flow and role have no default.
            return enumerator.HasDefaultAudioEndpoint(flow, role) ? enumerator.GetDefaultAudioEndpoint(flow, role).ID : null;
        }

        /// <summary>
        /// Asks the window to reload its list whenever an endpoint comes, goes, changes state or
        /// becomes a default.
        /// </summary>
        private class NotificationClient : IMMNotificationClient
        {
            public void OnDeviceStateChanged(string deviceId, DeviceState newState) { ReloadList(); }

            public void OnDeviceAdded(string pwstrDeviceId) { ReloadList(); }

            public void OnDeviceRemoved(string deviceId) { ReloadList(); }

            public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId) { ReloadList(); }

            /// <summary>
            /// Property changes do not reload the list.
            /// </summary>
            public void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key) { }

            private static void ReloadList()
            {
                // This can run on any thread. The mediator posts to the context each window
                // registered on.
                AudioMediator.Instance.NotifyColleagues(Messages.ReloadList, null);
            }
        }
    }
}
