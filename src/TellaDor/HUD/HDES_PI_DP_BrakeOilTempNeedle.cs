namespace TellaDor.HUD
{
    /// <summary>
    /// Scene references of the brake-oil temperature gauge.
    /// </summary>
    public class HDES_PI_DP_BrakeOilTempNeedle : AbstractHComponentDescriptor
    {
        public Needle brakeOilTempNeedle;
    }
}
