namespace Flow.Core.Client
{
    using NAudio.CoreAudioApi;
    using System;
    using System.Windows.Threading;

    public class AudioEndpoint
    {
        /// <summary>
        /// silentTicks is passed by ref so a handler can keep a count per endpoint across ticks;
        /// this class never reads or resets it.
        /// </summary>
        public delegate void UpdateEndpointUIDelegate(object imgProgress, float peak, ref int silentTicks);

        /// <summary>
        /// Raised on each tick of the timer with the meter's peak, 0..1; 0 while unplugged.
        /// </summary>
        public event UpdateEndpointUIDelegate UpdateEndpointUI;

        /// <summary>
        /// Raised when the endpoint is stopped and has a peak image.
        /// </summary>
        public event Action<object> ResetPeakImageWidth;

        public string Id;
        public string Name;
        public bool IsUnplugged;
        public bool IsDefaultPlaybackComEp;
        public bool IsDefaultPlaybackMulEp;
        public bool IsDefaultCaptureComEp;
        public bool IsDefaultCaptureMulEp;
        public EndpointVolume epVolume;
        public object imgProgress;
        /// <summary>
        /// Ticks every 100 ms on the dispatcher of the thread that created the endpoint, and only
        /// after a caller starts it.
        /// </summary>
        public DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };

        private readonly MMDevice device;
        private int silentTicks;

        internal AudioEndpoint(MMDevice device)
        {
            this.device = device;
            Id = device.ID;
            Name = device.FriendlyName;
            IsUnplugged = device.State == DeviceState.Unplugged;
            // An unplugged endpoint gets no EndpointVolume, so epVolume stays null and Stop has to
            // use ?.
            if (!IsUnplugged)
                epVolume = new EndpointVolume(device.AudioEndpointVolume);
            timer.Tick += Timer_Tick;
        }

        public override string ToString()
        {
            return Name;
        }

        internal void Stop()
        {
            timer.Stop();
            epVolume?.Stop();
            // Raised only when a peak image was set.
            if (imgProgress != null)
                ResetPeakImageWidth?.Invoke(imgProgress);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // An unplugged endpoint reports 0 without reading its meter.
            float peak = IsUnplugged ? 0 : device.AudioMeterInformation.MasterPeakValue;
            UpdateEndpointUI?.Invoke(imgProgress, peak, ref silentTicks);
        }
    }
}
