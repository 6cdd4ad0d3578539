/*
 * Ties one endpoint's volume to one slider in both directions: slider moves write the endpoint
 * volume, and volume changes reported by the endpoint move the slider.
 */
namespace FlowTray
{
    using Flow.Core.Client;
    using System;
    using System.Security.Principal;
    using System.Windows;
    using System.Windows.Controls;

    public class EndpointSlider
    {
        public AudioEndpoint endpoint;
        public Slider slider;

        public void sliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            endpoint.epVolume.Volume = (float)((Slider)sender).Value;
        }

        public void externalVolume_ValueChanged(double newVol)
        {
            // Both handlers are detached before the slider is set, so writing the slider does not
            // echo back as a volume write and the endpoint callback is not re-entered; the
            // dispatcher lambda reattaches both afterwards.
            endpoint.epVolume.ExternalVolumeChanged -= new EndpointVolume.ExternalVolumeChangedDelegate(this.externalVolume_ValueChanged);
            slider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(sliderVolume_ValueChanged);
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,new Action(() =>
            {
                slider.Value = newVol;
                slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderVolume_ValueChanged);
                endpoint.epVolume.ExternalVolumeChanged += new EndpointVolume.ExternalVolumeChangedDelegate(this.externalVolume_ValueChanged);
            }));

        }
    }
}
