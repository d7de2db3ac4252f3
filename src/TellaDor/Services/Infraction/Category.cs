/*
 * Sorts the trainee's infractions, held in InfractionEventData.Category, into efficiency or
 * security.
 */
namespace TellaDor.Services.Infraction
{
    public enum Category
    {
        Efficiency,
        Security
    }
}
