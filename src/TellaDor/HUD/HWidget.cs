using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>
    /// An element of a HUD component, such as a button.
    /// </summary>
    public class HWidget : MonoBehaviour
    {
        public HComponent ParentComponent;
    }
}
