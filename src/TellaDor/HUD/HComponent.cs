using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>
    /// Base of the components a HUD screen initialises and shows.
    /// </summary>
    public abstract class HComponent : MonoBehaviour
    {
        public virtual void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
        }

        public virtual void ShowComponent(object screenData)
        {
            gameObject.SetActive(true);
        }
    }
}
