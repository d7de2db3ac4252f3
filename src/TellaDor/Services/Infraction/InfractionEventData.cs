namespace TellaDor.Services.Infraction
{
    /// <summary>
    /// An infraction the trainee committed.
    /// </summary>
    public class InfractionEventData
    {
        public Category Category;
    }
}
