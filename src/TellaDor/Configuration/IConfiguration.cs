namespace TellaDor.Configuration
{
    /// <summary>
    /// The product's settings.
    /// </summary>
    public interface IConfiguration
    {
        bool TryGetValue(string key, out int value);
    }
}
