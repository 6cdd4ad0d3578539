namespace Flow.Core
{
    using NAudio.CoreAudioApi;

    public class PropertyChanger
    {
        public enum ERole { eConsole, eMultimedia, eCommunications }

        /// <summary>
        /// Makes the endpoint the default for the role, through the policy-config COM interface.
        /// </summary>
        public void SetDefaultEndpoint(string id, ERole role)
        {
            var policyConfig = (IPolicyConfig)new PolicyConfigClient();
            policyConfig.SetDefaultEndpoint(id, (Role)role);
        }
    }
}
