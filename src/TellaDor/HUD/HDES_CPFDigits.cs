using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>
    /// Scene references of the ID-digit entry.
    /// </summary>
    public class HDES_CPFDigits : AbstractHComponentDescriptor
    {
        /// <summary>
        /// The layout group the digit buttons are built in.
        /// </summary>
        public Component grid;
        /// <summary>
        /// The help icon, with a CanvasGroup.
        /// </summary>
        public GameObject infoHelpGroup;
        public string CPFConfirmReadEventName;
    }
}
