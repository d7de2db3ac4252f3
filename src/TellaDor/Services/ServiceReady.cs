/*
 * Handler signature of IService.OnServiceReady, given the service that became ready.
 */
namespace TellaDor.Services
{
    public delegate void ServiceReady(IService service);
}
