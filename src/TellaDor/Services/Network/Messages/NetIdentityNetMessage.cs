using UnityEngine.Networking;

namespace TellaDor.Services.Network.Messages
{
    /// <summary>
    /// A vehicle's network identity, sent to the other station.
    /// </summary>
    public class NetIdentityNetMessage : MessageBase
    {
        public NetworkInstanceId instanceId;

        public NetIdentityNetMessage()
        {
        }

        public NetIdentityNetMessage(NetworkInstanceId instanceId)
        {
            this.instanceId = instanceId;
        }
    }
}
