using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>
    /// A screen of the HUD: on show, each component under it is initialised once with the
    /// descriptor on its own GameObject, then shown.
    /// </summary>
    public class HScreen : MonoBehaviour, IHScreen
    {
        private readonly HashSet<HComponent> _initialized = new HashSet<HComponent>();

        public GameObject firstSelectableObject { get; set; }

        public void Show(object screenData)
        {
            gameObject.SetActive(true);
            foreach (HComponent component in GetComponentsInChildren<HComponent>(true))
            {
                if (_initialized.Add(component))
                {
                    component.InitializeComponent(this, component.GetComponent<IHComponentDescriptor>());
                }
                component.ShowComponent(screenData);
            }
        }
    }
}
