using TMPro;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    /// <summary>
    /// Scene references of the steering and retarder readouts.
    /// </summary>
    public class HDES_PI_DP_SteeringRetarder : AbstractHComponentDescriptor
    {
        public Image steeringImage;
        public TMP_Text steeringDegreesText;
        public Slider retarderSlider;
        public TMP_Text retarderPercentageText;
        public TMP_Text autoRetarderText;
        /// <summary>
        /// Wheel angle in degrees at a steering value of 1.
        /// </summary>
        public float maxValueRot = 90f;
    }
}
