namespace TellaDor.SimulatorModes
{
    /// <summary>
    /// The mode this station runs in: trainee simulation, instructor or replay.
    /// </summary>
    public interface ISimulatorModes
    {
        bool IsSimulationMode();
        bool IsInstructorMode();
        bool IsReplayMode();
    }
}
