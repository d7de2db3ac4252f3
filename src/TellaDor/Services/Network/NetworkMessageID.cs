namespace TellaDor.Services.Network
{
    /// <summary>
    /// Message types a station's client handles.
    /// </summary>
    public enum NetworkMessageID : short
    {
    }
}
