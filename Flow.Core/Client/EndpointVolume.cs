namespace Flow.Core.Client
{
    using NAudio.CoreAudioApi;

    /// <summary>
    /// An endpoint's master volume in percent, 0..100.
    /// </summary>
    public class EndpointVolume
    {
        public delegate void ExternalVolumeChangedDelegate(double newVol);

        /// <summary>
        /// Raised with the new volume on each volume notification of the endpoint.
        /// </summary>
        public event ExternalVolumeChangedDelegate ExternalVolumeChanged;

        private readonly AudioEndpointVolume volume;

        internal EndpointVolume(AudioEndpointVolume volume)
        {
            this.volume = volume;
            volume.OnVolumeNotification += OnVolumeNotification;
        }

        public float Volume
        {
            get { return volume.MasterVolumeLevelScalar * 100; }
            set { volume.MasterVolumeLevelScalar = value / 100; }
        }

        internal void Stop()
        {
            volume.OnVolumeNotification -= OnVolumeNotification;
        }

        private void OnVolumeNotification(AudioVolumeNotificationData data)
        {
            ExternalVolumeChanged?.Invoke(data.MasterVolume * 100);
        }
    }
}
