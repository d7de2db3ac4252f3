/*
 * Handler signature of IService.OnServiceFailed: the service, failure kinds and message.
 */
namespace TellaDor.Services
{
    public delegate void ServiceInitializationFailed(IService service, ServiceFailureType type, ServiceFailureSubType subType, string message);
}
