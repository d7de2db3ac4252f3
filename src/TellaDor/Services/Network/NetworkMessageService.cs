using UnityEngine.Networking;

namespace TellaDor.Services.Network
{
    /// <summary>
    /// Network messages of this station, through its client connected to the server.
    /// </summary>
    public class NetworkMessageService : INetworkMessageService
    {
        private readonly NetworkClient _client;

        public NetworkMessageService(NetworkClient client)
        {
            _client = client;
        }

        public void RegisterServerMessageHandler(NetMessageType type, NetworkMessageDelegate handler)
        {
            NetworkServer.RegisterHandler((short)type, handler);
        }

        /// <summary>
        /// The server passes each message of this type on to every connection but its sender's.
        /// </summary>
        public void RegisterServerBroadcastOthers<T>(NetMessageType type) where T : MessageBase, new()
        {
            NetworkServer.RegisterHandler((short)type, netMsg =>
            {
                T message = netMsg.ReadMessage<T>();
                foreach (NetworkConnection connection in NetworkServer.connections)
                {
                    if (connection != netMsg.conn) connection.Send((short)type, message);
                }
            });
        }

        public void ClientSendMessageToServer(NetMessageType type, MessageBase message)
        {
            _client.Send((short)type, message);
        }

        public void UnRegisterServerMessageHandler(NetMessageType type)
        {
            NetworkServer.UnregisterHandler((short)type);
        }
    }
}
