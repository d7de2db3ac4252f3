using TMPro;

namespace TellaDor.HUD
{
    /// <summary>
    /// Scene references of the text display.
    /// </summary>
    public class HDES_PI_DP_DisplayScreen : AbstractHComponentDescriptor
    {
        public TMP_Text velocityText;
        public TMP_Text fakeWorkHoursText;
        public TMP_Text gearText1;
        public TMP_Text gearText2;
        public TMP_Text hourText;
    }
}
