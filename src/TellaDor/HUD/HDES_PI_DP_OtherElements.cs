using UnityEngine.UI;

namespace TellaDor.HUD
{
    /// <summary>
    /// Scene references of the misc lamps and the dump-body images.
    /// </summary>
    public class HDES_PI_DP_OtherElements : AbstractHComponentDescriptor
    {
        public Image wheelImage;
        public Image tractionControlImage;
        public Image machineLockImage;
        public Image reverseWarningsImage;
        public Image retarderImage;
        public Image lockAccekeratorImage;
        /// <summary>
        /// One image for each dump-body position, 0 to 4.
        /// </summary>
        public Image[] topBoxImages;
    }
}
