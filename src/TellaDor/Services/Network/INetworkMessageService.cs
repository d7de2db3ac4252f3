using UnityEngine.Networking;

namespace TellaDor.Services.Network
{
    /// <summary>
    /// Sends messages between the stations and hands the received ones to their handlers.
    /// </summary>
    public interface INetworkMessageService
    {
        void RegisterServerMessageHandler(NetMessageType type, NetworkMessageDelegate handler);
        void RegisterServerBroadcastOthers<T>(NetMessageType type) where T : MessageBase, new();
        void ClientSendMessageToServer(NetMessageType type, MessageBase message);
        void UnRegisterServerMessageHandler(NetMessageType type);
    }
}
