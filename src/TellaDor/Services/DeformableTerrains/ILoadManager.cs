namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// Handles the load a vehicle carries.
    /// </summary>
    public interface ILoadManager
    {
    }
}
