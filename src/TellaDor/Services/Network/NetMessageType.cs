namespace TellaDor.Services.Network
{
    /// <summary>
    /// Message types the stations exchange. Each has the number of its message in MessageId.
    /// </summary>
    public enum NetMessageType : short
    {
        INSTRUCTOR_VEHICLE_NETID = 100
    }
}
