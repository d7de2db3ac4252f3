namespace TellaDor.Services
{
    /// <summary>
    /// The exercise a scene's services are initialized for.
    /// </summary>
    public interface IExerciseConfiguration
    {
    }
}
