namespace TellaDor.HUD
{
    /// <summary>
    /// The scene references a HUD component is set up with.
    /// </summary>
    public interface IHComponentDescriptor
    {
    }
}
