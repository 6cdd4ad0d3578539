// Stand-in for Windows' policy-config COM interface, under the names that Flow.Core's Windows-only
// interop file declares. Setting a default endpoint goes into the stand-in's StandInEndpoint.
namespace Flow.Core
{
    using NAudio.CoreAudioApi;

    public interface IPolicyConfig
    {
        void SetDefaultEndpoint(string deviceId, Role role);
    }

    public class PolicyConfigClient : IPolicyConfig
    {
        public void SetDefaultEndpoint(string deviceId, Role role)
        {
            StandInEndpoint.SetDefault(deviceId, role);
        }
    }
}
