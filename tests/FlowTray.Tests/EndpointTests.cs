using Flow.Core;
using Flow.Core.Client;
using Flow.Core.Mediator;
using NAudio.CoreAudioApi;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Xunit;

namespace FlowTray.Tests
{
    /// <summary>
    /// The endpoint list as ResetEndpointList and the commands use it, over endpoints put into the
    /// stand-in stubs/CoreAudio.
    /// </summary>
    public class EndpointTests
    {
        readonly StandInEndpoint speakers;
        readonly StandInEndpoint headphones;
        readonly AudioEndpointRepository repository;

        public EndpointTests()
        {
            // Clear empties the endpoints and defaults but keeps the notification clients, so
            // repositories from earlier tests still hear every change.
            StandInEndpoint.Clear();
            speakers = StandInEndpoint.Add("spk", "Speakers", DataFlow.Render, DeviceState.Active);
            headphones = StandInEndpoint.Add("hp", "Headphones", DataFlow.Render, DeviceState.Unplugged);
            // Present only to show that disabled endpoints are left out of both lists.
            StandInEndpoint.Add("off", "Disabled", DataFlow.Render, DeviceState.Disabled);
            StandInEndpoint.Add("mic", "Microphone", DataFlow.Capture, DeviceState.Active);
            StandInEndpoint.Add("hs", "Headset", DataFlow.Capture, DeviceState.Active);
            // No render endpoint is the communications default and Headset is no default at all,
            // so their flags must all be false.
            StandInEndpoint.SetDefault("spk", Role.Multimedia);
            StandInEndpoint.SetDefault("mic", Role.Multimedia);
            StandInEndpoint.SetDefault("mic", Role.Communications);
            repository = new AudioEndpointRepository();
            repository.GetEndpointList();
        }

        AudioEndpoint Active(string name)
        {
            return repository.mActiveEndpointList.Single(e => e.ToString() == name);
        }

        [Fact]
        public void GetEndpointListSplitsActiveFromUnpluggedAndSetsTheDefaultFlags()
        {
            // The order follows the order of Add. Disabled is absent, and Headphones goes to the
            // unplugged list.
            Assert.Equal(new[] { "Speakers", "Microphone", "Headset" }, repository.mActiveEndpointList.Select(e => e.Name));
            AudioEndpoint headphones = repository.mUnpluggedEndpointsList.Single();
            Assert.Equal("hp", headphones.Id);
            Assert.True(headphones.IsUnplugged);
            Assert.Null(headphones.epVolume);

            AudioEndpoint speaker = Active("Speakers");
            Assert.True(speaker.IsDefaultPlaybackMulEp);
            Assert.False(speaker.IsDefaultPlaybackComEp || speaker.IsDefaultCaptureMulEp || speaker.IsDefaultCaptureComEp);
            Assert.True(Active("Microphone").IsDefaultCaptureMulEp && Active("Microphone").IsDefaultCaptureComEp);
            AudioEndpoint headset = Active("Headset");
            Assert.False(headset.IsDefaultCaptureMulEp || headset.IsDefaultCaptureComEp);
        }

        [Fact]
        public void SetDefaultEndpointGivesTheFlagsTheListMenusRead()
        {
            var pc = new PropertyChanger();

            // Sets one role only. The flags change only after GetEndpointList reads them again.
            pc.SetDefaultEndpoint("hs", PropertyChanger.ERole.eCommunications);
            repository.GetEndpointList();
            Assert.True(Active("Headset").IsDefaultCaptureComEp);
            Assert.False(Active("Headset").IsDefaultCaptureMulEp);
            Assert.False(Active("Microphone").IsDefaultCaptureComEp);
            Assert.True(Active("Microphone").IsDefaultCaptureMulEp);

            // Setting an endpoint that is already the default again must leave that flag as it is.
            pc.SetDefaultEndpoint("hs", PropertyChanger.ERole.eCommunications);
            pc.SetDefaultEndpoint("hs", PropertyChanger.ERole.eMultimedia);
            repository.GetEndpointList();
            Assert.True(Active("Headset").IsDefaultCaptureComEp && Active("Headset").IsDefaultCaptureMulEp);
            Assert.False(Active("Microphone").IsDefaultCaptureComEp || Active("Microphone").IsDefaultCaptureMulEp);
        }

        [Fact]
        public void VolumeIsInPercentBothWaysAndChangesFromOutsideAreRaised()
        {
            EndpointVolume volume = Active("Speakers").epVolume;
            volume.Volume = 40;
            // EndpointVolume works in percent: 40 becomes a scalar of 0.4.
            Assert.Equal(0.4f, speakers.Volume, 3);

            double heard = -1;
            volume.ExternalVolumeChanged += newVol => heard = newVol;
            // Set through a second, separate MMDevice, the way another program would: 0.7 must
            // arrive as 70.
            new MMDeviceEnumerator().EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active).Single().AudioEndpointVolume.MasterVolumeLevelScalar = 0.7f;

            Assert.Equal(70, heard, 3);
            Assert.Equal(70, volume.Volume, 3);
        }

        [Fact]
        public void TimerRaisesThePeakUntilTheRepositoryStopsTheEndpoint()
        {
            // Headphones get a nonzero peak to show that an unplugged endpoint still reports 0.
            speakers.Peak = 0.5f;
            headphones.Peak = 0.3f;
            var peaks = new Dictionary<string, float>();
            var frame = new DispatcherFrame();
            var endpoints = new[] { Active("Speakers"), repository.mUnpluggedEndpointsList.Single() };
            foreach (AudioEndpoint endpoint in endpoints)
            {
                endpoint.imgProgress = endpoint.Name;
                endpoint.UpdateEndpointUI += (object imgProgress, float peak, ref int silentTicks) =>
                {
                    peaks[(string)imgProgress] = peak;
                    // The frame ends once both endpoints have ticked at least once.
                    frame.Continue = peaks.Count < 2;
                };
                endpoint.timer.Start();
            }
            // The timers tick on this thread's dispatcher, so it must be pumped for them to fire.
            Dispatcher.PushFrame(frame);

            Assert.Equal(0.5f, peaks["Speakers"]);
            Assert.Equal(0f, peaks["Headphones"]);

            var reset = new List<object>();
            // Only Speakers gets a handler, so it alone appears in reset even though both had
            // images.
            endpoints[0].ResetPeakImageWidth += imgProgress => reset.Add(imgProgress);
            repository.GetEndpointList();
            Assert.Equal(new object[] { "Speakers" }, reset);
            Assert.False(endpoints[0].timer.IsEnabled);
        }

        [Fact]
        public void TheTrayMenusExitIsTheCloseCommandNotTheListToggle()
        {
            Assert.IsType<Commands.CloseWindowCommand>(new Commands.CommandBase().CloseWindow);
        }

        [Fact]
        public void AnEndpointUnpluggedReachesTheReloadListCallback()
        {
            var reloaded = new ManualResetEventSlim();
            // Waited on below rather than checked at once, because the callback may be posted
            // instead of run inline.
            AudioMediator.Instance.Register(Messages.ReloadList, param => reloaded.Set());

            StandInEndpoint.SetState("spk", DeviceState.Unplugged);

            Assert.True(reloaded.Wait(5000));
        }
    }
}
