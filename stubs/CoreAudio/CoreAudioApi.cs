// Stand-in for the Windows audio endpoint API (NAudio.CoreAudioApi), for machines that lack it.
// It holds just the members that Flow.Core calls, over an in-memory table of endpoints and of the
// default endpoint of each flow and role, which a caller fills through StandInEndpoint.
namespace NAudio.CoreAudioApi
{
    using NAudio.CoreAudioApi.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    public enum DataFlow { Render, Capture, All }

    public enum Role { Console, Multimedia, Communications }

    [Flags]
    public enum DeviceState { Active = 1, Disabled = 2, NotPresent = 4, Unplugged = 8, All = 15 }

    public struct PropertyKey
    {
    }

    public delegate void AudioEndpointVolumeNotificationDelegate(AudioVolumeNotificationData data);

    public class AudioVolumeNotificationData
    {
        public AudioVolumeNotificationData(float masterVolume) { MasterVolume = masterVolume; }

        public float MasterVolume { get; private set; }
    }

    /// <summary>
    /// An endpoint as Windows knows it; the static members hold the table, the defaults and the
    /// registered notification clients.
    /// </summary>
    public class StandInEndpoint
    {
        public string Id;
        public string Name;
        public DataFlow Flow;
        public DeviceState State;
        public float Volume;
        public float Peak;
        internal event AudioEndpointVolumeNotificationDelegate VolumeNotification;

        static readonly List<StandInEndpoint> endpoints = new List<StandInEndpoint>();
        static readonly Dictionary<Tuple<DataFlow, Role>, string> defaults = new Dictionary<Tuple<DataFlow, Role>, string>();
        static readonly List<IMMNotificationClient> clients = new List<IMMNotificationClient>();

        internal static IEnumerable<StandInEndpoint> Endpoints { get { return endpoints; } }

        internal static List<IMMNotificationClient> Clients { get { return clients; } }

        public static void Clear()
        {
            endpoints.Clear();
            defaults.Clear();
        }

        public static StandInEndpoint Add(string id, string name, DataFlow flow, DeviceState state)
        {
            var endpoint = new StandInEndpoint { Id = id, Name = name, Flow = flow, State = state, Volume = 1 };
            endpoints.Add(endpoint);
            Notify(c => c.OnDeviceAdded(id));
            return endpoint;
        }

        public static void Remove(string id)
        {
            endpoints.RemoveAll(e => e.Id == id);
            Notify(c => c.OnDeviceRemoved(id));
        }

        public static void SetState(string id, DeviceState state)
        {
            Find(id).State = state;
            Notify(c => c.OnDeviceStateChanged(id, state));
        }

        public static void SetDefault(string id, Role role)
        {
            DataFlow flow = Find(id).Flow;
            defaults[Tuple.Create(flow, role)] = id;
            Notify(c => c.OnDefaultDeviceChanged(flow, role, id));
        }

        internal static StandInEndpoint Find(string id)
        {
            StandInEndpoint endpoint = endpoints.FirstOrDefault(e => e.Id == id);
            if (endpoint == null)
                throw new COMException("Element not found.", unchecked((int)0x80070490));
            return endpoint;
        }

        internal static StandInEndpoint Default(DataFlow flow, Role role)
        {
            string id;
            defaults.TryGetValue(Tuple.Create(flow, role), out id);
            return endpoints.FirstOrDefault(e => e.Id == id && e.State == DeviceState.Active);
        }

        internal void SetVolume(float volume)
        {
            Volume = volume;
            VolumeNotification?.Invoke(new AudioVolumeNotificationData(volume));
        }

        static void Notify(Action<IMMNotificationClient> callback)
        {
            // Clients are called synchronously on the thread that made the change. Windows
            // delivers these notifications on a thread of its own.
            foreach (IMMNotificationClient client in clients.ToArray())
                callback(client);
        }
    }

    public class MMDeviceEnumerator
    {
        public IEnumerable<MMDevice> EnumerateAudioEndPoints(DataFlow dataFlow, DeviceState dwStateMask)
        {
            return StandInEndpoint.Endpoints
                .Where(e => (dataFlow == DataFlow.All || e.Flow == dataFlow) && (e.State & dwStateMask) != 0)
                .Select(e => new MMDevice(e)).ToList();
        }

        public bool HasDefaultAudioEndpoint(DataFlow dataFlow, Role role)
        {
            return StandInEndpoint.Default(dataFlow, role) != null;
        }

        public MMDevice GetDefaultAudioEndpoint(DataFlow dataFlow, Role role)
        {
            StandInEndpoint endpoint = StandInEndpoint.Default(dataFlow, role);
            if (endpoint == null)
                throw new COMException("Element not found.", unchecked((int)0x80070490));
            return new MMDevice(endpoint);
        }

        public int RegisterEndpointNotificationCallback(IMMNotificationClient client)
        {
            StandInEndpoint.Clients.Add(client);
            return 0;
        }
    }

    public class MMDevice
    {
        readonly StandInEndpoint endpoint;

        internal MMDevice(StandInEndpoint endpoint) { this.endpoint = endpoint; }

        public string ID { get { return endpoint.Id; } }

        public string FriendlyName { get { return endpoint.Name; } }

        public DeviceState State { get { return endpoint.State; } }

        public AudioEndpointVolume AudioEndpointVolume { get { return new AudioEndpointVolume(endpoint); } }

        public AudioMeterInformation AudioMeterInformation { get { return new AudioMeterInformation(endpoint); } }
    }

    public class AudioEndpointVolume
    {
        readonly StandInEndpoint endpoint;

        internal AudioEndpointVolume(StandInEndpoint endpoint) { this.endpoint = endpoint; }

        public event AudioEndpointVolumeNotificationDelegate OnVolumeNotification
        {
            add { endpoint.VolumeNotification += value; }
            remove { endpoint.VolumeNotification -= value; }
        }

        public float MasterVolumeLevelScalar
        {
            get { return endpoint.Volume; }
            set { endpoint.SetVolume(value); }
        }
    }

    public class AudioMeterInformation
    {
        readonly StandInEndpoint endpoint;

        internal AudioMeterInformation(StandInEndpoint endpoint) { this.endpoint = endpoint; }

        public float MasterPeakValue { get { return endpoint.Peak; } }
    }
}

namespace NAudio.CoreAudioApi.Interfaces
{
    public interface IMMNotificationClient
    {
        void OnDeviceStateChanged(string deviceId, DeviceState newState);
        void OnDeviceAdded(string pwstrDeviceId);
        void OnDeviceRemoved(string deviceId);
        void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId);
        void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key);
    }
}
