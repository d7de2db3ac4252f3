namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// The deformable-terrain service as the scene and the vehicle components see it.
    /// </summary>
    public interface IDeformableTerrainsOperationsService : IService
    {
        void InitializeInScene(IExerciseConfiguration exerciseConfiguration);
        void FinalizeInScene();
        void OnExerciseEndInScene();
        ISceneryCargoManager GetSceneryCargoManager();
    }
}
