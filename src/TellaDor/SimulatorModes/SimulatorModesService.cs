/*
 * Answers the ISimulatorModes queries from the one Mode passed to the constructor. The field is
 * readonly, so for a defined Mode exactly one query is true, and it never changes.
 */
namespace TellaDor.SimulatorModes
{
    /// <summary>
    /// Holds the station's mode, given when it is created.
    /// </summary>
    public class SimulatorModesService : ISimulatorModes
    {
        public enum Mode
        {
            Simulation,
            Instructor,
            Replay
        }

        private readonly Mode _mode;

        public SimulatorModesService(Mode mode)
        {
            _mode = mode;
        }

        public bool IsSimulationMode() { return _mode == Mode.Simulation; }
        public bool IsInstructorMode() { return _mode == Mode.Instructor; }
        public bool IsReplayMode() { return _mode == Mode.Replay; }
    }
}
