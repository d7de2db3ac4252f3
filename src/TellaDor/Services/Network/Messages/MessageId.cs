namespace TellaDor.Services.Network.Messages
{
    /// <summary>
    /// Numbers of the messages, the same as their NetMessageType.
    /// </summary>
    public enum MessageId : short
    {
        NET_IDENTITY_NET_MESSAGE = 100
    }
}
