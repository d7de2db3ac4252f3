namespace TellaDor.Services.Traffic
{
    /// <summary>
    /// Places the dumper that the trainee's shovel loads.
    /// </summary>
    public interface ITrafficService
    {
        /// <summary>
        /// -2 when the arm or bucket pose forbids it, -1 when no dumper can be placed, else the
        /// dumper is placed.
        /// </summary>
        int SpawnDumper();
        void DespawnDumper();
    }
}
