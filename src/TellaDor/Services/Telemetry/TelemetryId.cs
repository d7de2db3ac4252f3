namespace TellaDor.Services.Telemetry
{
    /// <summary>
    /// The readings the trainee's vehicle sends to the instructor station.
    /// </summary>
    public enum TelemetryId
    {
        Key1On,
        EngineRunning,
        Velocity,
        CurrentDaytimeHour,
        AutomaticMode,
        AutomaticGear,
        PreselectedGear,
        ManualGear,
        BrakeOilTempNorm,
        AutoRetarderMode,
        ManualRetarder,
        LockedThrottle,
        SteerPosition,
        DumpStatus,
        DumpPosition,
        DumpUp,
        DumpDown,
        DumpFixed,
        FloatingMode,
        CurrentLoadingPercent,
        Pitching
    }
}
