/*
 * Broad kind of a service failure that OnServiceFailed handlers receive.
 */
namespace TellaDor.Services
{
    public enum ServiceFailureType
    {
        SERVICE_ERROR
    }
}
