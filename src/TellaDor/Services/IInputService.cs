namespace TellaDor.Services
{
    /// <summary>
    /// The trainee's input, handed to the HUD elements that react to it.
    /// </summary>
    public interface IInputService
    {
    }
}
