using TMPro;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    /// <summary>
    /// Scene references of the dump-body and load readouts.
    /// </summary>
    public class HDES_PI_DP_PerformanceInfo : AbstractHComponentDescriptor
    {
        public Image lockImage;
        public Image floatImage;
        public Image upImage;
        public Image downImage;
        public TMP_Text tolvaDegreesText;
        public TMP_Text tolvaLoadText;
        public TMP_Text groundInclinationText;
    }
}
