using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>
    /// A HUD screen, which holds HUD components.
    /// </summary>
    public interface IHScreen
    {
        /// <summary>
        /// The object selected first when the screen is navigated.
        /// </summary>
        GameObject firstSelectableObject { get; set; }
    }
}
