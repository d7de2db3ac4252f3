using TMPro;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    /// <summary>
    /// Scene references of the gear indicator.
    /// </summary>
    public class HDES_PI_DP_DriveTrainGear : AbstractHComponentDescriptor
    {
        /// <summary>
        /// At least six, one for each automatic gear.
        /// </summary>
        public Image[] gearImages;
        public TMP_Text programText;
        public TMP_Text gearText;
    }
}
