// Stand-in for the old UNet messaging (UnityEngine.Networking) as an in-process loopback: clients connected to the
// local server send it messages, which reach the handler registered for their type; no sockets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public abstract class MessageBase { }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        internal MessageBase message;

        /// <summary>
        /// Returns the very object the sender passed, so the sender and every handler share one
        /// instance, unlike UNet, which deserializes a fresh copy from the message bytes.
        /// </summary>
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { return (TMsg)message; }
    }

    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value) { Value = value; }
        public uint Value { get; }
        public override string ToString() { return Value.ToString(); }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        static uint s_lastId;
        public NetworkInstanceId netId { get; } = new NetworkInstanceId(++s_lastId);
    }

    public static class NetworkServer
    {
        static readonly Dictionary<short, NetworkMessageDelegate> s_handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly List<NetworkConnection> s_connections = new List<NetworkConnection>();

        public static IList<NetworkConnection> connections { get { return s_connections.AsReadOnly(); } }
        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { s_handlers[msgType] = handler; }
        public static void UnregisterHandler(short msgType) { s_handlers.Remove(msgType); }

        internal static void Reset() { s_handlers.Clear(); s_connections.Clear(); }

        internal static void Connect(NetworkConnection conn) { s_connections.Add(conn); }
        internal static void Receive(short msgType, MessageBase msg, NetworkConnection from) { Dispatch(s_handlers, msgType, msg, from); }

        internal static void Dispatch(Dictionary<short, NetworkMessageDelegate> handlers, short msgType, MessageBase msg, NetworkConnection conn)
        {
            if (handlers.TryGetValue(msgType, out NetworkMessageDelegate handler))
                handler(new NetworkMessage { msgType = msgType, conn = conn, message = msg });
        }
    }

    /// <summary>The server's side of a client: what is sent on it reaches that client's handlers.</summary>
    public class NetworkConnection
    {
        internal NetworkClient client;
        public bool Send(short msgType, MessageBase msg) { NetworkServer.Dispatch(client.m_handlers, msgType, msg, this); return true; }
    }

    public class NetworkClient
    {
        internal readonly Dictionary<short, NetworkMessageDelegate> m_handlers = new Dictionary<short, NetworkMessageDelegate>();

        public NetworkConnection connection { get; internal set; }
        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { m_handlers[msgType] = handler; }
        /// <summary>
        /// Returns true in every case, unlike UNet, whose Send returns false when the message
        /// cannot be sent.
        /// </summary>
        public bool Send(short msgType, MessageBase msg) { NetworkServer.Receive(msgType, msg, connection); return true; }
    }

    public static class ClientScene
    {
        public static NetworkClient ConnectLocalServer()
        {
            var client = new NetworkClient();
            client.connection = new NetworkConnection { client = client };
            NetworkServer.Connect(client.connection);
            return client;
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return Object.FindObjectsOfType<NetworkIdentity>().FirstOrDefault(i => i.netId.Value == netId.Value)?.gameObject;
        }
    }
}
