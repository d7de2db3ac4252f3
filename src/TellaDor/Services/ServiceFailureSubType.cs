/*
 * Finer failure code, given next to ServiceFailureType to ServiceInitializationFailed handlers.
 */
namespace TellaDor.Services
{
    public enum ServiceFailureSubType
    {
        SUBCODE_OPERATION_FAILED
    }
}
