namespace TellaDor.Services
{
    /// <summary>
    /// A scene service that reports when it is ready or has failed to initialize.
    /// </summary>
    public interface IService
    {
        string ServiceName { get; }
        bool IsServiceReady { get; }
        event ServiceReady OnServiceReady;
        event ServiceInitializationFailed OnServiceFailed;
    }
}
